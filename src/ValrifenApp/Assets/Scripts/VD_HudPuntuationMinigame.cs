using UnityEngine;

public class VD_HudPuntuationMinigame : VD_HudText
{
	// Init handler
	private VD_MiniGameController mGameLogic;

	/// <summary>
	/// Prefix shown before the score, empty until SetTextPre.
	/// </summary>
	private string mText;

	// Initializers
	public override void Initialize()
	{
		base.Initialize();
		
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameController)) as VD_MiniGameController;

		mText = string.Empty;
	}
	
	// Once the Hud text is added to the hud manager
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		
		// Set the prefix and the current score
		SetText(mText + MakeNumberFormat(mGameLogic.GetPuntuation().ToString()));
		meshDimensions = CalculateMeshDimensions();
		RecalculateHudQuad();
	}
	
	// Command that generates a review of all the variables that modify the hud button.
	public override void UpdateText()
	{
		// Set the prefix and the current score
		SetText(mText + MakeNumberFormat(mGameLogic.GetPuntuation().ToString()));
		meshDimensions = CalculateMeshDimensions();
		RecalculateHudQuad();
	}

	public void SetTextPre(string aText)
	{
		// Shown only on the next UpdateText or when the text is added to the hud manager.
		mText = aText;
	}

	private string MakeNumberFormat(string text)
	{
		// Dot every three digits from the right, e.g. 45000 becomes 45.000.
		for(int ipos = text.Length - 3; ipos > 0; ipos -= 3)
		{
			text = text.Insert(ipos, ".");
		}
		
		return text;
		
	}
}
