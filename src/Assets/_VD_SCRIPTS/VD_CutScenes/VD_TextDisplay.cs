/*
 * Shows a localized line of text whose alpha fades in and out under a state machine driven by
 * three child triggers and two code-set flags. SetText looks the text up by scene name and textID,
 * wraps it into lines, applies the current language font and colour, and pushes the current alpha
 * to the material. While Activated the alpha rises, and once it passes playSoundAlphaThreshold the
 * text's voice is played once. SaveState and Reset together keep the voice-played flag tied to
 * checkpoints. Initialize must find the managers and child objects before base.Initialize runs.
 */
using System;
using UnityEngine;

public class VD_TextDisplay : VD_Logic 
{
	#region Inspector variables
	
	/// <summary>
	/// Picks the material colour in ChangeToCurrentLanguageFont; that colour is cached in col and
	/// later only its alpha is changed.
	/// </summary>
	public FontColor color;
	public string textID;

	/// <summary>
	/// Alpha change per second: showSpeed while Activated, hideSpeed while Disactivated,
	/// fastFadeOutSpeed while FastFadeOut.
	/// </summary>
	public float hideSpeed = 0.2f, showSpeed = 0.5f, fastFadeOutSpeed = 1.0f;
	/// <summary>
	/// Minimum characters on a line before PutReturn may break it at the next space.
	/// </summary>
	public int charsUntilReturn = 20;
	/// <summary>
	/// Alpha the text must pass before its voice is started.
	/// </summary>
	public float playSoundAlphaThreshold = 0.4f;

	#endregion
	#region Protected variables

	protected VD_Text text;
	protected string textToWrite;
	/// <summary>
	/// Current alpha, kept between 0 and 1 by the fade methods.
	/// </summary>
	protected float currentA;

	protected VD_TextManager textManager;
	protected VD_AudioManager audioManager;
	protected VD_ScreenManager screenManager;
	protected VD_GameCamera gameCamera;
	protected TextMesh textMesh;
	/// <summary>
	/// Child objects found by name in Initialize; each is asked only whether it IsActivated, and
	/// enableTrigger also whether its object is active.
	/// </summary>
	protected VD_LogicBornTrigger enableTrigger, disableTrigger, showTextTrigger;
	protected Color col;

	/// <summary>
	/// Set by ActivateTextEnabler and DisactivateTextEnabler; both stay set until Reset clears
	/// them.
	/// </summary>
	protected bool activateByCodeEnabler, disactivateByCodeEnabler;

	#endregion
	#region Public variables

	/// <summary>
	/// When true, Idle waits for ActivateTextEnabler and then goes straight to Activated, skipping
	/// enableTrigger.
	/// </summary>
	public bool activateByCode;

	#endregion
	#region Private variables

	/// <summary>
	/// hasPlayedVoice stops the voice from replaying; hasStartedPlayingVoice is cleared on leaving
	/// Activated; hasVoiceBeenPlayedBeforeCheckpoint is the copy SaveState takes and Reset
	/// restores.
	/// </summary>
	private bool hasPlayedVoice;
	private bool hasStartedPlayingVoice;
	private bool hasVoiceBeenPlayedBeforeCheckpoint;

	#endregion
	#region Initialization
	
	public override void Initialize() {
		this.textManager = GameObject.FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		this.audioManager = GameObject.FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		this.screenManager = GameObject.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		this.gameCamera = GameObject.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		this.textMesh = transform.FindChild("Text").GetComponent(typeof(TextMesh)) as TextMesh;
		this.enableTrigger = transform.FindChild("EnableTrigger").GetComponent<VD_LogicBornTrigger>();
		this.disableTrigger = transform.FindChild("DisableTrigger").GetComponent<VD_LogicBornTrigger>();
		this.showTextTrigger = transform.FindChild("ShowTextTrigger").GetComponent<VD_LogicBornTrigger>();

		// Keeps the text no nearer than z = -9: a z of -12 becomes -9, while -5 is left unchanged.
		if(textMesh.transform.position.z < -9.0f) {
			textMesh.transform.position = new Vector3(textMesh.transform.position.x, textMesh.transform.position.y, -9.0f);
		}

		ChangeToCurrentLanguageFont();

		hasPlayedVoice = false;
		hasVoiceBeenPlayedBeforeCheckpoint = false;

		base.Initialize();
	}

	/// <summary>
	/// Snapshot for a checkpoint, so a voice heard before it is not replayed after a Reset, while
	/// one heard only after it is replayed.
	/// </summary>
	public override void SaveState() {
		this.hasVoiceBeenPlayedBeforeCheckpoint = this.hasPlayedVoice;
	}

	/// <summary>
	/// After restoring the voice flags, the text and font are reloaded and any voice still sounding
	/// is stopped at once.
	/// </summary>
	public override void Reset() {
		this.hasPlayedVoice = hasVoiceBeenPlayedBeforeCheckpoint;
		this.hasStartedPlayingVoice = false;

		base.Reset();
		activateByCodeEnabler = false;
		disactivateByCodeEnabler = false;
		SetText();
		StopTextVoice();
	}
	
