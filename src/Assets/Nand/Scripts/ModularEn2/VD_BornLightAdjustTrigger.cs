using UnityEngine;
/// <summary>
/// Esta clase de trigger esta echa para quitar la luz del Born dentro una zona
/// </summary>
public class VD_BornLightAdjustTrigger : VD_LogicBornTrigger
{
	VD_LogicBornLight bornLight;
	public bool hideLight = true;
	
	public override void Initialize ()
	{
		base.Initialize();
		
		// This takes the first VD_LogicBornLight found in the scene.
		bornLight = FindObjectOfType(typeof(VD_LogicBornLight)) as VD_LogicBornLight;
	}
	
	public override void OnUpdateActivated()
	{
		base.OnUpdateActivated();
		// It is applied on every active update rather than once, so the light stays in this state
		// while Born is inside.
		bornLight.SetHidden(hideLight, false);
	}
}
