using UnityEngine;

public class VD_HudProfileLabel : VD_HudText
{
	// Profile manager handler
	protected VD_ProfileManager mProfileManager;

	// Initializers
	public override void Initialize()
	{
		// Set before base.Initialize so it is ready for any override that base initialization
		// reaches.
		mProfileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		
		base.Initialize();

		ChangeToCurrentLanguageFont();
	}

	// Once the Hud text is added to the hud manager
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		
		// Set the current profile name
		SetText(mProfileManager.GetCurrentProfileName());

		// The text changed, so mesh size and quad are recomputed.
		meshDimensions = CalculateMeshDimensions();
		RecalculateHudQuad();
	}

	// Command that generates a review of all the variables that modify the hud button.
	public override void UpdateText()
	{
		// With doNotLoadText set, the label keeps its current text.
		if(!doNotLoadText)
		{
			// Set the current profile name
			SetText(mProfileManager.GetCurrentProfileName());

			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}

	// Hover on method for the text hud elements, used by the hud manager when it processes the different types of 
	// hud element.
	public override void SetTouched(bool touched)
	{
		// While touched, the active color wins. On release the selected color takes over if
		// selected, otherwise the idle color is applied only if it was touched.
		if (touched)
		{
			if(!isTouched)
			{
				// Font and material are reloaded each time so a language change shows up. The
				// color is set after the material because assigning the material replaces it.
				textMesh.font = textManager.GetSelectedLanguageFont();
				textMesh.GetComponent<Renderer>().material = textManager.GetSelectedLanguageFontMaterial();
				textMesh.GetComponent<Renderer>().material.color = colorWhenActive;
			}
		}
		else
		{
			if(isSelected)
			{
				textMesh.font = textManager.GetSelectedLanguageFont();
				textMesh.GetComponent<Renderer>().material = textManager.GetSelectedLanguageFontMaterial();
				textMesh.GetComponent<Renderer>().material.color = colorWhenSelected;
			}
			else if(isTouched)
			{
				textMesh.font = textManager.GetSelectedLanguageFont();
				textMesh.GetComponent<Renderer>().material = textManager.GetSelectedLanguageFontMaterial();
				textMesh.GetComponent<Renderer>().material.color = colorWhenNotActive;
			}
		}
		
		// Stored last because the branches compare against the previous state.
		isTouched = touched;
	}
	
	// Selection method for the text hud elements, used by the hud manager when it processes the different types of 
	// hud elements.
	public override void SetSelected(bool selected)
	{
		// While touched, the look is left to SetTouched, but the flag is still stored so a release
		// shows the selected color.
		if(!isTouched)
		{
			if (selected)
			{
				if(!isSelected)
				{
					textMesh.font = textManager.GetSelectedLanguageFont();
					textMesh.GetComponent<Renderer>().material = textManager.GetSelectedLanguageFontMaterial();
					textMesh.GetComponent<Renderer>().material.color = colorWhenSelected;
				}
			}
			else
			{
				if(isSelected)
				{
					textMesh.font = textManager.GetSelectedLanguageFont();
					textMesh.GetComponent<Renderer>().material = textManager.GetSelectedLanguageFontMaterial();
					textMesh.GetComponent<Renderer>().material.color = colorWhenNotActive;
				}
			}
		}
		isSelected = selected;
	}
}