	public void ActivateTextEnabler() {
		activateByCodeEnabler = true;
	}
	
	public void DisactivateTextEnabler() {
		disactivateByCodeEnabler = true;
	}
		
	public override void Unpause() {
		base.Unpause();
		SetText();
	}

	#endregion Initialization
	#region Logic states
	
	/// <summary>
	/// Returns the next state; returning currentState keeps it. The disable trigger or flag wins
	/// over everything except the move from Disactivated to FastFadeOut. CannotBeActivated is never
	/// left here and only fades the alpha to 0, fast when the born is outside the screen.
	/// Disactivated and FastFadeOut differ only in fade speed, and either returns to Activated
	/// while showTextTrigger is active.
	/// </summary>
	protected override LogicState UpdateState() {
		switch(currentState) {
			
			case LogicState.Idle:
				if(disableTrigger.IsActivated() || disactivateByCodeEnabler) {
					return LogicState.CannotBeActivated;
					
				} else if(!activateByCode) {
					if(!enableTrigger.gameObject.active || enableTrigger.IsActivated()) {
						return LogicState.Disactivated;
					}
				} else if(activateByCode && activateByCodeEnabler) {
					return LogicState.Activated;
				}
			break;
			
			case LogicState.CannotBeActivated:
				if(currentA > 0.0f) {
					if(!this.BornInsideScreen()) {
						OnUpdateFastFadeOut();
					} else {
						OnUpdateDisactivated();
					}
				}
			break;
			
			case LogicState.Activated:
				if(disableTrigger.IsActivated() || disactivateByCodeEnabler) {
					return LogicState.CannotBeActivated;
					
				} else if(!showTextTrigger.IsActivated()) {
					if(!this.BornInsideScreen()) {
						return LogicState.FastFadeOut;
					}
					return LogicState.Disactivated;
					
				} else {
					OnUpdateActivated();
				}
			break;
			
			case LogicState.Disactivated:
				if(!this.BornInsideScreen()) {
					return LogicState.FastFadeOut;
					
				} else if(disableTrigger.IsActivated() || disactivateByCodeEnabler) {
					return LogicState.CannotBeActivated;
					
				} else if(showTextTrigger.IsActivated()) {
					return LogicState.Activated;
					
				} else {
					OnUpdateDisactivated();
				}
			break;
			
			case LogicState.FastFadeOut:
				if(disableTrigger.IsActivated() || disactivateByCodeEnabler) {
					return LogicState.CannotBeActivated;
					
				} else if(showTextTrigger.IsActivated()) {
					return LogicState.Activated;
					
				} else {
					OnUpdateFastFadeOut();
				}
			break;
			
			default:
				Debug.Log("ERROR " + this.name + " State not recognized!");
			break;
		}
		
		return currentState;
	}
	
	/// <summary>
	/// True when the camera is in CameraVoid mode, or when the camera position lies in the quad of
	/// the screen computed from the born position.
	/// </summary>
	protected bool BornInsideScreen() {
		return this.gameCamera.GetCameraMode() == CameraMode.CameraVoid ||
			this.screenManager.CalculateScreenByPosition(this.gameWorldManager.GetBornPosition(), true).quad.IsPointInsideQuad(gameCamera.transform.position);
	}
	
	/// <summary>
	/// Entering Idle hides the text at once; entering either fading state clears the started flag
	/// and asks the audio manager to fade the voice when another voice plays.
	/// </summary>
	protected override void ChangeState(LogicState newState) {
		switch(newState) {
			
			case LogicState.Idle:
				Hide();
			break;
			
			case LogicState.CannotBeActivated:
			break;
			
			case LogicState.Activated:
			break;
			
			case LogicState.Disactivated:
				hasStartedPlayingVoice = false;
				this.FadeOutTextVoice();
			break;
			
			case LogicState.FastFadeOut:
				hasStartedPlayingVoice = false;
				this.FadeOutTextVoice();
			break;
			
			default:
				Debug.Log("ERROR " + this.name + " State not recognized!");
			break;
		}
		
		base.ChangeState(newState);
	}	
	
	#endregion
	#region Sound

	/// <summary>
	/// All three voice helpers do nothing when there is no text or it has no voice; the clip name
	/// and its game object identify the voice to the audio manager.
	/// </summary>
	private void PlayTextVoice() {
		if(this.text != null) {
			AudioSource voice = this.text.GetVoice();
			if(voice != null) {
				this.audioManager.PlayVoice(voice.clip.name, voice.gameObject);
			}
		}
	}
	
	private void StopTextVoice() {
		if(this.text != null) {
			AudioSource voice = this.text.GetVoice();
			if(voice != null) {
				this.audioManager.StopVoice(voice.clip.name, voice.gameObject, true);
			}
		}
	}
	
	private void FadeOutTextVoice() {
		if(this.text != null) {
			AudioSource voice = this.text.GetVoice();
			if(voice != null) {
				this.audioManager.FadeOutWhenAnotherVoiceIsPlayed(voice.clip.name, voice.gameObject);
			}
		}
	}
	
