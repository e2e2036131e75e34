using UnityEngine;

/// <summary>
/// This Class has the actions to perform when the splash loader has ended.
/// </summary>
public class SplashScreenLoader : MonoBehaviour {

	#region private members
	/// <summary>
	/// The elapsed time.
	/// </summary>
	private float elapsedTime;
	#endregion private members
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected void Start ()
	{
        // The cursor stays hidden from the splash onward.
        Screen.showCursor = false;
        this.elapsedTime = 0.0f;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected void Update ()
	{
		// The time is checked before it is added, so "Menu" loads on the first frame after more
		// than 2 seconds have built up. LoadLevel is called again on every frame until the level
		// changes.
		if (this.elapsedTime > 2.0f)
		{
			Application.LoadLevel("Menu");
		}
		this.elapsedTime += Time.deltaTime;
	}
}
