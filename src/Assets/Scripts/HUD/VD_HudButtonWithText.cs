/*
 * A button with a TextMesh child named AssociatedText whose string, font, character size and
 * colour come from the text manager. The text is loaded when the button joins the HUD, either from
 * the scene's text pack or from a custom one. Its colour follows the touched state. Show, Hide,
 * positioning and rotation are passed on to the text whenever the button has any child.
 */
using UnityEngine;

public class VD_HudButtonWithText : VD_HudButton
{
	#region parameters
	public string textID;
	public Color textColor = Color.white;
	public Color colorWhenActive = new Color( 0.486f, 0.309f, 0.627f, 1.0f ) ;
	public float textZ = 0.02f;
	public bool useCustomTextPack;
	public string textPackID;
	public bool doNotLoadText;
	
	#endregion
	
	#region fields
	protected VD_Text textToWrite = null;
	protected TextMesh textMesh = null;
	protected VD_TextManager textManager = null;
	
	/// <summary>
	/// This is the text's local y captured once at startup. Each font change scales from this
	/// value, so offsets never compound.
	/// </summary>
	protected float initialTextDisplacement = 0.0f;
	#endregion
	
	#region initialize
	public void SetText(string text)
	{
		if(textMesh != null)
		{
			textMesh.text = "HACK!" + text;
			textMesh.text = text ;
		}
	}
	
	public void SetTextColor(Color c)
	{
		if(textMesh != null)
		{
			textMesh.renderer.material.color = c;
		}
	}
	
	public override void OnAddedToHudManager()
	{
		if(transform.childCount > 0)
			textMesh.renderer.enabled = true;
		// The text is reloaded and its renderer shown before the base HUD-join handling runs.
		SetInitialText();
		base.OnAddedToHudManager();
	}
	
	public override void OnRemovedFromHudManager()
	{
		if(transform.childCount > 0)
			textMesh.renderer.enabled = false;
		base.OnRemovedFromHudManager();
	}
	
	public override void Initialize()
	{
		textManager = (VD_TextManager)FindObjectOfType(typeof(VD_TextManager));
		// The child is looked up only when one exists. Otherwise textMesh stays null and the
		// null-checked text methods do nothing.
		if(transform.childCount > 0)
		{
			textMesh = transform.FindChild("AssociatedText").GetComponent<TextMesh>();
			textMesh.renderer.material.color = textColor;
		}
		base.Initialize();
		
		if(textMesh != null)
			initialTextDisplacement = textMesh.transform.localPosition.y;
	}
	
	virtual protected void SetInitialText()
	{
		if(!doNotLoadText)
		{
			// The default pack is keyed by the loaded scene name. A missing entry shows "ERROR" in
			// place of the text.
			if (!useCustomTextPack)
				textToWrite = textManager.GetText(Application.loadedLevelName, textID);
			else
				textToWrite = textManager.GetText(textPackID, textID);
			
			ChangeToCurrentLanguageFont();
			
			if(textToWrite != null)
			{	
				SetText(textToWrite.GetText());
			}
			else
			{
				SetText("ERROR");
			}
		}
	}
	
	virtual protected void ChangeToCurrentLanguageFont()
	{
		if(textMesh == null)
			return;
		textMesh.font = textManager.GetSelectedLanguageFont();
		// Assigning the font's material drops any colour set before, so the colour is set again
		// below from the touched state.
		textMesh.renderer.material = textMesh.font.material;
		textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();
		
		// The y offset shrinks as characters grow: an initial y of 0.4 with a size factor of 2
		// becomes 0.2.
		textMesh.transform.localPosition = new Vector3(textMesh.transform.localPosition.x,
													   (initialTextDisplacement * 1.0f) / textManager.GetSelectedLanguageSizeFactor(),
													   textMesh.transform.localPosition.z);
		
		if (isTouched)
		{
			textMesh.renderer.material.color = colorWhenActive;
		}
		else
		{
			textMesh.renderer.material.color = textColor;
		}
	}
	#endregion
	
	#region set position
	protected override void SetPosition()
	{
		base.SetPosition();
		
		// After the base places the button, the text's local depth is pinned to textZ.
		if(transform.childCount > 0)
			textMesh.transform.localPosition = new Vector3(textMesh.transform.localPosition.x, textMesh.transform.localPosition.y, textZ);
	}
	#endregion
	
	#region change mesh functions
	public override void SetTouched(bool touched)
	{
		// The colour is switched before the base call because the base updates isTouched, which
		// these checks read.
		if(touched)
		{
			if(!isTouched && textMesh != null)
			{
				textMesh.renderer.material.color = colorWhenActive;
			}
		}
		else
		{
			if(isTouched && textMesh != null)
				textMesh.renderer.material.color = textColor;
		}
		
		base.SetTouched(touched);
	}
	#endregion
	
	protected override void SetRotation()
	{
		base.SetRotation();
		
		if(transform.childCount > 0)
			textMesh.transform.localRotation = transform.rotation;
	}
	
	public override void Hide()
	{
		if(transform.childCount > 0)
			textMesh.renderer.enabled = false;
		base.Hide();
	}
	
	public override void ForceHide()
	{
		if(transform.childCount > 0)
			textMesh.renderer.enabled = false;
		base.ForceHide();
	}
	
	public override void Show()
	{
		if(transform.childCount > 0)
			textMesh.renderer.enabled = true;
		base.Show();
	}
}
