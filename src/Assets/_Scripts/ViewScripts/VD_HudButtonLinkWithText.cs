/*
 * Text menu button that opens its configured web link on a completed press. It adapts font,
 * character size, vertical position and color to the selected language, with extra scaling and
 * offset for Russian.
 */
using UnityEngine;

public class VD_HudButtonLinkWithText : VD_HudMenuButtonWithText
{
	public WebLinks link;
	private VD_GameWorldManager gameWorldManager;
	public float scalingForRussianText = 1.0f;
	public float displacementForRussianText;

	public override void Initialize()
	{
		base.Initialize();
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
	}

	/// <summary>
	/// The vertical position divides the initial displacement by the language size factor. For
	/// example, a displacement of 0.6 with factor 2 gives 0.3, plus displacementForRussianText when
	/// Russian is selected.
	/// </summary>
	protected override void ChangeToCurrentLanguageFont()
	{
		textMesh.font = textManager.GetSelectedLanguageFont();
		textMesh.renderer.material = textMesh.font.material;
		textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();
		if(textManager.GetSelectedLanguage() == Language.Russian)
		{
			textMesh.characterSize = textMesh.characterSize*scalingForRussianText;
		}
		float aDisplacement = 0.0f;
		if(textManager.GetSelectedLanguage() == Language.Russian)
		{
			aDisplacement = displacementForRussianText;
		}
		textMesh.transform.localPosition = new Vector3(textMesh.transform.localPosition.x, initialTextDisplacement*1.0f/textManager.GetSelectedLanguageSizeFactor()+aDisplacement, textMesh.transform.localPosition.z);
		// Color is set after the material is replaced, so the new material gets the active or
		// normal tint.
		if(isTouched)
		{
			textMesh.renderer.material.color = colorWhenActive;
		}
		else
		{
			textMesh.renderer.material.color = textColor;
		}
	}
	
	public override void Reset()
	{
		base.Reset();
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())
		{
			gameWorldManager.OpenURL(link);
		}
	}
}
