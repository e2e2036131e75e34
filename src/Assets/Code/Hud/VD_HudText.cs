/*
 * Shows a localized label from the child TextMesh named AssociatedText as a HUD element that
 * reacts to touch and focus. Initialize caches the audio and text managers, the TextMesh and its
 * bounds. UpdateText later loads the string, reapplies the language font, measures the bounds
 * again and rebuilds the click quad from them. SetTouched and SetSelected share the isTouched and
 * isSelected flags, which pick one of three colors and the initial or enlarged scale; touched
 * takes priority. Visibility is only the TextMesh renderer, turned on when added to the hud
 * manager and off when removed or hidden.
 */
using UnityEngine;

public class VD_HudText : VD_HudElement
{
		protected VD_AudioManager audioManager;
		/// <summary>
		/// Name passed to the audio manager on press: the AudioSource clip's name if the object has
		/// an AudioSource, otherwise the GameObject's name.
		/// </summary>
		protected string soundOnPressed;
		

		public string textID;
		/// <summary>
		/// When false, UpdateText looks textID up in the pack named after the loaded level; when
		/// true, in textPackID.
		/// </summary>
		public bool useCustomTextPack;
		public string textPackID;
		/// <summary>
		/// When true, UpdateText skips loading, the font change, measuring and the quad rebuild, so
		/// the mesh keeps its current text.
		/// </summary>
		public bool doNotLoadText;

		protected VD_Text textToWrite;
		protected TextMesh textMesh;
		protected VD_TextManager textManager;

		/// <summary>
		/// Resting color. The active color is used while touched, and the selected color while
		/// focused but not touched.
		/// </summary>
		public Color colorWhenNotActive = new Color(0.792f, 0.792f, 0.792f, 1);
		public Color colorWhenActive = new Color(0.486f, 0.309f, 0.627f, 1);
		public Color colorWhenSelected = new Color(1f, 1f, 1f, 1);
		/// <summary>
		/// Touched wins over selected: while isTouched is set, SetSelected changes nothing visible.
		/// </summary>
		protected bool isTouched;
		protected bool isSelected;

		/// <summary>
		/// World-space width and height of the text renderer's bounds, used as the base size of the
		/// click quad.
		/// </summary>
		protected Vector2 meshDimensions;
		/// <summary>
		/// Multiplies meshDimensions when sizing the click quad: with 2, a 3 by 1 text gets a 6 by
		/// 2 quad before the click offsets are added.
		/// </summary>
		public float boundsFactor = 2;

		public bool activateFloatingEffect;
		/// <summary>
		/// Each SetPosition adds floatingIntensity * floatingSpeed * sin(time + phase) per axis, so
		/// with both at 0.5 the text drifts up to 0.25 units either way.
		/// </summary>
		public float floatingIntensity = 0.5f;
		public float floatingSpeed = 0.5f;
		/// <summary>
		/// Phases from 0 to 100, drawn again on each Reset, so the two axes and separate elements
		/// sway out of step.
		/// </summary>
		private float distorsionX;
		private float distorsionY;

		/// <summary>
		/// Multiplies initialScale while the element is touched or selected.
		/// </summary>
		public float scaleWhenSelected = 1.25f;
		public float scalingWhenSelected = 0.1f;
    
		public override void Initialize ()
		{
				// UpdateSize scales relative to this stored value.
				this.initialScale = this.transform.localScale;
                AudioSource src = this.GetComponent<AudioSource>();
                if (src != null)
                {
                    this.soundOnPressed = src.clip.name;
                }
                else
                {
                    this.soundOnPressed = this.name;
                } 
                
				// Both managers are found once by a scene search and later used without null
				// checks, so each must be in the scene when Initialize runs.
				this.audioManager = FindObjectOfType (typeof(VD_AudioManager)) as VD_AudioManager;
				this.textManager = FindObjectOfType (typeof(VD_TextManager)) as VD_TextManager;
				
				this.textMesh = this.transform.FindChild ("AssociatedText").GetComponent (typeof(TextMesh)) as TextMesh;
				
				base.Initialize ();
				
				// Measured with the text the mesh already holds; UpdateText measures again after
				// loading the string.
				this.meshDimensions = this.CalculateMeshDimensions ();
				
				// Stays hidden until the element is added to the hud manager or shown.
				this.textMesh.renderer.enabled = false;
				
				this.textMesh.font = this.textManager.GetSelectedLanguageFont ();
				
				this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial ();
				
				// With both flags still clear, SetTouched(false) changes nothing, so the resting
				// color is set explicitly on the next line.
				SetTouched (false);
				this.textMesh.renderer.material.color = colorWhenNotActive;
    }
		
		/// <summary>
		/// Takes the span of the renderer's world-space bounds, so the result includes the
		/// transform's current scale; a label enlarged by selection measures larger.
		/// </summary>
		protected Vector2 CalculateMeshDimensions ()
		{
				Vector2 currentDimensions = Vector2.zero;
				
				currentDimensions.x = Mathf.Abs (this.textMesh.renderer.bounds.min.x - this.textMesh.renderer.bounds.max.x);
				currentDimensions.y = Mathf.Abs (this.textMesh.renderer.bounds.min.y - this.textMesh.renderer.bounds.max.y);
		
				return currentDimensions;
		}
		
