using System;
using UnityEngine;

//Activates level loading
public class VD_LogicChangeLevel : VD_LogicBornTrigger 
{
#region Exposed Attributes
	public string levelName;
	public int levelNumber;
	
	/// <summary>
	/// Runtime state only, so it is never saved into the scene.
	/// </summary>
	[NonSerialized]
	public bool hasBeenActivated;
	
	VD_HudLoading hudLoading;
	VD_ProfileManager profileManager;
	VD_MenuManager menuManager;
	VD_AudioManager audioManager;
	VD_TextManager textManager;
	
	public GameObject changeLevelLight;
	public float  lightAlphaAmount = 0.3f;
	public float  lightAlphaSpeed = 0.3f;
	public float changeLevelLightZ = -9;
	Material lightMaterial;
	Color initColor;
	
	public ChangeLevelType changeLevelType = ChangeLevelType.Fall;
	
#endregion
	
	public bool changeSongAfterThisLevel;
	public LoadingColor loadingColor;
	
	public GameEvent[] gameEventstoAddWhenLevelIsCleared;
	public Achievements[] achievementsToUnlockNormalWhenLevelIsCleared;
	public UnlockedArtGallery[] extrasUnlockedEventstoAddWhenLevelIsCleared;
	public UnlockedMinigames[] minigameToUnlock;
	
	public UnlockedArtGallery[] challengeExtrasUnlockedEventsToAddWhenLevelIsCleared;
	
	public ExtrasUnviewedMinigameEvents[] extrasUnviewedMinigameEventsToAddWhenLevelIsCleared;
	public ExtrasUnviewedArtGalleryEvents[] extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared;
	
	public ExtrasUnviewedArtGalleryEvents[] challengeExtrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared;
	
	public SettingsUnviewedElements[] settingsUnviewedElements;
	
	public float colorMultiplier = 1;
	
	public bool waitVoidToEatScreenAtEndLevel = true;
	
	bool waitingToVoidEatScreen;
	
#region Interface Methods
	
	public override void  Initialize()
	{
		base.Initialize();
		
		this.audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		this.profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		this.textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		this.menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		// Requires a GameObject named HudLoading. If Find returns null, the call throws.
		this.hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		
		this.hasBeenActivated = false;
		
		this.lightMaterial = null;
		
		if ( this.changeLevelLight != null )
		{
			this.lightMaterial = this.changeLevelLight.renderer.material;
			this.changeLevelLight.transform.position = new Vector3( this.changeLevelLight.transform.position.x, this.changeLevelLight.transform.position.y, this.changeLevelLightZ);
		}
		
		if (this.lightMaterial != null) 
		{
			initColor = this.lightMaterial.GetColor("_Color");
			// Blends RGB toward white by (1 - colorMultiplier). With multiplier 0.5, red 0.2
			// becomes 0.2*0.5 + 0.5 = 0.6. A value of 1 keeps the color and 0 gives white. Alpha
			// is unchanged.
			initColor = new Color( initColor.r * colorMultiplier + (1 - colorMultiplier), initColor.g * colorMultiplier + (1 - colorMultiplier), initColor.b * colorMultiplier + (1 - colorMultiplier), initColor.a);
		}
	}
	
	public override void  Reset()
	{
		this.hasBeenActivated = false;
		this.waitingToVoidEatScreen = false;
		
		base.Reset();
	}
	
#endregion
	
	//Cancel level loading
	public void  CancelChangeLevel()
	{
		this.hasBeenActivated = false;	
	}
	
	private void  DoEndLevelStuff()
	{
		//Start level showing screen
		hudLoading.Show(true, true);
		hudLoading.SetColor(this.loadingColor);
		
		//Fade out music
		if ( this.changeSongAfterThisLevel || this.gameWorldManager.IsChallengeModeActivated() )
		{
			this.gameWorldManager.FadeOutSong();
		}
		
		//Fade out sfx
		this.audioManager.FadeOutAllFxSounds();
		
		// Clearing the wait lets LateUpdate move on to waiting for the loading screen to become
		// opaque.
		this.waitingToVoidEatScreen = false;
	}
	
	public override void  OnActivated()
	{
		this.DoChangeLevel();
	}
	
