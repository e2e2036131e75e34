/*
 * Shows a debug line on the HUD with the loaded level name, the current screen number, the quality
 * level and a frame rate that is recounted about once per second. Update counts frames against a
 * one-second countdown. When the countdown runs out, it stores the count and forces a text
 * refresh. Otherwise the text is rewritten only when the screen number changes.
 */
using UnityEngine;

public class VD_HudBetaDebug : VD_HudText 
{
	#region fields
	VD_GameWorldManager gameWorldManager = null;
	int lastScreenId = 0; 
	
	int currentFrames = 0;
	int actualFPS = 0;
	public int numFrames = 500; 
	float countSecond = 1.0f;
	float totalTime = 0.0f; 
	#endregion

	#region initialize
	public override void Initialize()
	{
		base.Initialize();
		
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
	}	
	
	public override void Reset()
	{
		base.Reset();
		
		UpdateText(true);
	}
	#endregion
	
	#region update
	public override void Update()
	{
		base.Update();
		
		countSecond -= Time.deltaTime;
		
		currentFrames++;
		
		if( countSecond <= 0.0f)
		{
			// The countdown restarts at a flat 1.0 and drops any overshoot, so each window runs
			// slightly past a second; 61 frames counted in that window are shown as FPS 61.
			countSecond = 1.0f;
			actualFPS = currentFrames;
			currentFrames = 0;
			UpdateText(true);
		}
	
		UpdateText(false);
	}
	
	private void UpdateText(bool force)
	{
		int currentScreenId = -1;
		
		if( isAddedToHudManager)
		{
			if(gameWorldManager != null )
			{
				currentScreenId = gameWorldManager.GetCurrentScreenNumber();
				
				if (force || currentScreenId != lastScreenId)
				{
					SetText (" Beta - " + gameWorldManager.GetLoadedLevelName()+ " - Screen "  + currentScreenId.ToString() + 
						" Quality: " +  QualitySettings.GetQualityLevel () + " FPS: " + actualFPS);
				}
			}
			else if(force)
			{
				SetText(string.Empty);
			}
		}
		
		// This is stored on every call. When the manager is missing or the element is off the HUD,
		// -1 is kept, so the next valid screen number counts as a change.
		lastScreenId = currentScreenId;
	}
	#endregion
}