	#endregion
	#region Methods
	
	/// <summary>
	/// A missing text entry shows "ERROR". Returns the wrapped string that was put on the mesh.
	/// </summary>
	public virtual string SetText() {
		this.text = this.textManager.GetText(Application.loadedLevelName, textID);
		if(this.text != null) {
			this.textToWrite = this.text.GetText();
		} else {
			this.textToWrite = "ERROR";
		}
		PutReturn();
		this.ChangeToCurrentLanguageFont();
		textMesh.text = "HACK!" + textToWrite;
		textMesh.text = textToWrite;
		UpdateEffects();
		
		return textToWrite;
	}
		
	protected virtual void UpdateFontMaterial() {
		this.textMesh.renderer.material = textMesh.font.material;
	}
	
	/// <summary>
	/// Black uses a dark grey with alpha 0, so it starts hidden; the other colours are overwritten
	/// by the current alpha at the next UpdateEffects.
	/// </summary>
	protected virtual void ChangeToCurrentLanguageFont() {
		this.textMesh.font = this.textManager.GetSelectedLanguageFont();
		UpdateFontMaterial();
		this.textMesh.characterSize = this.textManager.GetSelectedLanguageSizeFactor();
		
		switch(color) {
			case FontColor.Black:
				textMesh.renderer.material.color = new Color(0.2f, 0.2f, 0.2f, 0.0f);
				break;
			case FontColor.White:
				textMesh.renderer.material.color = Color.white;
				break;
			case FontColor.Green:
				textMesh.renderer.material.color = Color.green;
				break;
			case FontColor.Red:
				textMesh.renderer.material.color = Color.red;
				break;
			case FontColor.Blue:
				textMesh.renderer.material.color = Color.blue;
				break;
			default:
				textMesh.renderer.material.color = Color.white;
				break;
		}
		
		col = textMesh.renderer.material.color;
	}
	
	/// <summary>
	/// Inserts a newline after the first space once at least charsUntilReturn characters have
	/// passed, so words are never split. With a limit of 4, "aaaa bbbb cccc" becomes "aaaa \nbbbb
	/// \ncccc". The inserted newline counts as a character of the next line.
	/// </summary>
	private void PutReturn() {
		int count = 0;
		for(int i = 0; i < textToWrite.Length; i++) {
			if(count >= this.charsUntilReturn) {
				if(textToWrite[i].Equals(' ')) {
					textToWrite = textToWrite.Insert(i+1, "\n");
					count = 0;
				} else {
					count++;
				}
			} else {
				count++;
			}
		}
	}
	
	protected virtual void UpdateEffects() {
		col.a = currentA;
		textMesh.renderer.material.SetColor("_Color", col);
	}
	
	public void Hide() {
		currentA = 0.0f;
		UpdateEffects();
	}
	
	/// <summary>
	/// Same as OnUpdateDisactivated but at fastFadeOutSpeed: with the default 1.0, full alpha is
	/// gone in 1 s instead of 5 s at hideSpeed 0.2.
	/// </summary>
	public void OnUpdateFastFadeOut() {
		currentA -= Time.deltaTime * fastFadeOutSpeed;
		if(currentA < 0.0f) {
			currentA = 0.0f;
		}
		UpdateEffects();
	}
	
	public void OnUpdateDisactivated() {	
		currentA -= Time.deltaTime * hideSpeed;
		if(currentA < 0.0f) {
			currentA = 0.0f;
		}
		UpdateEffects();
	}
	
	/// <summary>
	/// With showSpeed 0.5 and threshold 0.4, a fade from 0 passes the threshold after 0.8 s and
	/// reaches full alpha after 2 s. The audio manager is told a voice is about to play before the
	/// voice starts in the same frame. Alpha is clamped only after the voice checks.
	/// </summary>
	public void OnUpdateActivated() {			
		currentA += Time.deltaTime * showSpeed;
		
		if(!hasPlayedVoice && currentA > this.playSoundAlphaThreshold) {
			this.audioManager.AboutToPlayAVoice();
		}
		
		if(currentA > this.playSoundAlphaThreshold && !hasPlayedVoice) {
			if(!hasStartedPlayingVoice) {
				PlayTextVoice();
				hasPlayedVoice = true;
				hasStartedPlayingVoice = true;
			} else {
				if (this.audioManager.IsVoicePlaying(text.GetVoice().clip.name, text.GetVoice().gameObject) ||
				this.audioManager.IsVoiceInQueue(text.GetVoice().clip.name, text.GetVoice().gameObject)) {
					hasPlayedVoice = false;
				} else {
					hasPlayedVoice = true;
				}
			}
		}
		
		if(currentA > 1.0f) {
			currentA = 1.0f;
		}
		UpdateEffects();
	}	

	/// <summary>
	/// Blends 70 percent base with 30 percent trigger colour: a white base with red gives (1, 0.7,
	/// 0.7, 1).
	/// </summary>
	private Color GetTriggerTextColor(Color triggerTextColor, Color baseColor) {
		return 0.7f * baseColor + 0.3f * triggerTextColor;
	}
	
	#endregion
}