	private void  DoChangeLevel()
	{
		// Grants the achievement again on every level end while that language is selected outside
		// challenge mode.
		if ( this.textManager.GetSelectedLanguage() == Language.Internet && !this.gameWorldManager.IsChallengeModeActivated() )
		{
			//Unlock Internet language again
			Achievements achievement = Achievements.SECRET_LANGUAGE;
			this.gameWorldManager.SetAchievement(achievement);
		}
		
		//Start waiting until void stops eating camera
		if ( this.gameCamera.GetCameraMode() == CameraMode.CameraVoid )
		{
			// In void mode, the loading screen is deferred until LateUpdate sees the void has
			// eaten the screen, or waitVoidToEatScreenAtEndLevel is false.
			this.waitingToVoidEatScreen = true;
			this.gameCamera.SetChaseSpeedEqualToBornMaxWalkSpeed(true);
		}
		else
		{
			this.DoEndLevelStuff();
		}
		
		//Some stuff when ending level
		if ( this.changeLevelType == ChangeLevelType.AdvanceRight )
		{
			this.gameWorldManager.GetBorn().SetAutoMove(true, MoveDirection.Right);
			// Dying is disabled so the born cannot die during the exit.
			this.gameWorldManager.GetBorn().SetEnableDie(false);
		}
		else if ( this.changeLevelType == ChangeLevelType.Fall )
		{
			this.gameWorldManager.GetBorn().SetEnableDie(false);
		}
		else if ( this.changeLevelType == ChangeLevelType.Teleport )
		{
			this.gameWorldManager.GetBorn().DoTeleportDisappear(false);
		}
		
		// IsLoadingLevel reports true only once any void wait is over.
		this.hasBeenActivated = true;
	}
	
	//Returns true if we are in the level loading process
	public bool  IsLoadingLevel()
	{
		return this.hasBeenActivated && !this.waitingToVoidEatScreen;	
	}
	
	/// <summary>
	/// DoEndLevelStuff is called explicitly, so the loading screen starts even in void mode and the
	/// void wait is cleared.
	/// </summary>
	public void ForceChangeLevel()
	{
		this.DoChangeLevel();
		this.DoEndLevelStuff();
	}
	
