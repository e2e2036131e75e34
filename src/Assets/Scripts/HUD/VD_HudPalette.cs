/*
 * Drives the on-screen color palette: a folded button that, when tapped or opened by code, slides
 * out, comes back as an unfolded palette, grows its unlocked color buttons, lets the player pick
 * one, then shrinks them and slides back folded. ApplyHudElementEffects runs this as a state
 * machine over PaletteState. It uses IsAnimationDone from the sliding base class and
 * AllColorsHaveFinishedChangingScale to decide when each phase ends. Color changes go through
 * SetColor, which keeps the previous colors, swaps the empty-counter mesh, refreshes the
 * fast-access button and tells the brush manager. The color bar and empty indicator move with the
 * palette because Show, Hide and ForceHide copy its displacement settings into them. Initialize
 * must run before the other methods, since every manager and HUD reference is looked up there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VD_HudPalette : VD_HudHideByMoving 
{
	// Position
	[NonSerialized] 	public float 			minScale;
	/// <summary>
	/// Resting tilt, left at zero, to which UpdateDisplacement adds the progress-based tilt.
	/// </summary>
	private Vector3 	initialRotationDisplacement = Vector3.zero;
	private Vector3 	currentRotationDisplacement;
	/// <summary>
	/// Extra tilt reached at full displacement progress while the unfolded palette slides in or
	/// out.
	/// </summary>
	public Vector3 		maxRotationDisplacement = Vector3.zero;

	// Opening / folding
	public float 				autocloseTime = 3.0f;
	/// <summary>
	/// Copy of the base elapsedTime taken in Initialize, restored when the palette settles back to
	/// Idle, because the folding phases overwrite elapsedTime.
	/// </summary>
	protected float 			hidePaletteToPaintElapsedTime = 0.1f;
	/// <summary>
	/// Slide duration value used while the folded palette leaves and returns.
	/// </summary>
	public float 				paletteFoldedElapsedTime = 0.1f;
	/// <summary>
	/// Slide duration value used while the unfolded palette slides out.
	/// </summary>
	public float 				paletteUnfoldedElapsedTime = 0.1f;
	/// <summary>
	/// GetCurrentGrowSpeed returns this while buttons appear or disappear (ShowColors,
	/// HidePaletteUnfolded) and clickGrowSpeed otherwise.
	/// </summary>
	public float 				showGrowSpeed = 6.0f;
	public float 				clickGrowSpeed = 3.0f;
	/// <summary>
	/// Target scale a color button grows to while pressed.
	/// </summary>
	public float 				clickScale = 2.0f;
	[NonSerialized] public float normalScale = 1.0f;
	/// <summary>
	/// Multiplies every scale given to the fast-access button; with normalScale 1 and the default
	/// 0.5 it sits at half size.
	/// </summary>
	public float 				scaleFactorForFastAccess = 0.5f;
	/// <summary>
	/// Added to hideDisplacement.y once the unfolded mesh is swapped in, so the larger palette
	/// slides farther.
	/// </summary>
	public float 				additionalPaletteVerticalDisplacement = 100.0f;
	public float 				maxBallRandomWaitTime;

	// State
	private PaletteState 				state;
	/// <summary>
	/// Open request, consumed only in the Idle or ShowPaletteFolded state.
	/// </summary>
	private bool 						openPalette = false;
	/// <summary>
	/// Set by the first fast-access switch in an open cycle; it blocks further switches and makes
	/// the palette skip unfolding or close early. Cleared every Idle frame and by Reset.
	/// </summary>
	private bool 						activatedFastAccess = false;
	/// <summary>
	/// Becomes true once the character tried to move or jump while colors are shown, which starts
	/// the auto-close timer.
	/// </summary>
	protected bool 						hasTouchedSomethingAfterChoosingColor = false;
	/// <summary>
	/// Set by SetColor and AutoFoldPalette; while colors are shown it closes the palette on the
	/// next frame. Cleared every Idle frame.
	/// </summary>
	private bool 						autoFoldPalette = false;
	/// <summary>
	/// When true, neither autoFoldPalette nor the auto-close timer closes the palette.
	/// </summary>
	private bool 						disactivateAutoFoldPalette = false;
	protected float 					elapsedAutoCloseTime = 0;

	// Color
	private List<VD_HudColor> 		colors;
	/// <summary>
	/// Color button panels on the HUD, filled by AddColorToHud; separate from currentColors, which
	/// holds the colors the player may use.
	/// </summary>
	private VD_HudColorBarCounter 	colorBar;
	private VD_HudColorBar 			colorEmpty;
	private VD_HudElementTextured 	noMorePaintingsTexture;
	private VD_HudPaletteFastAccess fastAccess;

	// Material
	public Mesh blueEmptyTexture, brownEmptyTexture, greenEmptyTexture, redEmptyTexture, yellowEmptyTexture;
	/// <summary>
	/// Unfolded palette mesh, folded mesh, and the folded mesh shown while it is pressed.
	/// </summary>
	public Mesh paletteTexture, paletteFolded, paletteFoldedFoil;
	/// <summary>
	/// SetTexturePalette uses Atlas2 for the unfolded palette mesh and Atlas1 for any other.
	/// </summary>
	public Material Atlas1, Atlas2;

	// Game logic
	private VD_PhysicsManager 		physicsManager;
	[NonSerialized] public TerrainColor 	choosenColor;
	private VD_GameWorldManager 	gameWorldManager;

	/// <summary>
	/// Most recent previous color other than Black; the fast-access button offers it while Black is
	/// chosen.
	/// </summary>
	private TerrainColor 			lastColor;
	/// <summary>
	/// Previous color whatever it was, Black included.
	/// </summary>
	private TerrainColor 			lastColorBlackIncluded;
	private VD_BrushManager 		brushManager;

	private VD_AudioManager 		audioManager;
    #region interface
public List<TerrainColor> currentColors;
    #endregion
    /// <summary>
    /// Each manager and HUD element is found in the scene, so all must exist; GameObject.Find
    /// returns null for a missing "HudNoPaintingsLeft" and the GetComponent call then throws.
    /// </summary>
    public override void Initialize(){
		this.brushManager = GameObject.FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager; 
		this.physicsManager = GameObject.FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;

		// All three color fields start at the brush default, so GetLastColor returns it before any
		// change.
		this.choosenColor = brushManager.defaultBrushColor;
		this.lastColor = brushManager.defaultBrushColor;
		this.lastColorBlackIncluded = brushManager.defaultBrushColor;

		this.colorBar = ( VD_HudColorBarCounter )GameObject.FindObjectOfType( typeof( VD_HudColorBarCounter ) );
		this.colorEmpty = GameObject.FindObjectOfType(typeof(VD_HudColorBar)) as VD_HudColorBar;

		this.gameWorldManager = GameObject.FindObjectOfType( typeof( VD_GameWorldManager ) ) as VD_GameWorldManager;
		this.audioManager = GameObject.FindObjectOfType( typeof( VD_AudioManager ) ) as VD_AudioManager;
		this.noMorePaintingsTexture = ( VD_HudElementTextured )(GameObject.Find("HudNoPaintingsLeft")).GetComponent(typeof(VD_HudElementTextured));
		
		this.fastAccess = GameObject.FindObjectOfType(typeof(VD_HudPaletteFastAccess)) as VD_HudPaletteFastAccess;

		// Create new list for currentColors, which represent the colors
		// that the player can use. As the player will get new colors during the
		// game, it will add them to this list.
		currentColors = new List<TerrainColor>();
		
		// Base class call to Initialize
		base.Initialize();

		// Panels are added later by OnAddedToHudManager or GetNewColor.
		colors = new List<VD_HudColor>();

		// Captured after base.Initialize, so it records whatever elapsedTime the base setup left.
		this.hidePaletteToPaintElapsedTime = this.elapsedTime;

		initialRotationDisplacement = Vector3.zero;

		// Runs after base.Initialize; ResetAddedPaletteColors does nothing while isInitialized is
		// false.
		ResetAddedPaletteColors();
	}
	
	/* Use this method to reset the colors the player can use.
	    Useful for reseting the initial hud color when the player has lost.
	    But maintaining the progress. Calling this method will clean
	    the colors list and add only the Critter tutorial colors */
	public void ResetAddedPaletteColors() {
		// It only can be done when the palette is initialized as we need access to the gameWorldManager.
		if( this.isInitialized ) {
			// Only colors whose tutorial level was cleared come back; Black and colors added
			// through GetNewColor are dropped, and the panels in colors are left as they are.
			currentColors.Clear();
			
			// Add only the critter tutorial colors
			if( gameWorldManager.EventHappened(GameEvent.ClearedLevelWithBlueTutorial)
			   && false == currentColors.Contains (TerrainColor.Blue) ){
				currentColors.Add (TerrainColor.Blue);
			}
			if( gameWorldManager.EventHappened (GameEvent.ClearedLevelWithBrownTutorial)
			   && false == currentColors.Contains (TerrainColor.Brown) ){
				currentColors.Add (TerrainColor.Brown);
			}
			if( gameWorldManager.EventHappened(GameEvent.ClearedLevelWithGreenTutorial)
			   && false == currentColors.Contains (TerrainColor.Green) ){
				currentColors.Add (TerrainColor.Green);
			}
			if( gameWorldManager.EventHappened (GameEvent.ClearedLevelWithRedTutorial)
			   && false == currentColors.Contains (TerrainColor.Red) ){
				currentColors.Add (TerrainColor.Red);
			}
			if( gameWorldManager.EventHappened(GameEvent.ClearedLevelWithYellowTutorial)
			   && false == currentColors.Contains (TerrainColor.Yellow) ){
				currentColors.Add (TerrainColor.Yellow);
			}
		}
	}

	public TerrainColor GetLastColor ()
	{
		return lastColor;
	}

	public TerrainColor GetLastColorBlackIncluded()
	{
		return lastColorBlackIncluded;
	}

	public TerrainColor GetCurrentColor()
	{
		return choosenColor;
	}

	public bool HasBrushColor(TerrainColor color)
	{
		// Checks the usable list currentColors, not the panels on the HUD.
		return currentColors.Contains(color);
	}

	/// <summary>
	/// Adds both the HUD panel and the usable entry, once per color; nothing happens while the
	/// palette isn't on the HUD or for colors outside the six listed. AddColorToHud has no
	/// duplicate check of its own, so the currentColors test is what keeps a second panel out.
	/// </summary>
	public void GetNewColor(TerrainColor color) {
		if( isAddedToHudManager ) {
			switch(color) {
			case TerrainColor.Red:
				if( false == currentColors.Contains (TerrainColor.Red) ) {
					AddColorToHud("HudRed");
					this.currentColors.Add(TerrainColor.Red);				
				}
				break;
			case TerrainColor.Blue:
				if( false == currentColors.Contains (TerrainColor.Blue) ) {
					AddColorToHud("HudBlue");
					this.currentColors.Add(TerrainColor.Blue);					
				}
				break;
			case TerrainColor.Brown:
				if( false == currentColors.Contains (TerrainColor.Brown) ) {
					AddColorToHud("HudBrown");
					this.currentColors.Add(TerrainColor.Brown);					
				}
				break;
			case TerrainColor.Green:
				if( false == currentColors.Contains (TerrainColor.Green) ) {
					AddColorToHud("HudGreen");
					this.currentColors.Add(TerrainColor.Green);					
				}
				break;
			case TerrainColor.Yellow:
				if( false == currentColors.Contains (TerrainColor.Yellow) ) {
					AddColorToHud("HudYellow");
					this.currentColors.Add(TerrainColor.Yellow);					
				}
				break;
			case TerrainColor.Black:
				if( false == currentColors.Contains (TerrainColor.Black) ) {
					this.currentColors.Add(TerrainColor.Black);
					AddColorToHud("HudBlack");				
				}
				break;
			default:
				break;
			}		
		}
	}

	public void ForceOpenPalette() {
		if(isAddedToHudManager) {
			ForceHide();
		}
		// Only raises the request; ApplyHudElementEffects acts on it in Idle or ShowPaletteFolded.
		openPalette = true;
	}

	public void AddColorToHud(string name) {
		// The element is registered with the HUD manager before being looked up by the same name,
		// which must match a scene object holding a VD_HudColor.
		hudManager.AddHudElement(name);
		VD_HudColor panel = GameObject.Find (name).GetComponent(typeof(VD_HudColor)) as VD_HudColor;
		colors.Add(panel);
	}
	public bool HasAnyColourAdded()
	{
		// Reset requires this before setting up textures.
		return colors.Count > 0;
	}

	//recieves the signat of VD_HudHideByMoving
	public override void OnAddedToHudManager() {
		// Rebuilds the panels from the unlock events in the order Black, Blue, Brown, Green, Red,
		// Yellow; currentColors is not touched here.
		colors.Clear();

		bool isAnyColourUnlocked = false;
		if(gameWorldManager.EventHappened(GameEvent.GetEraserColor)){
			AddColorToHud("HudBlack");
			isAnyColourUnlocked = true;
		}
		if(gameWorldManager.EventHappened(GameEvent.GetBlueColor)){
			AddColorToHud("HudBlue");
			isAnyColourUnlocked = true;
		}
		if(gameWorldManager.EventHappened(GameEvent.GetBrownColor)){
			AddColorToHud("HudBrown");
			isAnyColourUnlocked = true;
		}
		if(gameWorldManager.EventHappened(GameEvent.GetGreenColor)){
			AddColorToHud("HudGreen");
			isAnyColourUnlocked = true;
		}
		if(gameWorldManager.EventHappened(GameEvent.GetRedColor)){
			AddColorToHud("HudRed");
			isAnyColourUnlocked = true;
		}
		if(gameWorldManager.EventHappened(GameEvent.GetYellowColor)){
			AddColorToHud("HudYellow");
			isAnyColourUnlocked = true;
		}
		
		// The bar, empty indicator, no-paintings sign and reset button are added whether or not
		// any color is unlocked.
		hudManager.AddHudElement("HudColorBar");
		hudManager.AddHudElement("HudColorEmpty");
		hudManager.AddHudElement("HudNoPaintingsLeft");
		hudManager.AddHudElement("HudPaletteResetLevel");
		
		// Without an unlocked color, the initial setup and UpdateBornAura are skipped and the
		// color elements are removed again.
		if(isAnyColourUnlocked){
			SetInitialTexture();
		}else{
			hudManager.RemoveHudElement("HudBlack");
			hudManager.RemoveHudElement("HudBlue");
			hudManager.RemoveHudElement("HudBrown");
			hudManager.RemoveHudElement("HudGreen");
			hudManager.RemoveHudElement("HudRed");
			hudManager.RemoveHudElement("HudYellow");
		}
		
		base.OnAddedToHudManager();
		if(isAnyColourUnlocked)
			brushManager.UpdateBornAura();
	}

	public override void OnRemovedFromHudManager()
	{
		// Undoes OnAddedToHudManager; the colors list keeps its panels but their renderers are
		// switched off, and the brush manager is told the palette is gone.
		hudManager.RemoveHudElement("HudBlack");
		hudManager.RemoveHudElement("HudBlue");
		hudManager.RemoveHudElement("HudBrown");
		hudManager.RemoveHudElement("HudGreen");
		hudManager.RemoveHudElement("HudRed");
		hudManager.RemoveHudElement("HudYellow");
		
		hudManager.RemoveHudElement("HudColorBar");
		hudManager.RemoveHudElement("HudColorEmpty");
		hudManager.RemoveHudElement("HudNoPaintingsLeft");
		hudManager.RemoveHudElement("HudPaletteResetLevel");
		
		for(int i=0;i<colors.Count;++i){
			colors[i].renderer.enabled=false;
		}
		
		fastAccess.renderer.enabled=false;
		brushManager.SetBornWhenNoPalette();
		base.OnRemovedFromHudManager();
	}
	// Additional methods:
	public void ShowNoMorePaintingsLeft( bool activated, bool force ) {
		// Shows the sign only when it is hidden; when deactivating, an animated Hide is used if
		// the sign is visible and force is false, otherwise ForceHide. Nothing happens while the
		// palette isn't on the HUD.
		if( isAddedToHudManager && activated && noMorePaintingsTexture.IsHidden() ) {
			noMorePaintingsTexture.Show();
		} else if( isAddedToHudManager && !activated ) {
			if( !force && !noMorePaintingsTexture.IsHidden() ) {
				noMorePaintingsTexture.Hide();
			} else {
				noMorePaintingsTexture.ForceHide();
			}
		}
	}

	/// <summary>
	/// The counter always shows the percentage against the currently chosen color.
	/// </summary>
	public void SetRemainingPainting( float percRemainingPainting ) {
		// Needed for the cases where for some reason the palette isn't initiated.
		if( null != this.colorBar )
			this.colorBar.SetRemainingPainting( this.choosenColor, percRemainingPainting );
	}
	
	public override void Show() 
	{
		base.Show();
		
		// Copying the palette's hideDisplacement and displacementSpeed makes the indicator and bar
		// slide the same distance at the same speed.
		this.colorEmpty.hideDisplacement = this.hideDisplacement;
		this.colorEmpty.displacementSpeed = this.displacementSpeed;
		this.colorEmpty.Show();
		
		this.colorBar.hideDisplacement = this.hideDisplacement;
		this.colorBar.displacementSpeed = this.displacementSpeed;
		this.colorBar.Show();
	}

	public override void Hide() 
	{
		base.Hide();

		this.colorBar.hideDisplacement = this.hideDisplacement;
		this.colorBar.displacementSpeed = this.displacementSpeed;
		this.colorBar.Hide();

		this.colorEmpty.hideDisplacement = this.hideDisplacement;
		this.colorEmpty.displacementSpeed = this.displacementSpeed;
		this.colorEmpty.Hide();
	}

	public override void ForceHide() 
	{
		base.ForceHide();
		
		this.colorBar.hideDisplacement = this.hideDisplacement;
		this.colorBar.displacementSpeed = this.displacementSpeed;
		this.colorBar.ForceHide();

		this.colorEmpty.hideDisplacement = this.hideDisplacement;
		this.colorEmpty.displacementSpeed = this.displacementSpeed;
		this.colorEmpty.ForceHide();
	}

	/// <summary>
	/// Returns the palette to its resting folded form. SetColor re-applies the brush's selected
	/// color; it also sets autoFoldPalette, which the next Idle frame clears. Tilt and scales are
	/// reset, panels and fast access hidden, and the palette is shown at once.
	/// </summary>
	private void SetInitialTexture()
	{		
		SetTexturePalette( paletteFolded );
		
		// Activate current brush color:
		SetColor ( brushManager.GetSelectedBrushTerrainColor() );
		
		state = PaletteState.Idle;
		currentRotationDisplacement = initialRotationDisplacement;

		normalScale = 1.0f;
		minScale = 0.0f;
		
		for( int i = 0; i < colors.Count; ++i ) {
			colors[i].ForceScale( normalScale );
			colors[i].renderer.enabled = false;
		}
		// Example: normalScale 1 with scaleFactorForFastAccess 0.5 gives 0.5.
		fastAccess.ForceScale( normalScale * this.scaleFactorForFastAccess );
		fastAccess.renderer.enabled = false;

		colorBar.Enable();
		// Black has no empty counter, so the indicator stays off for it.
		if ( choosenColor != TerrainColor.Black ) {
			colorEmpty.Enable();
		}
		
		ForceShow();
	}

	/// <summary>
	/// Starts the fold without the color buttons: panels are disabled and the palette hidden at
	/// once in the ShowPaletteFolded state, from which ApplyHudElementEffects brings the folded
	/// mesh back.
	/// </summary>
	public void SetShowFoldedPaletteState(bool playFx) {
		if (playFx) {
			audioManager.PlayFx("Close_colors", this.gameObject, true);
		}
		
		for(int i = 0; i < colors.Count; ++i) {
			colors[i].Disable();
		}
		this.elapsedTime = this.paletteUnfoldedElapsedTime;
		CalculateDisplacementSpeed();
		ForceHide();
		state = PaletteState.ShowPaletteFolded;
	}

	public void ActivateFastAccess (TerrainColor color) {
		// Works once per open cycle; the flag is cleared in Idle and by Reset. The empty indicator
		// is enabled here only in Idle or MovingToIdle and never for Black.
		if(!activatedFastAccess) {
			activatedFastAccess = true;
			SetColor (color);
			physicsManager.FastAccessChangeColor(color);
			if (choosenColor != TerrainColor.Black) {
				if (state == PaletteState.Idle || state == PaletteState.MovingToIdle) {
					colorEmpty.Enable();
				}
			}
		}
	}

	public override void Reset() 
	{
		// Textures are reset only when on the HUD with at least one color; the flags are always
		// cleared, and ForceShow runs last, after base.Reset.
		if( isAddedToHudManager && HasAnyColourAdded() )
		{
			// Update star percentage
			SetRemainingPainting( this.brushManager.GetRemainingPaintingPercentage() );
			
			SetInitialTexture();
		}
		
		ShowNoMorePaintingsLeft( false, true );

		this.openPalette = false;
		this.hasTouchedSomethingAfterChoosingColor = false;
		this.autoFoldPalette = false;
		this.activatedFastAccess = false;
		this.elapsedAutoCloseTime = 0.0f;
		this.disactivateAutoFoldPalette = false;
		
		base.Reset();
		ForceShow();
	}

	public void SetEnableAutoFoldPalette(bool enable) {
		// Stored inverted: passing false stops automatic closing.
		disactivateAutoFoldPalette = !enable;
	}

	protected override void SetRotation() {
		// Faces the HUD camera, turns half a turn about Y, then applies the current tilt.
		transform.rotation = hudManager.GetHudCamera().transform.rotation;
		transform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ) );
		transform.Rotate( currentRotationDisplacement );
	}

	public override void UpdateDisplacement()
	{
		base.UpdateDisplacement();

		// perc is the remaining distance to the target over the full hide distance. In
		// ShowPaletteUnfolded the tilt falls as the palette nears its target; in ShowPaletteFolded
		// it uses 1 - perc and grows instead. Halfway, perc 0.5 gives half of
		// maxRotationDisplacement in either case.
		if( state == PaletteState.ShowPaletteUnfolded ) {
			float perc = (Vector3.Distance( currentDisplacement, targetDisplacement )) / (Vector3.Distance( Vector3.zero, hideDisplacement ));
			currentRotationDisplacement = this.initialRotationDisplacement + perc * maxRotationDisplacement;
		} else if( state == PaletteState.ShowPaletteFolded ) {
			float perc = (Vector3.Distance( currentDisplacement, targetDisplacement )) / (Vector3.Distance( Vector3.zero, hideDisplacement ));
			currentRotationDisplacement = this.initialRotationDisplacement + (1.0f - perc) * maxRotationDisplacement;
		} else {
			currentRotationDisplacement = this.initialRotationDisplacement;
		}
		
		
		// Only in Idle is the counter texture refreshed from the brush on every update.
		if ( state == PaletteState.Idle ) {
			colorBar.SetTextureCounter( brushManager.GetSelectedBrushTerrainColor(), brushManager.HasTouchedPaintableLastFrame(), false );
		}
	}

	private void SetTextureEmpty( Mesh textureMesh )
	{				
		colorEmpty.SetTextureMesh( textureMesh );
	}

	private void SetTexturePalette( Mesh textureMesh )
	{		
		// The material is picked by mesh name. After the swap, dimensions, click quad, hide
		// displacement and speed are recomputed, so callers set elapsedTime before this call and
		// add to hideDisplacement after it.
		if(textureMesh.name.CompareTo(paletteTexture.name) == 0){
			renderer.material = Atlas2;
		}else{
			renderer.material = Atlas1;
		}

		GetComponent<MeshFilter>().sharedMesh = textureMesh;
		meshDimensions = CalculateMeshDimensions();
		RecalculateHudQuad();		
		CalculateHideDisplacement();
		CalculateDisplacementSpeed();
	}

	public void SetColor( TerrainColor color ) 
	{
		// Update color	    
		if ( choosenColor != TerrainColor.Black ) {
			lastColor = choosenColor;
		}
		lastColorBlackIncluded = choosenColor;
		choosenColor = color;
		
		// Set texture (for palette, counter and fast access)
		switch( color ) {
		case TerrainColor.Red:
			SetTextureEmpty( redEmptyTexture );
			break;
		case TerrainColor.Blue:
			SetTextureEmpty( blueEmptyTexture );
			break;
		case TerrainColor.Brown:
			SetTextureEmpty( brownEmptyTexture );
			break;
		case TerrainColor.Green:
			SetTextureEmpty( greenEmptyTexture );
			break;
		case TerrainColor.Yellow:
			SetTextureEmpty( yellowEmptyTexture );
			break;
		case TerrainColor.Black:
			colorEmpty.Disable();
			break;
		default:
			print ("Error: selected color texture not found");
			break;
		}

		// Runs after choosenColor is updated, so fast access offers the opposite of the new color.
		fastAccess.UpdateColor();
		colorBar.SetTextureCounter ( color, false, true );
		
		// Set color in Brush Manager
		brushManager.SetSelectedBrushColor ( color );
		
		// Fold palette
		autoFoldPalette = true;
		// The autoFoldPalette flag set above closes an open palette on its next ShowColors or
		// ChoosingColor frame.
		colorEmpty.ResetRotation();
	}

	public PaletteState GetPaletteState() {
		return this.state;
	}

	public float GetCurrentGrowSpeed() {
		float speed;

		if( this.state == PaletteState.ShowColors || this.state == PaletteState.HidePaletteUnfolded )
			speed = this.showGrowSpeed;
		else
			speed = this.clickGrowSpeed;

		return speed;
	}

	public bool AllColorsHaveFinishedChangingScale() {
		bool allColorsHaveFinishedChangingScale = true;

		for( int i = 0; i < this.colors.Count && allColorsHaveFinishedChangingScale; ++i )
			allColorsHaveFinishedChangingScale &= (colors[i].HasFinishedChangingScale() || false == colors[i].isAddedToHudManager);
		
		return allColorsHaveFinishedChangingScale;
	}

	public void SetAutoScaling( float autoScalingFactor, float autoScalingSpeed) {
		colorBar.SetAutoScaling ( autoScalingFactor, autoScalingSpeed );
		colorEmpty.SetAutoScaling ( autoScalingFactor, autoScalingSpeed );
	}

	public void DisableAutoScaling () {
		colorBar.DisableAutoScaling ();
		colorEmpty.DisableAutoScaling();
	}

	public override void ApplyHudElementEffects() {
		
		// Phase order: Idle, HidePaletteFolded, ShowPaletteUnfolded, ShowColors, ChoosingColor,
		// HideColors, HidePaletteUnfolded, ShowPaletteFolded, MovingToIdle, Idle. A fast-access
		// switch jumps from HidePaletteFolded or ShowPaletteUnfolded toward folding. At most one
		// branch of this chain runs per call, and none in ChoosingColor.
		if( PaletteState.ChoosingColor != this.state ){
			// Cleared every Idle frame, so requests made in Idle have no effect.
			if( PaletteState.Idle == state ) {
				autoFoldPalette = false;
				activatedFastAccess = false;
			}
			
			// Opening: the folded palette slides out using paletteFoldedElapsedTime.
			if( PaletteState.Idle == state && (isElementPressUpAndFingerReleased() || openPalette) ) {
				if(isElementPressUpAndFingerReleased() && setMouseClickedState) {
					mouseCursor.SetState( LogicState.ClickStart );
				}
				openPalette = false;
				elapsedTime = paletteFoldedElapsedTime;
				CalculateDisplacementSpeed();
				Hide();
				state = PaletteState.HidePaletteFolded;
				audioManager.PlayFx("Open_colors", this.gameObject, true);
			} else if (PaletteState.Idle == state && isElementActivated()) {
				// The foil mesh is shown while pressed and the plain folded mesh again on release.
				GetComponent<MeshFilter>().sharedMesh = paletteFoldedFoil;
			} else if (PaletteState.Idle == state && (isElementPressUp())) {
				GetComponent<MeshFilter>().sharedMesh = paletteFolded;
			} else if( PaletteState.HidePaletteFolded == state && IsAnimationDone() ) {
				// Once the folded palette has left, either fast access was used and it heads back
				// folded, or the unfolded mesh is swapped in with the extra vertical slide, the
				// bar and indicator are switched off, and it slides in from hidden.
				if(activatedFastAccess) {
					state = PaletteState.ShowPaletteFolded;
					audioManager.PlayFx("Close_colors", this.gameObject, true);
				} else {
					elapsedTime = paletteUnfoldedElapsedTime;
					// Set back to true when the folded mesh returns.
					this.locksFingerWhenTouched = false;
					SetTexturePalette(paletteTexture);
					hideDisplacement.y += additionalPaletteVerticalDisplacement;
					colorBar.Disable();
					colorEmpty.Disable();
					ForceHide();
					Show();
					state = PaletteState.ShowPaletteUnfolded;
				}
				
			} else if( PaletteState.ShowPaletteUnfolded == state ) {
				if(activatedFastAccess) {
					state = PaletteState.HidePaletteUnfolded;
				} else if( IsAnimationDone() ) {
					
					// Buttons grow from minScale to normalScale and the auto-close timer starts
					// fresh.
					for( int i = 0; i < this.colors.Count; ++i ) {
						colors[i].ForceScale( minScale );
						colors[i].SetTargetScale( normalScale );
						colors[i].Enable();
					}
					fastAccess.ForceScale( minScale * this.scaleFactorForFastAccess );
					fastAccess.SetTargetScale( normalScale * this.scaleFactorForFastAccess );
					
					openPalette = false;
					this.elapsedAutoCloseTime = 0.0f;
					this.hasTouchedSomethingAfterChoosingColor = false;
					state = PaletteState.ShowColors;
				}
				
			} else if( PaletteState.ShowColors == state && AllColorsHaveFinishedChangingScale() ) {
				// Leaving ChoosingColor needs SetHideColorsState, since the transition chain skips
				// that state.
				state = PaletteState.ChoosingColor;
			} else if( PaletteState.HideColors == this.state ) {
				
				// Buttons shrink from normalScale to minScale with auto-scaling off.
				for( int i = 0; i < colors.Count; ++i ) {
					colors[i].ForceScale( normalScale );
					colors[i].SetTargetScale( minScale );
					colors[i].DisableAutoScaling();
				}
				fastAccess.ForceScale( normalScale * this.scaleFactorForFastAccess );
				fastAccess.SetTargetScale( minScale * this.scaleFactorForFastAccess );
				fastAccess.DisableAutoScaling();
				state = PaletteState.HidePaletteUnfolded;
				
			} else if( PaletteState.HidePaletteUnfolded == state && AllColorsHaveFinishedChangingScale() ) {
				// After the buttons have shrunk, the unfolded palette slides out using
				// paletteUnfoldedElapsedTime.
				audioManager.PlayFx("Close_colors", this.gameObject, true);
				for( int i = 0; i < colors.Count; ++i ) {
					colors[i].Disable();
				}
				
				this.elapsedTime = this.paletteUnfoldedElapsedTime;
				CalculateDisplacementSpeed();
				Hide();
				
				state = PaletteState.ShowPaletteFolded;
				
				
			} else if( PaletteState.ShowPaletteFolded == state && openPalette ) {
				// An open request while the unfolded palette is leaving sends it back toward
				// opening.
				openPalette = false;
				elapsedTime = paletteFoldedElapsedTime;
				CalculateDisplacementSpeed();
				Hide();
				state = PaletteState.HidePaletteFolded;
				
			} else if( PaletteState.ShowPaletteFolded == state && IsAnimationDone() ) {
				// Back to initial state:
				elapsedTime = paletteFoldedElapsedTime;
				// elapsedTime is set just before, so the speed SetTexturePalette recomputes uses
				// the folded duration; the folded palette then slides back in.
				SetTexturePalette( paletteFolded );
				colorBar.Enable();
				if ( choosenColor != TerrainColor.Black ) {
					colorEmpty.Enable();
				}
				ForceHide();
				Show();
				this.locksFingerWhenTouched = true;
				state = PaletteState.MovingToIdle;
				
			} else if ( PaletteState.MovingToIdle == state && IsAnimationDone() ) {
				// Restores the value captured in Initialize once the palette has settled.
				elapsedTime = hidePaletteToPaintElapsedTime;
				CalculateDisplacementSpeed();
				
				state = PaletteState.Idle;
				
			}
		}
		
		
		
		
		// Selection also runs during ShowColors, so a button can be picked while still growing.
		if( PaletteState.ChoosingColor == state || PaletteState.ShowColors == state ) {
			bool hasActivatedColor = false;
			// Stops after the first button released this frame.
			for( int i = 0; i < colors.Count && false == hasActivatedColor; ++i ) {
				// If player touches anything in the palette before disapearing.. it must stay until touched outside the colors:
				if(colors[i].isElementActivated()) {
					this.hasTouchedSomethingAfterChoosingColor = false;
					this.elapsedAutoCloseTime = 0.0f;
				}
				
				if(colors[i].isElementPressDown()) {
					colors[i].SetTargetScale(this.clickScale);
				}
				
				// If colors are already in place:
				if( colors[i].isElementPressUpAndFingerReleased() ) {					
					// SetHideColorsState then clears the autoFoldPalette flag that SetColor just
					// set.
					SetColor( colors[i].color );					
					hasActivatedColor = true;
					SetHideColorsState();
				} else if(colors[i].isElementPressUp()) {
					colors[i].SetTargetScale(normalScale);
				}
			}
			// A pending autoFoldPalette closes at once. Otherwise, once the character tried to
			// move or jump, closing waits until more than autocloseTime seconds have accumulated,
			// over 3.0 s by default. Until then each frame checks for such a try, and touching a
			// button resets the timer and the flag.
			if(!this.disactivateAutoFoldPalette) {
				if( autoFoldPalette ) {
					// Re-applying the chosen color also copies it into lastColorBlackIncluded, and
					// into lastColor when it isn't Black.
					SetColor ( choosenColor );
					SetHideColorsState();
				} else if( this.hasTouchedSomethingAfterChoosingColor ) {
					this.elapsedAutoCloseTime += Time.deltaTime;
					if( this.elapsedAutoCloseTime > autocloseTime ) {
						SetColor ( choosenColor );
						SetHideColorsState();
					}
				} else {
					CheckIfHasTouchedSomethingAfterColor();
				}
			}			
		}
	
	}

	private void CheckIfHasTouchedSomethingAfterColor() {
		// Once true it stays true until SetHideColorsState or a button touch clears it.
		this.hasTouchedSomethingAfterChoosingColor = this.hasTouchedSomethingAfterChoosingColor ||
			gameWorldManager.GetBorn().HasTriedToJump() ||
			gameWorldManager.GetBorn().HasTriedToMove();				
	}
	
	private void SetHideColorsState() {
		this.hasTouchedSomethingAfterChoosingColor = false;
		this.elapsedAutoCloseTime = 0.0f;
		autoFoldPalette = false;
		state = PaletteState.HideColors;
	}

	public bool GetIsUnFolded()
	{
		// Only ChoosingColor counts; ShowColors and the sliding phases don't.
		return state == PaletteState.ChoosingColor;
	}
	
	public bool GetIsFolded()
	{
		// Only Idle counts as folded.
		return state == PaletteState.Idle;
	}
	
	public void AutoFoldPalette() {
		// Acts only during ShowColors or ChoosingColor; in Idle the flag is cleared on the next
		// frame.
		autoFoldPalette = true;
	}
}
