using UnityEngine;

//This Class purpose is to manage the loop sounds used in the level. It is different from the BornTrigger class because in that class, it will always call gameWorldManager.PlayFx at the beginning of the level and once it disappear from the viewing camera, it will limit the updating functionality of the whole class. In this class, gameWorldManager.PlayFx will be called always from the first frame of the level. Hence, the sound will be still later on, even if the object has disappeared from the game portion showed to the player.
//As a conclusion, this class is meant to be used for Cicada and other sounds that must always be performed from the beginning of the level .
public class VD_LogicSoundLoop : VD_Logic 
{
	 string soundName;
	 
	 public bool ignorePosition;
	
	public override void Initialize()
	{
		base.Initialize();
		
		AudioSource audio = GetComponent<AudioSource>();
		// Requires an AudioSource with a clip. The clip name is the only handle used for playing
		// and stopping.
		soundName = audio.clip.name;
	}

	public override void Reset ()
	{
		// Stop then play with looping on, so every Reset restarts the loop from its beginning.
		gameWorldManager.StopFx(soundName,GetFxGameObject(),ignorePosition);
		gameWorldManager.PlayFx(soundName, GetFxGameObject(),ignorePosition, true);
		
		base.Reset();
	}

	private void PlaySound()
	{
		// Checked on every update, so the loop starts again whenever it has been stopped
		// elsewhere.
		if(!gameWorldManager.IsFxPlaying(soundName, GetFxGameObject()))
		{
			gameWorldManager.PlayFx(soundName, GetFxGameObject(),ignorePosition, true);
		}
	}		
	
	//Initializing the AkSource and PlayEvent should be done in the first frame. Else, there is a bug where the sound is not initialized as if it is in loop. (It stops).
	protected override LogicState UpdateState()
	{
		PlaySound();
		return base.UpdateState();
	}

}
