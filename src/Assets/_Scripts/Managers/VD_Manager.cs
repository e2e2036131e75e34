using UnityEngine;

public class VD_Manager : MonoBehaviour {

	/// <summary>
	/// Initialize clears this flag; only StartUpdating opens the Update guards of subclasses.
	/// </summary>
	protected bool canStartUpdating=false;
	
	/*Hay que llamar al initialize de los managers a mano*/
	public virtual void Initialize()
	{
		canStartUpdating = false;
	}
	

	public virtual void StartUpdating()
	{
		canStartUpdating = true;
	}
	
	public virtual bool IsMinigameController()
	{
		return false;
	}

}