		/// <summary>
		/// Unlike SetTouched, this takes the material from the font itself and applies the
		/// language's character size. It then sets the color from the touched state only, ignoring
		/// the selected color.
		/// </summary>
		protected virtual void ChangeToCurrentLanguageFont ()
		{
				this.textMesh.font = this.textManager.GetSelectedLanguageFont ();
				this.textMesh.renderer.material = this.textMesh.font.material;
				this.textMesh.characterSize = this.textManager.GetSelectedLanguageSizeFactor ();
				
				if (this.isTouched) {
						this.textMesh.renderer.material.color = this.colorWhenActive;
				} else {
						this.textMesh.renderer.material.color = this.colorWhenNotActive;
				}
		}

		/// <summary>
		/// Shifts a point by half the text size according to the anchor. Left anchors add half the
		/// width, right anchors subtract it, upper add half the height and lower subtract it.
		/// UpperLeft on a 4 by 2 text adds 2 to x and 1 to y; MiddleCenter leaves the point
		/// unchanged.
		/// </summary>
		private Vector3 ApplyAnchorDisplacement (Vector3 quadCenter)
		{
				float halfWidth = meshDimensions.x * 0.5f;
				float halfHeight = meshDimensions.y * 0.5f;
				
				switch (this.textMesh.anchor) {
				case TextAnchor.UpperCenter:
						quadCenter.y += halfHeight;
						break;
				case TextAnchor.UpperLeft:
						quadCenter.x += halfWidth;
						quadCenter.y += halfHeight;
						break;
				case TextAnchor.UpperRight:
						quadCenter.x += -halfWidth;
						quadCenter.y += halfHeight;
						break;
						
				case TextAnchor.MiddleCenter:
						break;
				case TextAnchor.MiddleLeft:
						quadCenter.x += halfWidth;
						break;
				case TextAnchor.MiddleRight:
						quadCenter.x += -halfWidth;
						break;
						
				case TextAnchor.LowerCenter:
						quadCenter.y += -halfHeight;
						break;
				case TextAnchor.LowerLeft:
						quadCenter.x += halfWidth;
						quadCenter.y += -halfHeight;
						break;
				case TextAnchor.LowerRight:
						quadCenter.x += -halfWidth;
						quadCenter.y += -halfHeight;
						break;
				}
		
				return quadCenter;
		}

		protected override void SetClickQuad ()
		{
				Vector3 quadCenterOffset = Vector3.zero;
				// Depth is the hud z plus this element's zOrder; x and y start at half the hud
				// size, offsetting the camera-relative position.
				quadCenterOffset.z = this.hudManager.hudZposition + this.zOrder;
		
				quadCenterOffset.x += this.hudManager.halfHudSize.x;
				quadCenterOffset.y += this.hudManager.halfHudSize.y;
		
				this.quad = this.CalculateHudQuad (this.meshDimensions, quadCenterOffset);
		}

		private VD_Quad CalculateHudQuad (Vector2 dimensions, Vector3 quadCenterOffset)
		{
				// Anchor
				Vector3 quadCenter = ApplyAnchorDisplacement (transform.position - hudManager.GetHudCamera ().transform.position + quadCenterOffset);
		
				// A click offset widens the quad on one side only, so the center moves by half of
				// it: a left offset of 1 shifts x by 0.5 and adds 1 to the width.
				quadCenter.x += clickQuadOffsetLeft * 0.5f;
				quadCenter.y += clickQuadOffsetTop * 0.5f;
				quadCenter.x -= clickQuadOffsetRight * 0.5f;
				quadCenter.y -= clickQuadOffsetBottom * 0.5f;
				
				// A 3 wide text with boundsFactor 2 and left and right offsets of 1 gives a width
				// of 2 * 3 + 1 + 1 = 8.
				VD_Quad quad = new VD_Quad (quadCenter, dimensions.x * this.boundsFactor + clickQuadOffsetLeft + clickQuadOffsetRight, dimensions.y * this.boundsFactor + clickQuadOffsetBottom + clickQuadOffsetTop);
				
				return quad;
		}

		/// <summary>
		/// A missing text entry shows ERROR rather than failing. The font is applied before
		/// SetText, so the bounds measured afterwards reflect the new glyphs.
		/// </summary>
		public virtual void UpdateText ()
		{
				if (!this.doNotLoadText) {
						if (!this.useCustomTextPack) {
								this.textToWrite = this.textManager.GetText (Application.loadedLevelName, this.textID);
						} else {
								this.textToWrite = this.textManager.GetText (this.textPackID, this.textID);
						}
						
						this.ChangeToCurrentLanguageFont ();
						
						if (this.textToWrite != null) {
								this.SetText (this.textToWrite.GetText ());
						} else {
								this.SetText ("ERROR");
						}
						
						// Must follow SetText, because the bounds depend on the new string, and
						// RecalculateHudQuad builds the quad from them.
						this.meshDimensions = this.CalculateMeshDimensions ();
						
						this.RecalculateHudQuad ();
				}
		}
    
