/*
 * Profile-screen button that toggles a delete mode. While delete mode is on, the button keeps its
 * touched mesh, or a second selected mesh when selected, and the profile title shows the
 * delete-profile text instead of the select-profile text. It adds that title to the HUD along with
 * itself and removes it again with itself. Each time it is added it leaves delete mode.
 */
using UnityEngine;

public class VD_HudButtonDeleteProfile : VD_HudButton
{
	private bool deleteModeActivated;
	private VD_HudText selectProfileTitle;
	public Mesh selectedMeshB;
	
	// Use this for initialization
	public override void Initialize ()
	{
		selectProfileTitle = GameObject.Find("SelectProfileTitle").GetComponent(typeof(VD_HudText)) as VD_HudText;
		base.Initialize();
	}
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		hudManager.AddHudElement("SelectProfileTitle");
		SetDeleteModeActivated(false);
	}
	
	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager();
		hudManager.RemoveHudElement("SelectProfileTitle");
	}
	
	public bool IsDeleteModeActivated()
	{
		return deleteModeActivated;
	}
	
	public void SetDeleteModeActivated(bool activated)
	{
		// The flag is stored before SetTouched, so that leaving delete mode makes the untouched
		// branch pick the regular selected mesh.
		deleteModeActivated = activated;
		SetTouched(activated);
		if(activated)
		{
			selectProfileTitle.textID = "deleteprofile";
		}
		else
		{
			selectProfileTitle.textID = "selectprofile";
		}
		selectProfileTitle.UpdateText();
	}
	
	/// <summary>
	/// Mesh choice: touched uses touchedMesh. Untouched uses selectedMeshB when selected in delete
	/// mode, selectedMesh when selected otherwise, and normalMesh when not selected. Dimensions and
	/// quad are recomputed only when the touched state actually changes.
	/// </summary>
	public override void SetTouched(bool touched)
	{		
		if(touched)
		{
			if(!isTouched)
			{
				meshFilter.sharedMesh = touchedMesh;
				if(touchedMesh != null)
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
					if(deleteModeActivated)
					{
						meshFilter.sharedMesh = selectedMeshB;
					}
					else
					{
               		 	meshFilter.sharedMesh = selectedMesh;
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
			if (selected)
	       	{
				if(!isSelected)
				{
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
				if (isSelected)
				{
					meshFilter.sharedMesh = normalMesh;
					if(meshFilter.sharedMesh != null)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			} 
		}
		else
		{
			// While touched, selection changes the mesh only in delete mode, switching between
			// selectedMeshB and touchedMesh. Outside delete mode the touched mesh stays as it is.
			if(selected)
			{
				if(deleteModeActivated)
				{
					meshFilter.sharedMesh = selectedMeshB;
				}
			}
			else
			{
				if (deleteModeActivated)
				{
					meshFilter.sharedMesh = touchedMesh;
				}
			}
			if(meshFilter.sharedMesh != null)
			{
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}

		isSelected = selected;
	}
	
	public override void ApplyHudElementEffects()
	{
		// A completed press toggles delete mode. Only outside delete mode do press down and press
		// up give the brief touched look, so the look held by delete mode is not undone.
		if(isElementPressUpAndFingerReleased())
		{
			SetDeleteModeActivated(!deleteModeActivated);
		}
		else if(!deleteModeActivated)
		{
			if(isElementPressDown())
			{
				SetTouched(true);
			}
			if(isElementPressUp())
			{
				SetTouched(false);
			}
		}
		// The press sound plays on press down in either mode.
		if(isElementPressDown())
		{
			PlaySound();
		}
	}
}
