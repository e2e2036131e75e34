/*
 * A sliding bar for effects volume that plays a sound preview while held. While activated it plays
 * Born_Paint, resumes a paused song and loops the menu voice sample. When none of this bar, the
 * music bar or the voice bar is held, it stops them. It starts from GetFXVolume and writes each
 * change through SetFXVolume, and Reset and removal from the hud also stop the preview.
 */
using UnityEngine;

public class VD_HudSlidingBarSFX : VD_HudSlidingBar 
{
	/// <summary>
	/// The other two volume bars are found once in Initialize, so that an idle bar can leave alone
	/// a preview started by a bar that is being held.
	/// </summary>
	private VD_HudSlidingBarMusic musicBar;
	private VD_HudSlidingBarVoice voiceBar;
	
	private VD_Text voiceTest;
	
	public Mesh 			NotSelectedBall;
	public Mesh 			SelectedBall;
	
	public VD_HudSlidingBarSFX() { }
	#region Initialization
	public override void Initialize ()
	{
		base.Initialize ();
		musicBar = FindObjectOfType(typeof(VD_HudSlidingBarMusic)) as VD_HudSlidingBarMusic;
		voiceBar = FindObjectOfType(typeof(VD_HudSlidingBarVoice)) as VD_HudSlidingBarVoice;
		VD_TextManager textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		// voiceTest supplies the sample clip, and its GetVoice result is checked for null before
		// each play or stop.
		voiceTest = textManager.GetText("Menu", "voice");
	}
	
	public override void OnAddedToHudManager ()
	{
		SetSlidingBarValue( audioManager.GetFXVolume() );
		base.OnAddedToHudManager ();
	}
	
	public override void OnRemovedFromHudManager ()
	{
		audioManager.StopFx("Born_Paint", gameObject);
		if(audioManager.IsSongPaused())
		{
			audioManager.PauseSong();
		}
		if(voiceTest.GetVoice() != null)
		{
        	audioManager.StopVoice(voiceTest.GetVoice().clip.name, voiceTest.GetVoice().gameObject);
		}
		base.OnRemovedFromHudManager();
	}
	#endregion
	
	protected override void OnUpdateSlidingBarValue (float slidingValue)
	{
		audioManager.SetFXVolume(slidingValue);
	}
	
	public override void Reset()
	{
	
		base.Reset();
		
		audioManager.StopFx("Born_Paint", gameObject);
		if(voiceTest.GetVoice() != null)
		{
        	audioManager.StopVoice(voiceTest.GetVoice().clip.name, voiceTest.GetVoice().gameObject);
		}
	}
	
	public override void ApplyHudElementEffects()
	{
		// The HudSlidingBarValue child shows SelectedBall when forced selected or touched, and
		// NotSelectedBall otherwise.
		if(mForceSelectedMesh)
		{
			transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = ( SelectedBall );
		}
		else if(isTouched) 
		{
			transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = ( SelectedBall );
		}
		else 
		{
			transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = ( NotSelectedBall );
		}
		
		if(isElementActivated())
		{
			audioManager.PlayFx("Born_Paint", this.gameObject);
			if(audioManager.IsSongPaused())
			{
				audioManager.PlayCurrentSong();
			}
			if(voiceTest.GetVoice() != null)
			{
        		audioManager.PlayVoice(voiceTest.GetVoice().clip.name, voiceTest.GetVoice().gameObject, true);
			}
		}
		else if(!musicBar.isElementActivated() && !voiceBar.isElementActivated())
		{
			if(voiceTest.GetVoice() != null)
			{
				audioManager.StopVoice(voiceTest.GetVoice().clip.name, voiceTest.GetVoice().gameObject);
			}
			audioManager.StopFx("Born_Paint", gameObject);
			if(audioManager.IsSongPaused())
			{
				audioManager.PauseSong();
			}
		}
		
		base.ApplyHudElementEffects();
	}
}
