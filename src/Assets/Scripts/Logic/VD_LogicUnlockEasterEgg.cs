using UnityEngine;

public class VD_LogicUnlockEasterEgg : VD_LogicBornTrigger
{
	
	public bool hasBeenActivated;
	public UnlockedArtGallery[] extrasUnlockedEventstoAddWhenLevelIsCleared;
	public ExtrasUnviewedArtGalleryEvents[] extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared;
	
	public override void Initialize()
	{
		base.Initialize();
		hasBeenActivated = false;
	}
	public override void Reset ()
	{
		hasBeenActivated = false;
		base.Reset();
	}
	
	public override void OnActivated()
	{
		DoUnlock();
	}
	
	void DoUnlock()
	{
		hasBeenActivated = true;
	}
	
	public override void LateUpdate ()
	{
		base.LateUpdate();
		// Handled in LateUpdate once per activation. The flag is cleared first so that each
		// activation runs this block only once.
		if(hasBeenActivated){
			// States have been changed, check the logics for unlock gallery pictures and sounds here.
			hasBeenActivated = false;
			
			bool atLeastOnePictureUnlocked = false;
			//check for gallery images
			for(int i=0; i < extrasUnlockedEventstoAddWhenLevelIsCleared.Length; i++){
				//unlock each picture
				if(gameWorldManager.SetUnlockedArtGalleryHappened(extrasUnlockedEventstoAddWhenLevelIsCleared[i])){
					atLeastOnePictureUnlocked = true;
				}
			}
			//if a new picture has been unlocked, set unviewed events
			if(atLeastOnePictureUnlocked) {
				for(int i=0; i < extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared.Length; i++){
					gameWorldManager.SetUnviewedArtGallery(extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared[i]);
				}
			}
			
			//add achievement
			if(!gameWorldManager.IsChallengeModeActivated()){
				Achievements achievement = Achievements.EASTER_EGG;
				gameWorldManager.SetAchievement(achievement);
			}
		}
	}
}
