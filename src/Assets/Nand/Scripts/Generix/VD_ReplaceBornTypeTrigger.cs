/*
 * Turns the born into the configured born type when this trigger is activated. Initialize loads
 * one instance of the target prefab by the type's name, disables it and registers it as the reused
 * born. On activation with a different current type, it can force the facing direction and then
 * either swaps at once if the born's transform is done or starts the transform. OnUpdateActivated
 * then swaps once the transform completes and activates the optional text.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_ReplaceBornTypeTrigger : VD_LogicBornTrigger
{
    public BornType bornType;
    public VD_TextDisplay textToActivateWhenDone;

    public MoveDirection lookingDirection = MoveDirection.Right;

   
	public override void Initialize ()
	{
		base.Initialize();

		// The prefab is loaded from Resources by the enum value's name, so each BornType used here
		// needs a prefab with exactly that name.
		GameObject goTemp = gameWorldManager.CreateGameObject(Resources.Load(bornType.ToString()), Vector3.zero, Quaternion.identity);
        gameWorldManager.SetBornEnabled(false, goTemp.GetComponent<VD_LogicBorn>());
		gameWorldManager.SetReusedBorn(goTemp, bornType);
    }

	public override void OnActivated()
	{
        if (gameWorldManager.GetBornType() != bornType)
        {
			 // Only left and right are forced; any other value leaves the born's facing as it is.
			 if (lookingDirection == MoveDirection.Left || lookingDirection == MoveDirection.Right)
            {
                 gameWorldManager.GetBorn().ForceDirection(lookingDirection);
            }

            if (gameWorldManager.GetBorn().GetCurrentState() == LogicState.TransformDone)
            {
                ReplaceBorn();
			}
			else
			{
                 gameWorldManager.GetBorn().DoTransform();
             }
        
        }
    }

	public override void OnUpdateActivated()
	{
        if (gameWorldManager.GetBornType() != bornType)
        {
            if (gameWorldManager.GetBorn().GetCurrentState() == LogicState.TransformDone)
            {
                ReplaceBorn();
                if (textToActivateWhenDone != null)
                {
                    textToActivateWhenDone.ActivateTextEnabler();
                }
            }
        }
        else
        {
            // Once the born already has the target type, the text is activated again on every
            // activated update.
            if (textToActivateWhenDone != null)
            {
                textToActivateWhenDone.ActivateTextEnabler();
            }
        }
    }

	private void ReplaceBorn()
    {
        // The outgoing born's physics is taken out of the activating objects before the type
        // changes.
        objectsThatActivatedTrigger.Remove(gameWorldManager.GetBorn().GetBornPhysics());
        gameWorldManager.SetBornType(bornType);
    }
}