		public override void OnAddedToHudManager ()
		{
				this.textMesh.renderer.enabled = true;
				base.OnAddedToHudManager ();
		}
	
		public override void OnRemovedFromHudManager ()
		{
				this.textMesh.renderer.enabled = false;
				base.OnRemovedFromHudManager ();
		}
		
		public override void Reset ()
		{
				base.Reset ();
		
				// Text is reloaded only while the element is on the hud manager.
				if (this.isAddedToHudManager) {
						this.UpdateText ();
				}
		
				// SetTouched runs first so that isTouched is already clear; SetSelected(false) can
				// then return a selected label to the resting color and scale.
				this.SetTouched (false);
				this.SetSelected (false);
				
				this.distorsionX = Random.value * 100;
				this.distorsionY = Random.value * 100;
		}
		
		public override void OnFocus ()
		{
				base.OnFocus ();
				this.SetSelected (true);
		}
		
		public override void OnUnfocus ()
		{
				base.OnUnfocus ();
				this.SetSelected (false);
		}
    
		/// <summary>
		/// Show, Hide and ForceHide only switch the text renderer and do not call the base
		/// versions.
		/// </summary>
		public override void Show ()
		{
				this.textMesh.renderer.enabled = true;
		}
    
		public override void Hide ()
		{
				this.textMesh.renderer.enabled = false;
		}
		
		public override void ForceHide ()
		{
				this.textMesh.renderer.enabled = false;
		}
    
		protected override void SetPosition ()
		{
				base.SetPosition ();
				
				if (this.activateFloatingEffect) {
						this.transform.position = new Vector3 (this.transform.position.x + (this.floatingIntensity * Mathf.Sin (Time.time + this.distorsionX) * this.floatingSpeed),
			                                     this.transform.position.y + (this.floatingIntensity * Mathf.Sin (Time.time + this.distorsionY) * this.floatingSpeed),
			                                     this.transform.position.z);
				}
		}
    
		/// <summary>
		/// Empty overrides replace the base rotation and scale steps, so here scale changes only
		/// through UpdateSize.
		/// </summary>
		protected override void SetRotation ()
		{}
    
		protected override void SetScale ()
		{}
    
		private void UpdateSize (bool selectedSize)
		{
				if (selectedSize) {
						this.transform.localScale = this.initialScale * this.scaleWhenSelected;
				} else {
						this.transform.localScale = this.initialScale;
				}
		}
    
		public void SetText (string text)
		{
				//This is a dirty hack. Apparently unity doesn't update the mesh unless you change the text from its current value
				textMesh.text="HACK!"+text;
				textMesh.text=text;
		}
    
		public override void ApplyHudElementEffects ()
		{
				// Touched follows isElementActivated on every call, while the sound plays only
				// when isElementPressDown is true.
				this.SetTouched (this.isElementActivated ());
        
				if (this.isElementPressDown ()) {
						this.PlaySound ();
				}
		}
    
		public virtual void PlaySound ()
		{
        this.audioManager.PlayFx(this.soundOnPressed, this.gameObject, true);
		}
    
		/// <summary>
		/// Visual changes happen only on transitions. Becoming touched applies the active color and
		/// enlarged scale. Leaving touch shows the selected look if still selected, otherwise the
		/// resting look. Font and material are reassigned before each color so the color lands on
		/// the current language material.
		/// </summary>
		public virtual void SetTouched (bool touched)
		{
				if (touched) {
						if (!this.isTouched) {
								this.textMesh.font = this.textManager.GetSelectedLanguageFont ();
								this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial ();
								this.UpdateSize (true);
								this.textMesh.renderer.material.color = this.colorWhenActive;
						}
				} else {
						if (this.isSelected) {
								this.textMesh.font = this.textManager.GetSelectedLanguageFont ();
								this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial ();
								this.UpdateSize (true);
								this.textMesh.renderer.material.color = this.colorWhenSelected;
						} else {
								if (this.isTouched) {
										this.textMesh.font = this.textManager.GetSelectedLanguageFont ();
										this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial ();
										this.UpdateSize (false);
										this.textMesh.renderer.material.color = this.colorWhenNotActive;
								}
						}
				}
		
				this.isTouched = touched;
		}
    
		/// <summary>
		/// While touched, nothing visible changes, but isSelected is still stored so a later
		/// SetTouched(false) can restore the selected look.
		/// </summary>
		public virtual void SetSelected (bool selected)
		{
				if (!this.isTouched) {
						if (selected) {
								if (!this.isSelected) {
										this.textMesh.font = this.textManager.GetSelectedLanguageFont ();
										this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial ();
										this.UpdateSize (true);
										this.textMesh.renderer.material.color = this.colorWhenSelected;
								}
						} else {
								if (this.isSelected) {
										this.textMesh.font = this.textManager.GetSelectedLanguageFont ();
										this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial ();
										this.UpdateSize (false);
										this.textMesh.renderer.material.color = this.colorWhenNotActive;
								}
						}
				}
		
				this.isSelected = selected;
		}
}
