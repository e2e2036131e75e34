using UnityEngine;

public class VD_HudElementShyphonithMinigame : VD_HudElementFollowGameObject 
{
	private bool mCrashed;

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public override void Reset ()
	{
		base.Reset ();

		mCrashed = false;
	}

	/// <summary>
	/// Apply some effects to the HUD element.
	/// </summary>
	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects ();
		
		// Si estoy activo:
		if (isElementActivated())
		{
			if (gameobjectToControl != null)
			{
				// The parent is crashed only once per Reset. The parent must carry a
				// VD_LogicElementsShyphonith.
				if (!mCrashed)
				{
					// Choque o no.
					mCrashed = true;
                    transform.parent.GetComponent<VD_LogicElementsShyphonith>().Crash(true, true);
				}
			}
		}
	}
}
