using UnityEngine;

// The eye of the minigame's Custodiss: there is no Born to follow, so it stays at its centre; the head waits for it there before striking
public class VD_LogicCustodissEyeCustodiss : VD_Logic
{
	public float zPosition = -4.65f;
	private bool returnToCenter = false;
	
	public override void Initialize()
	{
		base.Initialize();
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Center:
			if(!returnToCenter) { return LogicState.Idle; }
			break;
		case LogicState.Idle:
			if(returnToCenter) { return LogicState.Center; }
			break;
		}
		return currentState;
	}
	
	public bool IsAtCenter()
	{
		return currentState == LogicState.Center;
	}
	
	public void ReturnToCenter()
	{
		returnToCenter = true;
	}
	
	public void SetFree()
	{
		returnToCenter = false;
	}
	
	public void Hide()
	{
		renderer.enabled = false;
	}
	
	public void Show()
	{
		renderer.enabled = true;
	}
}
