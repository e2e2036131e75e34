/*
 * Shows a localized story text in a TextMesh and fades it in and out through the VD_Logic state
 * machine. SetText loads the string and word-wraps it in PutReturn. Show and Hide only set a
 * direction, which UpdateState follows on each update by changing alpha by speed times frame time.
 * Entering Show refreshes the font and the displayed text, and the voice plays once per fade-in
 * when alpha passes playSoundAlphaThresholdd; Idle and Hide re-arm it.
 */
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (TextMesh))]

public class VD_StoryTellingTextDisplay : VD_Logic {
    public FontColor color;
	public string textID;

	public bool testThisWithoutTouchingTheCode;

	public int charsUntilReturn = 20;
	public float speedWriting = 0.2f;
	/// <summary>
	/// Alpha units per second for fading in (and, below, for fading out); at 1.0 a full fade takes
	/// one second.
	/// </summary>
	public float showSpeed = 1.0f;
    public float hideSpeed = 1.0f;
    public float textZ = -8.5f;
	public float playSoundAlphaThresholdd = 0.25f;


	protected VD_Text text;
	protected string textToWrite;
	
	private TextMesh textMesh;
	private VD_TextManager textManager;
	private VD_AudioManager audioManager;
	private int nextLetter;
	private float timeToNextLetter;
	
	private bool isHiding;
	/// <summary>
	/// Current alpha, kept within 0 to 1 by the clamps in UpdateState.
	/// </summary>
	private float currentA;

	private bool hasPlayedVoice;

	public override void Initialize() {
		textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;

		textMesh = GetComponent(typeof(TextMesh)) as TextMesh;
        textMesh.transform.position = new Vector3(
            textMesh.transform.position.x,
            textMesh.transform.position.y,
            textZ
        );

        // Initial tint; ChangeToCurrentLanguageFont sets it again whenever the text is shown.
        switch (color) {
            case FontColor.Black:
                renderer.material.color = Color.black;
                break;
            case FontColor.White:
                renderer.material.color = Color.white;
                break;
            case FontColor.Green:
                renderer.material.color = Color.green;
                break;
            case FontColor.Red:
                renderer.material.color = Color.red;
                break;
            case FontColor.Blue:
                renderer.material.color = Color.blue;
                break;
            default:
                renderer.material.color = Color.white;
                break;
        }

		base.Initialize();
	}

	public void SetShowSpeed(float speed) {
		this.showSpeed = speed;
	}
	
	public void SetHideSpeed(float speed) {
		this.hideSpeed = speed;
	}


	public override void Reset() {
		hasPlayedVoice = false;
		base.Reset();
		// After the base reset, the text is fully transparent and set to hide, so it stays hidden
		// until Show is called.
		ForceHide();
	}

	public void SetText(VD_Text newText) {
		text = newText;
		// A null text shows the word ERROR and plays no voice.
		if (text != null) {
			textToWrite = text.GetText();
		} else {
			textToWrite = "ERROR";
		}
		PutReturn();
	}

	public void SetText() {

        // The text is looked up by the current scene name and textID.
        text = textManager.GetText(Application.loadedLevelName, textID);
		if (text != null) {
			textToWrite = text.GetText();
		} else {
			textToWrite = "ERROR";
		}
		PutReturn();
	}

	/// <summary>
	/// Word wrap: counts characters and, once the count reaches charsUntilReturn, inserts a newline
	/// after the next space. With charsUntilReturn 5 and "hello world", the count hits 5 at index
	/// 5, a space, so a newline goes in at index 6 and the count restarts. A word with no space
	/// after the limit runs on unbroken. A newline met before the limit resets the count; one met
	/// after it counts as a plain character.
	/// </summary>
	private void PutReturn() {
		int currentSize = 0;
		int i = 0;

		while (i < textToWrite.Length) {
			if (currentSize >= charsUntilReturn) {
				if (textToWrite[i].Equals(' ')) {
					textToWrite = textToWrite.Insert(i + 1, "\n");
					// Steps onto the inserted newline; the next pass handles it in the under-limit
					// branch, so the count stays 0.
					i++;
					currentSize = 0;
				} else {
					currentSize++;
					i++;
				}
			} else {
				if (textToWrite[i] == '\n') {
					currentSize = 0;
				} else {
					currentSize++;
				} 
				i ++;
			}
		}
	}

	private void UpdateAlpha()
	{
        // Keeps the material's RGB and replaces only the alpha with currentA.
        Color newColor = new Color(
            renderer.material.GetColor("_Color").r,
            renderer.material.GetColor("_Color").g,
            renderer.material.GetColor("_Color").b,
			currentA
			);
		renderer.material.SetColor("_Color", newColor);
	}


