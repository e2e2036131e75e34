/*
 * An IMGUI pause overlay. Releasing the mouse on this object freezes Time.timeScale, and OnGUI
 * draws a full-screen pause texture with Quit, Resume and Reset buttons stacked at 15%, 45% and
 * 75% of the screen height. Reset shows a black loading overlay and fades the song, and Update
 * then waits until that overlay is opaque before loading "Menu". Initialize must run first so
 * hudLoading is found.
 */
using UnityEngine;

public class VD_PauseOnlyGUI : VD_Logic {

	public  Texture2D PauseTexture;
	public Texture2D QuitTexture;
	public Texture2D ResumeTexture;
	public Texture2D ResetTexture;

	/// <summary>
	/// Set by the Reset button and cleared by Update once the menu load is requested.
	/// </summary>
	public bool hasBeenActivated = false;

	VD_HudLoading hudLoading;

	/// <summary>
	/// Unity calls this only for objects with a collider, and setting the time scale to 0 freezes
	/// time-scaled gameplay.
	/// </summary>
	void OnMouseUp(){
		Time.timeScale = 0.0f;
	}
	
	/// <summary>
	/// This draws on every GUI pass while the component is enabled, whatever the time scale.
	/// </summary>
	void OnGUI(){
		Rect globalRect = new Rect(0 , 0,
		                           VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth(),
		                           VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight());
		
		GUI.DrawTexture(globalRect, PauseTexture);
		
		// Every button is 40% of the width and 20% of the height, starting at 30% across. On a
		// 1000×800 area, Quit spans (300,120) with size 400×160.
		Rect quitButtonRect = new Rect(VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()*0.3f, VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()*0.15f,
		                               VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()*0.4f, VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()*0.2f);
		
		if (GUI.Button(quitButtonRect, QuitTexture))
		{
			print("you clicked the quit button");
			Time.timeScale = 1.0f;
			PlayerPrefs.DeleteAll();
			Application.Quit();

		}
		
		Rect resumeButtonRect = new Rect(VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()*0.3f, VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()*0.45f,
		                                 VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()*0.4f, VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()*0.2f);
		
		if (GUI.Button(resumeButtonRect, ResumeTexture))
		{
			print("you clicked the resume button");
			Time.timeScale = 1;
			// Disabling the component stops both OnGUI and Update, so the overlay disappears.
			enabled = false;
		}

		Rect resetButtonRect = new Rect(VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()*0.3f, VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()*0.75f,
		                                VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()*0.4f, VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()*0.2f);
		
		if (GUI.Button(resetButtonRect, ResetTexture))
		{
			hasBeenActivated = true;
			Time.timeScale = 1.0f;
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show();
			gameWorldManager.FadeOutSong();
		}



	}

	public override void Initialize()
	{
		hudLoading = FindObjectOfType (typeof(VD_HudLoading)) as VD_HudLoading;
		base.Initialize ();
	}

	public override void Update(){

		base.Update ();

		// This polls each frame until the loading overlay is fully opaque. The flag is cleared
		// before LoadLevel so the load is requested only once.
		if (hasBeenActivated && hudLoading.IsOpaque())
		{
			 hasBeenActivated = false;
			 gameWorldManager.LoadLevel("Menu", true);
		}


	}
}
