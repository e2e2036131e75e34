/*
 * Level-loading text button for the art gallery. It stays greyed out and untouchable unless at
 * least one gallery item is unlocked and the game is not a demo. When unlocked, its "NewContent"
 * child is moved to a per-language horizontal offset and shown while any gallery item is unviewed.
 * While blocked, SetTouched and SetSelected do not highlight the text. Instead, the first call
 * after blocking repaints it in BlockedColor, and mHasBlocked keeps that repaint to a single call.
 * UpdateText likewise tints the text BlockedColor when blocked.
 */
using UnityEngine;

public class VD_HudMenuButtonOnlyTextLoadArtGalleryWithNewContent : VD_HudMenuButtonOnlyTextLoadLevel {
	
	private GameObject mNewContent;
	private VD_GameWorldManager mWorldManager;
	private VD_TextManager mTextManager;
	
	public float newContentDisplacementEnglish;
	public float newContentDisplacementSpanish;
	public float newContentDisplacementCatalan;
	public float newContentDisplacementItalian;
	public float newContentDisplacementFrench;
	public float newContentDisplacementGerman;
	public float newContentDisplacementRussian;
	public float newContentDisplacementInternet;
	public float newContentDisplacementKorean;
	public float newContentDisplacementChinese;
	public float newContentDisplacementJapanese;
	public float newContentDisplacementPolish;
	
	private bool mBlocked;
	private bool mHasBlocked;
	
	public Color BlockedColor = new Color(.22f,.22f,.22f,1f);
	
	public override void Initialize() {
		base.Initialize();
		mWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		mTextManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		mNewContent = transform.FindChild("NewContent").gameObject;
	}
	
	/// <summary>
	/// Maps the selected language to its inspector offset, e.g. Language.Korean gives
	/// newContentDisplacementKorean. Any language not listed falls back to the English value.
	/// </summary>
	private float GetNewContentDisplacement() {
		switch(mTextManager.GetSelectedLanguage()){
		case Language.Catalan:
			return newContentDisplacementCatalan;
		case Language.English:
			return newContentDisplacementEnglish;
		case Language.French:
			return newContentDisplacementFrench;
		case Language.German:
			return newContentDisplacementGerman;
		case Language.Internet:
			return newContentDisplacementInternet;
		case Language.Italian:
			return newContentDisplacementItalian;
		case Language.Russian:
			return newContentDisplacementRussian;
		case Language.Spanish:
			return newContentDisplacementSpanish;
		case Language.Polish:
			return newContentDisplacementPolish;
		case Language.Korean:
			return newContentDisplacementKorean;
		case Language.Japanese:
			return newContentDisplacementJapanese;
		case Language.Chinese:
			return newContentDisplacementChinese;
		default:
			return newContentDisplacementEnglish;
		}
	}
	
	/// <summary>
	/// Touch input is ignored while blocked. Only the first call repaints, because mHasBlocked
	/// stays true until OnAddedToHudManager blocks the button again.
	/// </summary>
	public override void SetTouched(bool touched) {
		if(mBlocked) {
			if(!mHasBlocked) {
				mHasBlocked = true;
				SetBlockedText();
			}
		}
		else {
			base.SetTouched(touched);
		}
	}
	
	public override void SetSelected(bool selected) {
		if(mBlocked) {
			if(!mHasBlocked) {
				mHasBlocked = true;
				SetBlockedText();
			}
		}
		else {
			base.SetSelected(selected);
		}
	}
	
	/// <summary>
	/// In the blocked case, the text is loaded from the current level's pack or from textPackID,
	/// and the language font and size are applied. "ERROR" is written if the lookup returns null.
	/// The mesh dimensions and hud quad are recomputed so the layout fits the new string.
	/// </summary>
	public override void UpdateText() {
		if(mBlocked) {
			if(!doNotLoadText) {	
				if(!useCustomTextPack) {
					textToWrite = textManager.GetText(Application.loadedLevelName, textID);
				}
				else {
					textToWrite = textManager.GetText(textPackID, textID);
				}
				
				textMesh.font = textManager.GetSelectedLanguageFont();
				
				textMesh.renderer.material = textMesh.font.material;
				textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();
			
				// Set after the material is assigned, because assigning the font material would
				// otherwise discard the tint.
				textMesh.renderer.material.color = BlockedColor;
				
				if(textToWrite != null) {
					SetText(textToWrite.GetText());
				}
				else {
					SetText("ERROR");
				}
			
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		else {
			base.UpdateText();
		}
	}
	
	private void SetBlockedText() {
		textMesh.font = textManager.GetSelectedLanguageFont();
		// Takes the material from the text manager rather than from the font, then tints it.
		textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
		textMesh.renderer.material.color = BlockedColor;
	}
	
	public override void OnAddedToHudManager () {
		base.OnAddedToHudManager();
		// Both conditions are needed: with zero unlocked items, or in a demo, the button is
		// blocked.
		if(mWorldManager.GetUnlockedArtGalleryCount()>0 && !mWorldManager.isDemo) {
			// Only x changes; y and z keep their current values.
			mNewContent.transform.localPosition = new Vector3(GetNewContentDisplacement(),mNewContent.transform.localPosition.y,mNewContent.transform.localPosition.z);
			if(mWorldManager.GetUnviewedArtGalleryCount()>0) {
				mNewContent.renderer.enabled = true;
			}
			else {
				mNewContent.renderer.enabled = false;
			}
			mBlocked = false;
			mHasBlocked = true;
			isTouchable = true;
		}
		else {
			// Cleared so that the next SetTouched or SetSelected call applies BlockedColor once.
			mHasBlocked = false;
			mBlocked = true;
			isTouchable = false;
			mNewContent.renderer.enabled = false;
		}
	}
	
	public override void OnRemovedFromHudManager () {
		base.OnRemovedFromHudManager();
		mNewContent.renderer.enabled = false;
	}
	
}
