using UnityEngine;

/**
 * This class contains some methods to fade objects and makes them visible or unvisible.
 * As we usually have several objects overlapped, the methods of this class should be well used to prevent as many GUIOverdraw errors as posible.
 * */
public class VD_MenuBackground : VD_Logic
{
		/// <summary>
		/// Direct children carrying this script. Each one recurses, so the operations below reach
		/// the whole subtree. Descendants under a child without the script are never reached.
		/// </summary>
		private VD_MenuBackground[] menuBackgrounds;
	
		/**
		 * This flag should be set to true by the last background that fades out, to avoid overdraw.
		 * Other backgrounds or childrens in a gameobject with this script shouldnt have this flag to true, for GUIOverdraw reasons.
		 * */
		public bool isLastBackground;
		/**
		 * Offset added to the given z when the last backgrounds are moved in depth.
		 * */
		public float relativePosWhenSetZ;
	
		/**
		 * Flag to show this background when we are in challenge mode.
		 * By default is true.
		 * */
		public bool showInChallenge = true;
	
		/**
		 * Flag to show this background when we are in a normal mode.
		 * By default is true.
		 * */
		public bool showInNormal = true;
	
		/**
		 * The alpha channel of this shader color property will be modified by the methods of this class.
		 * */
		public string colorToSet = "_Color";
		/**
		 * When true, the shared material is modified instead of this renderer's own material instance.
		 * */
		public bool useSharedMaterial = true;
		private float currentAlphaPerc;
		/**
		 * Maximum alpha factor applied to this background.
		 * */
		public float maxAlpha = 0.5f;
	
		private VD_HudButtonChallengeMode challengeModeButton;
	
		/**
		 * This flag set to true applies to this object a resize to make it fit the screen correctly.
		 * */
		public bool syncScaleWithScreenSize;
		private Vector3 initialLocalScaleUnit;
	
		public override void Initialize ()
		{
				base.Initialize ();
				
				// Two passes, counting then filling, so the array has exactly one slot per
				// matching child.
				int total = 0;
		
				for (int j = 0; j < this.transform.childCount; j++) {
						VD_MenuBackground bk = this.transform.GetChild (j).GetComponent<VD_MenuBackground> ();
						if (bk != null) {
								total++;
						}
				}
		
				this.menuBackgrounds = new VD_MenuBackground[total];
				total = 0;
		
				for (int j = 0; j < this.transform.childCount; j++) {
						VD_MenuBackground bk = this.transform.GetChild (j).GetComponent<VD_MenuBackground> ();
						if (bk != null) {
								this.menuBackgrounds [total] = bk;
								total++;
						}
				}
		
				// Null when no challenge-mode button is in the scene; LateUpdate then ignores the
				// challenge alpha.
				this.challengeModeButton = FindObjectOfType (typeof(VD_HudButtonChallengeMode)) as VD_HudButtonChallengeMode;
		
				// Alpha starts from the material's current value; without a renderer it stays 0.
				if (this.renderer != null) {
						this.currentAlphaPerc = this.GetUsedMaterial ().GetColor (this.colorToSet).a;
				}
		
				// Scale is stored per unit of the basic game size. For example, a local x of 10
				// with a basic width of 5 stores 2, which becomes 16 at a game width of 8. Z is
				// kept as is.
				this.initialLocalScaleUnit = new Vector3 (this.transform.localScale.x / VD_ConfigurationManager.GetInstance ().GetBasicGameSize ().x,
			                                        this.transform.localScale.y / VD_ConfigurationManager.GetInstance ().GetBasicGameSize ().y,
			                                        this.transform.localScale.z);
		}
	
	
		/// <summary>
		/// The shared material affects every renderer using it. Renderer.material gives this
		/// renderer its own instance.
		/// </summary>
		private Material GetUsedMaterial ()
		{
				if (this.useSharedMaterial) {
						return this.renderer.sharedMaterial;
				}
				
				return this.renderer.material;
		}
		
		public void PreReset ()
		{
				this.SetInvisible ();
		}
	
