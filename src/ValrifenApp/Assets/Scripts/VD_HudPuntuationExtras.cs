using UnityEngine;

public class VD_HudPuntuationExtras : VD_HudText
{
	// Profile manager handler
	protected VD_ProfileManager mProfileManager;

	// Minigame
	private string mMinigameName;
	// Initializers
	public override void Initialize()
	{
		base.Initialize();

		mProfileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
	}
	
	// Once the Hud text is added to the hud manager
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		
		// Set the points of the minigame
		mMinigameName = "Crawlaggar";
		SetText(MakeNumberFormat(mProfileManager.GetMinigamePoints(mMinigameName).ToString()));
		meshDimensions = CalculateMeshDimensions();
		RecalculateHudQuad();

		UpdateText();
	}

	public void SetMinigame(string aMinigame)
	{
		mMinigameName = aMinigame;

		UpdateText();
	}
	
	// Command that generates a review of all the variables that modify the hud button.
	public override void UpdateText()
	{
		if(!doNotLoadText)
		{
			// Set the points of the minigame
			SetText(MakeNumberFormat(mProfileManager.GetMinigamePoints(mMinigameName).ToString()));
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}

	private string MakeNumberFormat(string text)
	{
		// Inserts a dot every three digits from the right, e.g. 1234567 becomes 1.234.567; ipos >
		// 0 avoids a leading dot.
		for(int ipos = text.Length - 3; ipos > 0; ipos -= 3)
		{
			text = text.Insert(ipos, ".");
		}

		return text;

	}
}
