/*
 * Runs the base HUD text setup and overrides UpdateText to change nothing.
 */
using UnityEngine;

public class VD_HudMenuCounterMinigame : VD_HudText {

  

    // Use this for initialization
    public override void Initialize()
    {
        base.Initialize();
    }
	
	public override void UpdateText () 
	{

	}
}
