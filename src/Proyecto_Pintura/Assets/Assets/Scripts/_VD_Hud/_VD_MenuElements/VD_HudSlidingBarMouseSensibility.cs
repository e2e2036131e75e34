/*
 * A sliding bar for mouse speed. It starts at the input manager's current speed and sends each new
 * bar value to VD_InputManager. It switches the knob mesh between selected and unselected, and on
 * its first effects pass after a Reset it picks its right auxiliary neighbour.
 */
using UnityEngine;

public class VD_HudSlidingBarMouseSensibility : VD_HudSlidingBar 
{
	private VD_InputManager mInputManager;
	protected VD_MenuManager menuManager;
	
	public Mesh 			NotSelectedBall;
	public Mesh 			SelectedBall;
	
	private bool mInit;
	
	public VD_HudSlidingBarMouseSensibility() { }

	public override void Initialize ()
	{
		base.Initialize ();
		
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		mInputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
	}
	
	public override void Reset()
	{
		base.Reset();
		mInit = false;
	}
	
	public override void OnAddedToHudManager ()
	{
		SetSlidingBarValue( inputManager.GetMouseSpeed() );
		base.OnAddedToHudManager ();
	}
	
	protected override void OnUpdateSlidingBarValue (float aSlidingValue)
	{
		mInputManager.SetMouseSpeed(aSlidingValue);
	}
	
	public override void ApplyHudElementEffects()
	{
		
		if(mInit == false) 
		{
			// A neighbour is chosen only in menu mode: SettingsBack for PauseMinigameSettingsMenu,
			// SettingsBackToMainMenu for other states. Outside menu mode mRightAuxHudElement keeps
			// its value.
			if(menuManager.IsMenuMode( menuManager.GetGameState() ) == true)
			{
				if(menuManager.GetGameState() == GameState.PauseMinigameSettingsMenu)
				{
					mRightAuxHudElement = hudManager.GetHudElement("SettingsBack");
				}
				else 
				{
					mRightAuxHudElement = hudManager.GetHudElement("SettingsBackToMainMenu");
				}
			}
			mInit = true;
		}
		// Forced selection and touch both show SelectedBall on the HudSlidingBarValue child.
		if(mForceSelectedMesh)
		{
			transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = ( SelectedBall );
		}
		else if(isTouched) 
		{
			transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = ( SelectedBall );
		}
		else 
		{
			transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = ( NotSelectedBall );
		}
		
		base.ApplyHudElementEffects();
	}
}