	//Changes level in the next frame, aswell as it informs profile manager and game world manager about level change
	//Note that this method is called after trigger has finished updating, so we don't have problems with current trigger being deleted.
	public override void  LateUpdate()
	{
		base.LateUpdate();
		
		//Wait until void stops eating camera. Then do end level stuff
		if ( this.hasBeenActivated && this.waitingToVoidEatScreen && (this.gameCamera.VoidFinishedEatScreen() || !this.waitVoidToEatScreenAtEndLevel) )
		{
			// Only one branch runs per frame, so level clearing waits at least one frame after the
			// loading screen starts.
			this.waitingToVoidEatScreen = false;
			this.DoEndLevelStuff();
		}
		else if ( this.hasBeenActivated && this.hudLoading.IsOpaque() )
		{
			//Reset activated level
			this.hasBeenActivated = false;
			
			//We notify the manager that some events have happened because of this level
			for ( int i = 0; i < this.gameEventstoAddWhenLevelIsCleared.Length; i++ )
			{
				// Runs once per activation, because hasBeenActivated was cleared just above. Later
				// frames with an opaque loading screen do not repeat it.
				this.gameWorldManager.SetGameEventHappened(this.gameEventstoAddWhenLevelIsCleared[i]);
			}

			if ( !this.gameWorldManager.IsChallengeModeActivated() )
			{
				for ( int i = 0; i < this.achievementsToUnlockNormalWhenLevelIsCleared.Length; i++ )
				{
					this.gameWorldManager.SetAchievement(this.achievementsToUnlockNormalWhenLevelIsCleared[i]); //Achievements aren't reset between playthroughs!!	
				}
			}

			//Tell the manager that new minigames have been unlocked
			bool newMinigamesUnlocked = false;
			// Unviewed markers are added only if at least one minigame was newly unlocked by this
			// call.
			for ( int i = 0; i < this.minigameToUnlock.Length; i++ )
			{
				if ( this.gameWorldManager.SetUnlockedMinigameHappened ( this.minigameToUnlock[i] ) )
				{
					newMinigamesUnlocked = true;
				}
			}
			
			//If any minigame has been unlocked, notify new unlocked minigames
			if ( newMinigamesUnlocked )
			{
				for ( int i = 0; i < this.extrasUnviewedMinigameEventsToAddWhenLevelIsCleared.Length; i++ )
				{
					this.gameWorldManager.SetUnviewedMinigame ( this.extrasUnviewedMinigameEventsToAddWhenLevelIsCleared[i] );
				}
			}

			//Tell the manager that new arts have been unlocked
			bool newExtrasUnlocked = false;
			for ( int i = 0; i < this.extrasUnlockedEventstoAddWhenLevelIsCleared.Length; i++ )
			{
				if ( this.gameWorldManager.SetUnlockedArtGalleryHappened(this.extrasUnlockedEventstoAddWhenLevelIsCleared[i])  )
				{
					newExtrasUnlocked = true;
				}
			}
			
			//If any extra has been unlocked, notify new unlocked extras
			if ( newExtrasUnlocked )
			{
				for ( int i = 0; i < this.extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared.Length; i++ )
				{
					this.gameWorldManager.SetUnviewedArtGallery ( this.extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared[i] );
				}
			}
			
			if ( this.gameWorldManager.IsChallengeModeActivated() )
			{
				//Set cleared level on profile manager if not cleared yet
				if ( this.profileManager.SetClearedLevelInChallengeMode(this.gameWorldManager.GetLevelNumber()) )
				{
					// The animation plays only when the profile reports this as the first
					// clearance.
					this.gameWorldManager.DoClearedLevelInChallengeModeAnimation(this.gameWorldManager.GetLevelNumber());	
				}
	
				//Tell the manager that new arts have been unlocked
				bool newExtrasUnlockedChallenge = false;
				for ( int i = 0; i < this.challengeExtrasUnlockedEventsToAddWhenLevelIsCleared.Length; i++ )
				{
					if ( this.gameWorldManager.SetUnlockedArtGalleryHappened(this.challengeExtrasUnlockedEventsToAddWhenLevelIsCleared[i])  )
					{
						newExtrasUnlockedChallenge = true;
					}
				}
				
				//If any extra has been unlocked, notify new unlocked extras
				if ( newExtrasUnlockedChallenge )
				{
					for ( int i = 0; i < this.challengeExtrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared.Length; i++ )
					{
						this.gameWorldManager.SetUnviewedArtGallery ( this.challengeExtrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared[i] );
					}
				}
			}
			
			//Decide if we are in a demo and override next level
			if ( this.gameWorldManager.isDemo )
			{
				// Takes the first demoLevels entry, in array order, that is at least levelNumber,
				// and looks up its name by matching index in levelNumbers and levelNames. If none
				// matches, levelNumber and levelName stay unchanged. This overwrites the field
				// itself.
				for ( int i = 0; i < this.gameWorldManager.demoLevels.Length; i++ )
				{
					if ( this.gameWorldManager.demoLevels[i] >= this.levelNumber )
					{
						this.levelNumber = this.gameWorldManager.demoLevels[i];
						
						for ( int j = 0; j < this.gameWorldManager.levelNumbers.Length; j++ )
						{
							if ( this.gameWorldManager.levelNumbers[j] == this.levelNumber )
							{
								this.levelName = this.gameWorldManager.levelNames[j];
								break;
							}
						}

						
						break;
					}
				}
			}
			
			//Go to menu if we are in demo and have ended all demo levels or load end cutscene if it has ended otherwise load next level
			if ( this.gameWorldManager.CheckIfDemoEnded(this.levelNumber) )
			{
				// Once the demo has ended, the end cutscene loads and the profile level is not
				// updated.
				this.gameWorldManager.LoadLevel(this.gameWorldManager.endDemoCutSceneLevel, true);
			}
			else
			{
				//Update profile level
				this.profileManager.UpdateSelectedProfileLevel(this.levelNumber, !this.gameWorldManager.IsChallengeModeActivated());
				
				//If we are in challenge mode, we must go to the selection menu
				if ( this.gameWorldManager.IsChallengeModeActivated() && !this.gameWorldManager.IsTutorialLevel() && !this.gameWorldManager.IsLastLevel() )
				{
					// Challenge mode returns to level select, except in the tutorial and the last
					// level, which continue normally.
					this.gameWorldManager.LoadLevel("Menu", true, this.menuManager.GetDefaultSelectLevelState());
				}
				else
				{
					this.gameWorldManager.LoadLevel(this.levelName, this.changeSongAfterThisLevel);
				}
			}
		}
		
		// The light animates every frame, whether or not a level change is under way.
		this.UpdateLight();
	}
	
	//Update the light animation
	private void  UpdateLight()
	{
		if ( this.lightMaterial != null )
		{
			// Alpha oscillates as a*(1-k) + a*k*sin(t*speed). With a = 1 and k = 0.3 it swings
			// between 0.4 and 1.0.
			this.lightMaterial.SetColor("_Color", new Color(this.initColor.r, this.initColor.g, this.initColor.b, initColor.a * (1 - this.lightAlphaAmount) + initColor.a * this.lightAlphaAmount * Mathf.Sin(Time.time * this.lightAlphaSpeed)));
		}
	}
}
