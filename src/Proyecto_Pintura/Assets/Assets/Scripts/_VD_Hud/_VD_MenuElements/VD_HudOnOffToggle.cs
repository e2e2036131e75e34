/*
 * A two-state text toggle that also has a disabled look. Each state loads its own set of touched,
 * selected and normal meshes, and UpdateMeshes then picks one by touch and selection and refits
 * the hud quad. Reset reads the starting state from the overridable ResetIsOn and ResetIsDisabled.
 * A press-down flips isOn and calls the virtual SetOn or SetOff, so subclasses can apply the real
 * setting.
 */
using UnityEngine;

public class VD_HudOnOffToggle : VD_HudButtonWithText 
{
	#region Controller State
	private bool isOn;
	private bool isDisabled = false;
	#endregion
	
	#region Color Attributes
	public Color textColorDisabled = new Color(0.5f, 0.5f, 0.5f, 1);
	#endregion
	
	#region MeshAttributes
	public Mesh touchedMeshOn;
	public Mesh normalMeshOn;
	public Mesh selectedMeshOn;
	
	public Mesh touchedMeshOff;
	public Mesh normalMeshOff;
	public Mesh selectedMeshOff;
	
	public Mesh disabledMesh;
	#endregion

	#region Initialization
	public override void Reset()
	{
		base.Reset();
		isOn = ResetIsOn();
		isDisabled = ResetIsDisabled();

		// Disabled is checked before on/off, so a disabled toggle shows disabledMesh whatever isOn
		// holds.
		if(IsDisabled())
		{
			SetDisabledMeshes();
		}
		else if(IsOn())
		{
			SetOnMeshes();
		}
		else 
		{
			SetOffMeshes();
		}
	}
	#endregion
	
	#region State Manipulation
	public bool IsDisabled()
	{
		return isDisabled;
	}
	
	/// <summary>
	/// Disabling leaves isOn as it is, so EnableToggle can bring back the matching on or off meshes
	/// later.
	/// </summary>
	public void DisableToggle()
	{
		isDisabled = true;
		SetDisabledMeshes();
		textMesh.renderer.material.color = textColorDisabled;
	}
	
	public void EnableToggle()
	{
		isDisabled = false;
		textMesh.renderer.material.color = textColor;

		if(IsOn())
		{
			SetOnMeshes();
		}
		else 
		{
			SetOffMeshes();
		}
	}
	#endregion
	
	#region Draw Manipulation
	/// <summary>
	/// Touched takes priority over selected. Dimensions are recomputed only when a mesh was
	/// actually assigned, so a null mesh leaves the old quad size in place.
	/// </summary>
	private void UpdateMeshes()
	{
		if(isTouched)
		{
			meshFilter.sharedMesh = touchedMesh;
		}
		else if(isSelected)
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
	#endregion

	#region Encapsulation Methods
	public bool IsOn() {return isOn;}
	protected virtual bool ResetIsDisabled() { return false; }
	protected virtual bool ResetIsOn() { return true; }

	protected virtual void SetOn()
	{
		SetOnMeshes();
	}
	
	protected virtual void SetOff() 
	{
		SetOffMeshes();
	}
	#endregion

	#region Utility Methods
	public override void ApplyHudElementEffects()
	{
		// While disabled, presses are ignored and the touched state is not updated either.
		if(isDisabled) return;
		//CHECK ESTADO
		if(isElementPressDown())
		{
			//PLAY SOUND___
			//SI ESTABA ON ENTONCES: OFF
			PlaySound();
			// The flip happens on press-down, not on release, so each press toggles once. For
			// example, an on toggle becomes off and SetOff loads the off meshes.
			isOn = !IsOn();
			if(IsOn())
			{
				SetOn();
			}
			else 
			{
				SetOff();
			}

		}
		//if the element is pressed 
		SetTouched(isElementActivated());
		
	}
	
	private void SetOffMeshes()
	{
		touchedMesh = touchedMeshOff;
		selectedMesh = selectedMeshOff;
		normalMesh = normalMeshOff;
		UpdateMeshes();
	}
	
	private void SetOnMeshes()
	{
		touchedMesh = touchedMeshOn;
		selectedMesh = selectedMeshOn;
		normalMesh = normalMeshOn;
		UpdateMeshes();
	}
	
	private void SetDisabledMeshes()
	{
		touchedMesh = disabledMesh;
		selectedMesh = disabledMesh;
		normalMesh = disabledMesh;
		UpdateMeshes();
	}
	#endregion
	
	#region Ovewritten Methods
	public override void SetTouched(bool touched)
	{
		if(!IsDisabled())
		{
			base.SetTouched(touched);
			textMesh.renderer.material.color = textColor;
		}
	}
	
	public override void SetSelected(bool selected)
	{
		if(!IsDisabled())
		{
			base.SetSelected(selected);
			textMesh.renderer.material.color = textColor;
		}
	}
	#endregion
}
