/*
 * The old-songs half of the song-list toggle pair, mirroring the new-songs button with every
 * GetNewSongs test inverted. Touching it clears the new-songs button's state directly. A finger
 * lifted over it, or a release while it has focus and is not yet the choice, calls SetSongs, which
 * turns new songs off in the profile and audio managers. Unlike its partner, it shows its
 * new-content marker when old songs are unlocked and its unviewed event is still pending.
 */
using UnityEngine;

public class VD_HudButtonOldSongs : VD_HudButtonSongs
{
	VD_HudButtonNewSongs newSongsButton;
	
	public override void Initialize()
	{
		base.Initialize ();
		
		newSongsButton = FindObjectOfType( typeof(VD_HudButtonNewSongs) ) as VD_HudButtonNewSongs;
	}
	
	public void SetNotSelectedNotTouched()
	{
		isSelected = false;
		isTouched = false;
		meshFilter.sharedMesh = normalMesh;
	}
	
	public void SetTouchedAndSelected()
	{
		isSelected = true;
		isTouched = true;
		meshFilter.sharedMesh = SelectedTouchedMesh;
	}
	
	public override void SetTouched(bool touched)
	{
		if(touched)
		{
			if(!isTouched)
			{
				
				// This resets the other toggle's flags and mesh without recalculating its quad, so
				// only one button of the pair looks pressed.
				newSongsButton.SetNotSelectedNotTouched();
				
				meshFilter.sharedMesh = touchedMesh;
				
				if(meshFilter.sharedMesh != null)
				{
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		else
		{
		
			if(isTouched)
			{
				if(isSelected)
				{
					// Old songs are the current choice when GetNewSongs is false. In that case the
					// release only shows the selected-touched mesh; otherwise this button takes
					// over the choice.
					if(!mProfileManager.GetNewSongs())
					{
						meshFilter.sharedMesh = SelectedTouchedMesh;
					}
					else
					{
						SetTouchedAndSelected();
						SetSongs();
					}
				}
				else
				{
					meshFilter.sharedMesh = normalMesh;
				}
				
				if(meshFilter.sharedMesh != null)
				{
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		
		isTouched = touched;
	}
	
	public override void SetSelected(bool selected)
	{
		if(!isTouched)
		{
			if(selected)
			{
				if(!isSelected)
				{
					// As with the new-songs button, the selected-touched mesh marks the focused
					// current choice and the touched mesh marks the unfocused one.
					if(!mProfileManager.GetNewSongs())
						meshFilter.sharedMesh = SelectedTouchedMesh;
					else
						meshFilter.sharedMesh = selectedMesh;
						
					if(meshFilter.sharedMesh != null)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
			else
			{
				if(isSelected)
				{
					if(!mProfileManager.GetNewSongs())
						meshFilter.sharedMesh = touchedMesh;
					else
						meshFilter.sharedMesh = normalMesh;
						
					if(meshFilter.sharedMesh != null)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
		}
		
		isSelected = selected;
	}
	
	void SetSongs()
	{
		
		// A pending unviewed event is cleared and its marker hidden, so the marker disappears once
		// the button is used.
		if(mGameWorldManager.UnviewedSettingsHappened(UnviewedEvent) == true )
		{
			mGameWorldManager.RemoveUnviewedSettingsHappened(UnviewedEvent) ;
			mNewContent.renderer.enabled = false ;
		}
		
		
		mProfileManager.SetNewSongs(false);
		audioManager.SetNewSongs(false);
		OtherSongButton.ForceNormalMesh();
	}
	
	public override void ApplyHudElementEffects()
	{
		if(isElementPressUpAndFingerReleased() )
		{
			SetSongs();
		}
		
		base.ApplyHudElementEffects();
	}
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager ();
		
		
		// The marker is shown only when old songs are unlocked and the unviewed event is still
		// pending. Every other case hides it.
		if(mProfileManager.GetUnlockedOldSongs() == false )
			mNewContent.renderer.enabled = false ;
		else if( mGameWorldManager.UnviewedSettingsHappened(UnviewedEvent) == true )
			mNewContent.renderer.enabled = true ;
		else
			mNewContent.renderer.enabled = false ;
	
		// The touched mesh shows that old songs are the current choice.
		if(mProfileManager.GetNewSongs() == false )
		{
			meshFilter.sharedMesh = touchedMesh;
		}
		else
		{
			meshFilter.sharedMesh = normalMesh;
		}
	
		if(meshFilter.sharedMesh != null)
		{
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
}
