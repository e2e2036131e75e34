/*
 * Reads typed text for a caller, optionally cutting it to a maximum length. On the iPhone player
 * the input manager is never used: GetInput returns the locally held string and
 * FinishedReadingInput always reports false. On other platforms Show clears the input manager's
 * buffer and turns keyboard mode on, UpdateKeyboardInput copies that buffer each frame, and
 * reading counts as finished once keyboard mode is off again. Initialize must supply the input
 * manager before Show is called off iPhone.
 */
using UnityEngine;

public class VD_KeyboardInput
{
	// ---------------
	// Class Variables
	// ---------------
	private string keyboardInput;
	private VD_InputManager inputManager;
	private int maxNumberOfCharacters;
	private bool isMaxNumberOfCharactersActivated;
	
	// ----------------
	// Public Functions
	// ----------------
	public VD_KeyboardInput()
	{
	}
	
	public void Initialize(VD_InputManager im)
	{
		inputManager = im;
	}
	
	public void Reset()
	{

	}
	
	public void Show(bool maxNumberOfCharactersActivated, int maxNumber)
	{
		isMaxNumberOfCharactersActivated = maxNumberOfCharactersActivated;
		maxNumberOfCharacters = maxNumber;

		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			//Nothing to do here
		}
		else
		{
			// The buffer is cleared before keyboard mode is enabled, so text left from an earlier
			// prompt is not read back as new input.
			inputManager.ResetInputKeyboardBuffer();
			inputManager.SetInputKeyboardModeActive(true);
		}
	}
	
	public void Hide()
	{
	}
	
	public string GetInput()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return keyboardInput;
		}

		return inputManager.GetKeyboardInputBuffer();
	}

	
	public bool FinishedReadingInput()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			return false;

		return !inputManager.IsInpuKeyboardModeActive();
	}
	
	public void UpdateKeyboardInput()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{

		}
		else
		{
			keyboardInput = inputManager.GetKeyboardInputBuffer();
		}

		CheckMaxNumberOfCharacters();
	}

	public void CheckMaxNumberOfCharacters()
	{
		if (isMaxNumberOfCharactersActivated)
		{
			// With a limit of 5, "abcdefg" becomes "abcde".
			if (keyboardInput.Length > maxNumberOfCharacters)
			{
				keyboardInput = keyboardInput.Substring(0, maxNumberOfCharacters);

				// The trimmed text is written back so the next UpdateKeyboardInput reads the
				// shortened text.
				if(Application.platform != RuntimePlatform.IPhonePlayer)
					inputManager.SetKeyboardInputBuffer(keyboardInput);
			}
		}
	}
}
