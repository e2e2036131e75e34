/*
 * A textured HUD button that swaps between normal, touched and selected meshes and plays a click
 * sound when pressed. Each effects pass feeds the element's activated state into SetTouched, while
 * focus changes drive SetSelected. The touched mesh takes priority: selection changes the mesh
 * only while the button is not touched. After each swap to an assigned mesh, the mesh dimensions
 * and HUD quad are recalculated.
 */
using UnityEngine;

public class VD_HudButton : VD_HudElementTextured 
{
	#region fields
	public Mesh touchedMesh;
	public Mesh normalMesh;
	public Mesh selectedMesh;
	protected bool isTouched = false;
	protected bool isSelected = false;
	protected MeshFilter meshFilter;
	
	protected string soundOnPressed = "FxClick";
	protected VD_AudioManager audioManager;
	#endregion
	
	#region initialize
	public override void Initialize()
	{
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		
		meshFilter = GetComponent<MeshFilter>();	
		
		// The sound is named by an attached AudioSource's clip if there is one, or otherwise by
		// the object's name. The audio manager receives it by name.
		AudioSource audio = GetComponent<AudioSource>();
		
		if(audio != null )
		{
			soundOnPressed = audio.clip.name;
		}
		else
		{
			soundOnPressed = name;
		}
		
		SetInitialMeshAndDimensions();
		
		base.Initialize();
	}
	
	public override void Reset()
	{
		base.Reset();
		
		SetTouched(false);
		SetSelected(false);
	}
	
	/// <summary>
	/// Falls back to the touched mesh when no normal mesh is set, and turns the renderer off when
	/// neither is assigned.
	/// </summary>
	virtual protected void SetInitialMeshAndDimensions()
	{
		if(normalMesh != null)
		{
			meshFilter.sharedMesh = normalMesh;
		}
		else if (touchedMesh != null)
		{
			meshFilter.sharedMesh = touchedMesh;
		}
		else
		{
			renderer.enabled = false;
		}
	}
	
	#endregion
	
	#region change mesh functions
	
	public override void OnFocus()
	{
		base.OnFocus();
		SetSelected(true);
	}
	
	public override void OnUnfocus()
	{
		base.OnUnfocus();
		SetSelected(false);
	}
	
	virtual public void SetTouched(bool touched)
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
				// On release the button goes back to the selected mesh if it still has focus,
				// otherwise to the normal one.
				if(isSelected)
				{
					meshFilter.sharedMesh = selectedMesh;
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
		
		// The flag is stored even when nothing changed, while mesh work runs only on a change.
		// Calling this every frame therefore costs little.
		isTouched = touched;
	}
	
	virtual public void SetSelected(bool selected)
	{
		// While the button is touched, selection is only recorded. The release branch of
		// SetTouched later picks the mesh from that stored flag.
		if(!isTouched)
		{
			if(selected)
			{
				if(!isSelected)
				{
					meshFilter.sharedMesh = selectedMesh;
					
					if(selectedMesh != null)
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
					meshFilter.sharedMesh = normalMesh;
					
					if(normalMesh != null)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
		}
		
		isSelected = selected;
	}
	#endregion
	
	#region update
	public override void ApplyHudElementEffects()
	{
		SetTouched(isElementActivated());
		
		if(isElementPressDown())
		{
			PlaySound();
		}
	}
	
	virtual public void PlaySound()
	{
		audioManager.PlayFx(soundOnPressed, gameObject, true);
	}
	#endregion
	
	#region intro actions
	public override void DoLeftIntroAction()
	{
		mLeftIntroElement.DoClick(2);
	}
	
	public override void DoRightIntroAction()
	{
		mRightIntroElement.DoClick(2);
	}
	#endregion
}
