/*
 * A sliding bar for song volume that plays a sound preview while it is held. While activated it
 * plays the Born_Paint effect, resumes the song if it is paused and loops the menu's voice sample.
 * Once none of this bar, the SFX bar or the voice bar is held, it stops that preview. The bar
 * starts from the stored song volume and writes each new value back through SetSongVolume.
 */
using UnityEngine;

public class VD_HudSlidingBarMusic : VD_HudSlidingBar 
{
	private VD_HudSlidingBarSFX fxBar;
	private VD_HudSlidingBarVoice voiceBar;
	
	public Mesh 			NotSelectedBall;
	public Mesh 			SelectedBall;
	
	/// <summary>
	/// The menu's voice text, used only for its voice clip as a sample. GetVoice can return null,
	/// and each use checks for that.
	/// </summary>
	private VD_Text voiceTest;
	
	public VD_HudSlidingBarMusic() { }
	
	#region Initialization
	public override void Initialize ()
	{
		base.Initialize ();
		fxBar = FindObjectOfType(typeof(VD_HudSlidingBarSFX)) as VD_HudSlidingBarSFX;
		voiceBar = FindObjectOfType(typeof(VD_HudSlidingBarVoice)) as VD_HudSlidingBarVoice;
		VD_TextManager textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		// Looked up here, so a VD_TextManager with a Menu/voice text must exist before Initialize
		// runs.
		voiceTest = textManager.GetText("Menu", "voice");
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
	#endregion
	
	#region Initial parameters
	public override void OnAddedToHudManager ()
	{
		SetSlidingBarValue( audioManager.GetSongVolume() );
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
		audioManager.SetSongVolume(slidingValue);
	}
	

	
	public override void ApplyHudElementEffects()
	{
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
		
		// Stopping is skipped while another volume bar is held, so this idle bar does not cut off
		// a preview that the SFX or voice bar started.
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
		else if(!fxBar.isElementActivated() && !voiceBar.isElementActivated())
		{
			audioManager.StopFx("Born_Paint", this.gameObject);
			if(audioManager.IsSongPaused())
			{
				audioManager.PauseSong();
			}
			if(voiceTest.GetVoice() != null)
			{
				audioManager.StopVoice(voiceTest.GetVoice().clip.name, voiceTest.GetVoice().gameObject);
			}
		}
		
		base.ApplyHudElementEffects();
	}
}
