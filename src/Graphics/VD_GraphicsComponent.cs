using UnityEngine;

/// <summary>
/// Base of the graphics of an object (sprites, UV animations, camera effects): initialized, reset, paused
/// and shown or hidden alike, as the logic and physics components are.
/// </summary>
public class VD_GraphicsComponent : MonoBehaviour
{
	private bool isPaused = false;
	
	public virtual void Initialize()
	{
		isPaused = false;
	}
	
	public virtual void Reset()
	{
		Unpause();
	}
	
	public virtual void Pause()
	{
		isPaused = true;
	}
	
	public virtual void Unpause()
	{
		isPaused = false;
	}
	
	public bool IsPaused()
	{
		return isPaused;
	}
	
	public virtual void Enable()
	{
		renderer.enabled = true;
	}
	
	public virtual void Disable()
	{
		renderer.enabled = false;
	}
}
