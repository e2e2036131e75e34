/*
 * When activated, reconfigures the character and camera: ignored collisions, automatic movement, a
 * look animation, a forced crash landing, camera mode and time scale. Entering void camera mode
 * also switches to the Void song and remembers the previous song and the checkpoint that was
 * current at that moment. Reset restores that song only if no other checkpoint has become current
 * since. With activateOnlyOnce set, later activations do nothing until a Reset clears
 * hasBeenActivated.
 */
using System;
using UnityEngine;

public class VD_LogicBornAutomaticActionsTrigger : VD_LogicBornTrigger
{
	bool hasBeenActivated;
	public bool ignoreTerrainCollisions;
	public bool ignoreObjectCollisions;
	public bool activateAutoMove;
	public MoveDirection autoMoveDirection;
	public bool disactivateAutoMove;
	public bool doLookAnimation;
	public bool changeCameraMode;
	public CameraMode cameraMode;
	public bool setChaseSpeedEqualToBornMaxWalkSpeed;
	
	VD_AudioManager audioManager;
	public bool changeTimeScale;
	public float timeScale = 1;
	
	string songBeforeTrigger;
	
	bool hasTouchedCheckPointAfterChangedSong;
	/// <summary>
	/// Checkpoint that was current when the Void song started. It stays null until that happens,
	/// and Reset compares it by instance id.
	/// </summary>
	VD_LogicCheckPoint checkPointWhenActivated;
	
	public bool activateOnlyOnce = true;
	public bool onlyReactivateIfResetIsStartingCheckpoint = true;
	
	public bool nextLandIsCrash = true;

	public override void  Initialize()
	{
		base.Initialize();
		
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;	
		
		this.songBeforeTrigger = this.audioManager.GetSongName();
		
		this.hasTouchedCheckPointAfterChangedSong = false;
		this.checkPointWhenActivated = null;
	}
	
	public override void Reset()
	{
		Time.timeScale = 1; //Esta línea siempre debe ir antes de la opción no continuar y ponerlo en true incondicionalmente, que si no después los saltos encima de las momias no funcionan nunca
		
		// With onlyReactivateIfResetIsStartingCheckpoint off, every reset qualifies. Otherwise
		// only a reset to the starting checkpoint re-arms the trigger; other resets leave it spent
		// and keep the current song.
		bool resetIsStartingCheckPoint = !onlyReactivateIfResetIsStartingCheckpoint || this.gameWorldManager.IsCurrentCheckPointStartingCheckPoint();
		
		if ( resetIsStartingCheckPoint )
		{
			// True when a different checkpoint has become current since void was entered; in that
			// case the Void song keeps playing after the reset.
			this.hasTouchedCheckPointAfterChangedSong = this.checkPointWhenActivated != null && this.checkPointWhenActivated.GetInstanceID() != this.gameWorldManager.GetCurrentCheckPoint().GetInstanceID();
			
			if ( this.hasBeenActivated && !this.hasTouchedCheckPointAfterChangedSong )
			{
				//Restore song after void
				this.audioManager.PlaySong(this.songBeforeTrigger, false);
			}
			
			this.hasBeenActivated = false;
		}
		
		base.Reset();
	}
	
	public void  LateReset()
	{
		if (this.changeCameraMode && this.cameraMode == CameraMode.CameraVoid) 
		{	
			//Preload Void song
			this.audioManager.PreloadSong("Void");
		}
	}
	
	public override void OnActivated()
	{
		if ( !this.hasBeenActivated || !this.activateOnlyOnce)
		{
			if ( this.nextLandIsCrash )
			{
				// Facing comes from the current checkpoint's setting and is forced before the
				// crash landing is queued.
				if (this.gameWorldManager.GetCurrentCheckPoint().startLookingRightAfterReset)
				{
					this.gameWorldManager.GetBorn().ForceDirection(MoveDirection.Right);
				}
				else
				{
					this.gameWorldManager.GetBorn().ForceDirection(MoveDirection.Left);
				}
				
				this.gameWorldManager.GetBorn().NextLandIsCrash();
			}
			
			if ( this.doLookAnimation )
			{
				this.gameWorldManager.GetBorn().DoLookAnimation();	
			}
			
			this.gameWorldManager.GetBorn().SetIgnoreObjectCollisions(this.ignoreObjectCollisions || this.gameWorldManager.IsGodModeActivated()); //Note that this method will affect only if we are out of the persistent zone
			
			this.gameWorldManager.GetBorn().SetIgnoreTerrainCollisions(this.ignoreTerrainCollisions);	
			
			// If both auto-move flags are set, the disable below runs last, so auto move ends up
			// off.
			if ( this.activateAutoMove )
			{
				this.gameWorldManager.GetBorn().SetAutoMove(true, this.autoMoveDirection);
			}
			
			if ( this.disactivateAutoMove )
			{
				this.gameWorldManager.GetBorn().SetAutoMove(false, MoveDirection.Stop);	
			}
			
			if ( this.changeCameraMode && this.gameCamera.GetCameraMode() != this.cameraMode )
			{
				this.gameCamera.ChangeCameraMode(this.cameraMode, true);
				
				//Reset void sprite
				if ( this.cameraMode == CameraMode.CameraVoid )
				{
					// The void sprite is placed at the camera x of the screen containing the
					// character. The song name is read before PlaySong replaces it, so Reset can
					// restore it.
					float newVoidSpritePos = this.screenManager.CalculateScreenByPosition( this.gameWorldManager.GetBornPosition(), true).CalculateCamPos().x;
					this.gameCamera.ResetVoidSpriteToPositionX(newVoidSpritePos);
		
					//Change song only if going into void level
					this.songBeforeTrigger = this.audioManager.GetSongName();
		
					this.audioManager.PlaySong("Void", false);
					
					this.checkPointWhenActivated = this.gameWorldManager.GetCurrentCheckPoint();
				}
			}
	
			// Applied whenever the camera is in void mode, including when an earlier trigger put
			// it there.
			if ( this.gameCamera.GetCameraMode() == CameraMode.CameraVoid )
			{
				this.gameCamera.SetChaseSpeedEqualToBornMaxWalkSpeed(this.setChaseSpeedEqualToBornMaxWalkSpeed);
			}
			
			if ( this.changeTimeScale )
			{
				Time.timeScale = this.timeScale;	
			}
			
			this.hasBeenActivated = true;
		}
	}
}
