/*
 * Shows a full-screen loading background and controls a star sprite and a ball drawn over it. Show
 * can fade out all sound effects and can request the sprite and ball for the coming load. Update
 * fades their shared alpha in once the background is opaque and that request is set, fades it back
 * down otherwise, and force-hides both at alpha 0. SetColor picks the background texture, and the
 * ball color follows it.
 */
using UnityEngine;

[RequireComponent( typeof( MeshRenderer ) )]
public class VD_HudLoading : VD_HudBackgroundTexture {
	
	public Texture blackTexture;
	public Texture whiteTexture;
	public Texture redTexture;
	
	private VD_HudLoadingStars loadingSprite;
	private VD_HudLoadingBall loadingBall;
	
	private VD_AudioManager audioManager;
	private VD_GameWorldManager gameWorldManager;
	
	private bool showLoadingSpriteNextLoad;
	
	private float currentLoadingBallAlpha;
	
	public float fadeInLoadingBallSpeed = 1.0f;
	public float fadeOutLoadingBallSpeed = 1.0f;
	
	private LoadingColor currentLoadingColor;
	
	public override void Show() {
		Show( true, false );
	}
	
	public void Show( bool stopAllSoundFx, bool showLoadingSprite ) {
		if( stopAllSoundFx ) {
			audioManager.FadeOutAllFxSounds();
		}
		
		showLoadingSpriteNextLoad = showLoadingSprite;
		
		// Without a sprite request, both are hidden at once rather than faded.
		if( loadingSprite != null && !showLoadingSpriteNextLoad ) {
			loadingSprite.ForceHide();
			loadingBall.ForceHide();
		}
		
		base.Show();
	}
	
	public override void ForceHide() {
		base.ForceHide();
		// Only loadingSprite is checked for null; loadingBall is expected to exist whenever it
		// does.
		if( loadingSprite != null ) {
			loadingSprite.ForceHide();
			loadingBall.ForceHide();
		}
	}
	
	public override void Initialize() {
		loadingSprite = GameObject.FindObjectOfType( typeof(VD_HudLoadingStars) ) as VD_HudLoadingStars;
		loadingBall = GameObject.FindObjectOfType( typeof(VD_HudLoadingBall) ) as VD_HudLoadingBall;
		audioManager = GameObject.FindObjectOfType( typeof(VD_AudioManager) ) as VD_AudioManager;
		gameWorldManager = GameObject.FindObjectOfType( typeof(VD_GameWorldManager) ) as VD_GameWorldManager;
		
		// Dependencies are found before base.Initialize runs, while SetColor and the renderer
		// switches come after it.
		base.Initialize();
		SetColor( LoadingColor.Black );
		
		loadingSprite.renderer.enabled = false;
		loadingBall.renderer.enabled = false;
		
		currentLoadingBallAlpha = 0.0f;
	}
	
	public virtual void SetColor( LoadingColor color ) {
		currentLoadingColor = color;
			
		switch( color ) {
			case LoadingColor.Black:
				// The texture is set on the shared material, so every renderer sharing it shows
				// the change.
				renderer.sharedMaterial.mainTexture = blackTexture;
				break;
				
			case LoadingColor.White:
				renderer.sharedMaterial.mainTexture = whiteTexture;
				break;
				
			case LoadingColor.Red:
				renderer.sharedMaterial.mainTexture = redTexture;
				break;
			
			default:
				renderer.sharedMaterial.mainTexture = blackTexture;
				break;
		}
	}
	
	public override void Update() {
		base.Update();
		
		if( loadingSprite != null ) {
			bool hidingDone = IsOpaque() && showLoadingSpriteNextLoad;
			
			// At speed 1 the alpha rises from 0 to 1 in one second, and Clamp01 keeps it within
			// [0, 1].
			if( hidingDone && currentLoadingBallAlpha < 1.0f ) {
				currentLoadingBallAlpha += Time.deltaTime * fadeInLoadingBallSpeed;
				currentLoadingBallAlpha = Mathf.Clamp01( currentLoadingBallAlpha );
				
				Color c = GetBallColor();
				loadingSprite.SetColor( c );
				loadingBall.SetColor( c );
				
				loadingSprite.Show();
				loadingBall.Show();
			} else if( currentLoadingBallAlpha > 0.0f ) {
				currentLoadingBallAlpha -= Time.deltaTime * fadeInLoadingBallSpeed;
				currentLoadingBallAlpha = Mathf.Clamp01( currentLoadingBallAlpha );
				
				Color c = GetBallColor();
				loadingSprite.SetColor( c );
				loadingBall.SetColor( c );
				
				loadingSprite.Show();
				loadingBall.Show();
			} else {
				loadingSprite.ForceHide();
				loadingBall.ForceHide();
			}
		}
	}
	
	private Color GetBallColor() {
		Color c;
		
		// On a black background the ball is white, on white it takes the world asset color, and
		// any other color, red included, gives white; the alpha is always the current fade value.
		switch( currentLoadingColor ) {
			case LoadingColor.Black:
				c = Color.white;
				break;
				
			case LoadingColor.White:
				c = gameWorldManager.GetWorldAssetColor();
				break;
				
			default:
				c = Color.white;
				break;
		}
		
		return new Color( c.r, c.g, c.b, currentLoadingBallAlpha );
	}
}