	protected override LogicState UpdateState() {
		// Idle starts a fade when the target alpha (0 when hiding, 1 otherwise) is not yet
		// reached; Show and Hide switch straight into each other if the direction flips midway.
		switch (currentState) {
			case LogicState.Idle:
				if (isHiding && currentA != 0.0f) {
					return LogicState.Hide;
				} else if (!isHiding && currentA != 1.0f) {
					return LogicState.Show;
				}
				break;
			case LogicState.Show:
				if (isHiding) {
					return LogicState.Hide;
				}

				currentA += Time.deltaTime * showSpeed;

				// With showSpeed 1 and a threshold of 0.25, the voice plays about a quarter second
				// into a fade that starts from 0.
				if ((currentA > playSoundAlphaThresholdd) && !hasPlayedVoice) {
					PlayTextVoice();
					hasPlayedVoice = true;
				}

				// An overshoot is clamped to 1 and applied, and the logic returns to Idle.
				if (currentA > 1.0f) {
					currentA = 1.0f;
					UpdateAlpha();
					return LogicState.Idle;
				} else {
					UpdateAlpha();
				}
				break;
			case LogicState.Hide:
				if (!isHiding) {
					return LogicState.Show;
				}

				currentA -= Time.deltaTime * hideSpeed;

                // An undershoot is clamped to 0 and applied, and the logic returns to Idle.
                if (currentA < 0.0f) {
					currentA = 0.0f;
					UpdateAlpha();
					return LogicState.Idle;
				} else {
					UpdateAlpha();
				}
				break;
		}

		return currentState;
	}
	
	protected override void ChangeState(LogicState newState) {
		switch (newState) {
			case LogicState.Idle:
				// Clearing the flag on Idle and Hide lets the voice play again on the next
				// fade-in.
				hasPlayedVoice = false;
                break;
            case LogicState.Show:
                // The font is refreshed at each fade-in, so a language change takes effect there.
                ChangeToCurrentLanguageFont();
                textMesh.text = "HACK!" + textToWrite;
                textMesh.text = textToWrite;
                break;
			case LogicState.Hide:
				hasPlayedVoice = false;
                break;
        }
		
		base.ChangeState(newState);
	}

	protected void ChangeToCurrentLanguageFont() {
        textMesh.font = textManager.GetSelectedLanguageFont();
        // Assigning the font's material replaces the previous one, so the tint below must be set
        // again.
        textMesh.GetComponent<Renderer>().material = textMesh.font.material;
        textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();

        switch (color) {
            case FontColor.Black:
                // Black uses a dark grey with alpha 0, so the text is transparent until
                // UpdateAlpha applies currentA.
                textMesh.GetComponent<Renderer>().material.color = new Color(0.2f, 0.2f, 0.2f, 0f);
                break;
            case FontColor.White:
                textMesh.GetComponent<Renderer>().material.color = Color.white;
                break;
            case FontColor.Green:
                textMesh.GetComponent<Renderer>().material.color = Color.green;
                break;
            case FontColor.Red:
                textMesh.GetComponent<Renderer>().material.color = Color.red;
                break;
            case FontColor.Blue:
                textMesh.GetComponent<Renderer>().material.color = Color.blue;
                break;
            default:
                textMesh.GetComponent<Renderer>().material.color = Color.white;
                break;
        }
    }
	
	private void PlayTextVoice() {
		if (text != null) {
            AudioSource voice = text.GetVoice();
			if (voice != null) {
				audioManager.PlayVoice(voice.clip.name, voice.gameObject);
			}
		}
	}

	public void StopVoice() {
		if (text != null) {
            AudioSource voice = text.GetVoice();
			if (voice != null) {
				audioManager.StopVoice(voice.clip.name, voice.gameObject, false);
			}
		}
	}

	/// <summary>
	/// Same lookup as StopVoice, but passes true as the last StopVoice argument.
	/// </summary>
	public void FadeOutVoice() {
		if (text != null) {
            AudioSource voice = text.GetVoice();
			if (voice != null) {
				audioManager.StopVoice(voice.clip.name, voice.gameObject, true);
			}
		}
	}



	/// <summary>
	/// Show and Hide only set the direction; the fade itself happens in UpdateState.
	/// </summary>
	public void Show() {
		isHiding = false;
	}
	
	public void Hide() {
		isHiding = true;
	}
	
	/// <summary>
	/// The Force variants jump alpha straight to the end value; the material changes when
	/// UpdateAlpha next runs.
	/// </summary>
	public void ForceShow() {
		isHiding = false;
		currentA = 1.0f;
	}
	
	public void ForceHide() {
		isHiding = true;
		currentA = 0.0f;
	}
}