		/**
		 * Fades in all the childs that also use this script.
		 * */
		public virtual void FadeIn ()
		{
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].FadeIn ();
				}
		}
	
		/**
		 * Fades out all the childs that also use this script.
		 * */
		public virtual void FadeOut ()
		{
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].FadeOut ();
				}
		}
	
		public void SetLastBackgroundsZ (float z)
		{
				if (isLastBackground) {
						// Only flagged objects move, to z plus their offset; z 5 with offset -0.5
						// gives 4.5. Children are visited either way.
						this.transform.position = new Vector3 (transform.position.x, transform.position.y, z + relativePosWhenSetZ);
				}

				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].SetLastBackgroundsZ (z);
				}
				
		}
	
		private void SetAlphaToThisBackground (float perc)
		{
				// The stored value is the base alpha that LateUpdate scales for backgrounds shown
				// in only one mode. For the others it goes to the material as is.
				perc = Mathf.Clamp01 (perc);
				
				this.currentAlphaPerc = perc;
		
				Color coloret = this.GetUsedMaterial ().GetColor (this.colorToSet);
		
				// Only alpha changes; RGB is copied from the current color.
				this.GetUsedMaterial ().SetColor (this.colorToSet, new Color (coloret.r, coloret.g, coloret.b, perc));
		}
	
		/**
		 * Sets the alpha percentage for this background and its childrens texture.
		 * This function affects all the childrens even if those have no alpha over them.
		 * */
		public void SetAllAlphaPerc (float perc)
		{
				// Children are updated even when this object has no renderer.
				if (this.renderer != null) {
						this.SetAlphaToThisBackground (perc);
				}
		
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].SetAllAlphaPerc (perc);
				}
		}

		/**
		 * This method is the same as SetAllAlphaPerc but the percentage only is changed for those elements with the islastbackground flag.
		 * Prevent in this way to have GUI overdraw error.
		 * */
		public void SetLastBackgroundsAlphaPerc (float perc)
		{
				perc = Mathf.Clamp01 (perc);
				
				if (this.renderer != null && this.isLastBackground) {
						this.SetAlphaToThisBackground (perc);
				}
		
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].SetLastBackgroundsAlphaPerc (perc);
				}
		
		}

		/**
		 * This method has the opposite behaviour as the previous SetLastBackgroundsAlphaPerc
		 * */
		public void SetNonLastBackgroundsAlphaPerc (float perc)
		{
				perc = Mathf.Clamp01 (perc);
				
				if (this.renderer != null && !this.isLastBackground) {
						this.SetAlphaToThisBackground (perc);
				}
		
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].SetNonLastBackgroundsAlphaPerc (perc);
				}
		
		}
	
		/**
		 * Only the last background, those which have checked the islastbackground flag becomes visible.
		 * */
		public void MakeLastBackgroundsVisible ()
		{
				if (this.renderer != null && this.isLastBackground) {
						
						// Visibility follows CheckIfHasToShowInCurrentMode, which returns true.
						this.renderer.enabled = this.CheckIfHasToShowInCurrentMode ();
				}
		
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].MakeLastBackgroundsVisible ();
				}
		}

		/**
		 * Turns on this background and all the childs.
		 * */		
		public virtual void SetVisible ()
		{
				if (this.renderer != null) {
						this.renderer.enabled = this.CheckIfHasToShowInCurrentMode ();
				}
		
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].SetVisible ();
				}
		}

		/**
		 * Turns off this background and all the childs.
		 * */
		public virtual void SetInvisible ()
		{
				if (this.renderer != null) {
						this.renderer.enabled = false;
				}
		
				for (int j = 0; j < this.menuBackgrounds.Length; j++) {
						this.menuBackgrounds [j].SetInvisible ();
				}
		}
	
		/**
		 * Tells whether this object is on or off.
		 * */
		public bool IsVisible ()
		{
				// False without a renderer, even if children are visible.
				return (this.renderer != null && this.renderer.enabled);
		}
		
		/**
		 * Always returns false.
		 * */
		public bool IsFading ()
		{
				return false;
		}
	
		/**
		 * Updates the alpha channel depending on the challenge mode and keeps the scale in sync with the screen size.
		 * */
		public override void LateUpdate ()
		{
				base.LateUpdate ();
		
				// Only backgrounds shown in exactly one mode get their alpha rewritten each frame,
				// which overrides any alpha set directly. With base alpha 1, challenge alpha 0.4
				// and maxAlpha 0.5: challenge-only gets 0.2, normal-only gets 0.3.
				if (this.challengeModeButton != null) {
						if (this.showInChallenge && !this.showInNormal) {
								if (this.renderer != null && GetUsedMaterial () != null) {
										Color coloret = this.GetUsedMaterial ().GetColor (this.colorToSet);
										this.GetUsedMaterial ().SetColor (this.colorToSet, new Color (coloret.r, coloret.g, coloret.b, this.currentAlphaPerc * this.challengeModeButton.GetCurrentChallengeModeAlpha () * maxAlpha));
								}
						} 
						if (!this.showInChallenge && this.showInNormal) {
								if (this.renderer != null && GetUsedMaterial () != null) {
										Color coloret = this.GetUsedMaterial ().GetColor (this.colorToSet);
										this.GetUsedMaterial ().SetColor (this.colorToSet, new Color (coloret.r, coloret.g, coloret.b, this.currentAlphaPerc * (1f - this.challengeModeButton.GetCurrentChallengeModeAlpha ()) * maxAlpha));
								}
						}
				} else {
						// Without the button both single-mode kinds get base alpha times maxAlpha;
						// 0.8 * 0.5 = 0.4.
						if (this.showInChallenge && !this.showInNormal) {
								if (this.renderer != null && GetUsedMaterial () != null) {
										Color coloret = this.GetUsedMaterial ().GetColor (this.colorToSet);
										this.GetUsedMaterial ().SetColor (this.colorToSet, new Color (coloret.r, coloret.g, coloret.b, this.currentAlphaPerc * maxAlpha));
								}
						} 
						if (!this.showInChallenge && this.showInNormal) {
								if (this.renderer != null && GetUsedMaterial () != null) {
										Color coloret = this.GetUsedMaterial ().GetColor (this.colorToSet);
										this.GetUsedMaterial ().SetColor (this.colorToSet, new Color (coloret.r, coloret.g, coloret.b, this.currentAlphaPerc * maxAlpha));
								}
						}
				}
		
				// Reapplied every frame so the background follows game-size changes; z scale is
				// untouched.
				if (this.syncScaleWithScreenSize) {
						this.transform.localScale = new Vector3 (this.initialLocalScaleUnit.x * VD_ConfigurationManager.GetInstance ().GetGameSize ().x,
			                                        this.initialLocalScaleUnit.y * VD_ConfigurationManager.GetInstance ().GetGameSize ().y,
			                                        this.transform.localScale.z);			
				}
		
		}
	
		private bool CheckIfHasToShowInCurrentMode ()
		{
				return true;
		}
	
}
