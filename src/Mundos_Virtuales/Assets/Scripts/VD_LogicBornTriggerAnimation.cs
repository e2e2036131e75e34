using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// This class has the animation trigger logic for borns.
/// </summary>
public class VD_LogicBornTriggerAnimation: VD_LogicBornTrigger 
{
	/// <summary>
	/// The packeds.
	/// </summary>
	public List<Animation> packeds;
	/// <summary>
	/// The animation to play.
	/// </summary>
	public String animationToPlay;
	/// <summary>
	/// Makes the packed animations and their sound play only once until Reset.
	/// </summary>
	private bool activatedOneTime = false;
	/// <summary>
	/// If set to <c>true</c> have to activate a packed animation.
	/// </summary>
	public bool haveToActivateAPackedAnimation;
	/// <summary>
	/// The name of the animation.
	/// </summary>
	public String animName;
	/// <summary>
	/// If set to <c>true</c> anim done.
	/// </summary>
	[NonSerialized]
	public bool animDone;
 	/// <summary>
    /// The sprite.
    /// </summary>
    private VD_GraphicsSprite sprite;
	
 	/// <summary>
    /// The sound to play.
    /// </summary>
	private string soundToPlay = string.Empty;
	
 	/// <summary>
    /// Determines if we have to ignore the position for playing the sound.
    /// </summary>
	public bool ignorePositionForPlayingSound = true;
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Initialize ()
	{
		// The sprite is fetched only when a packed animation is wanted. OnActivated and Reset
		// touch it only under the same flag.
		if (haveToActivateAPackedAnimation)
		{
			this.sprite = (VD_GraphicsSprite) this.GetComponent(typeof(VD_GraphicsSprite));
		}
		AudioSource tmpSound = this.GetComponent<AudioSource>();
        if (tmpSound != null)
        {
            // The sound name comes from the attached AudioSource's clip. Without an AudioSource,
            // soundToPlay keeps its initial value.
            this.soundToPlay = tmpSound.clip.name;
        }
		base.Initialize ();
	}
	
	/// <summary>
	/// Raises the activated event.
	/// </summary>
	public override void OnActivated ()
	{
		base.OnActivated ();
		// animDone keeps the sprite animation and its sound to the first activation after Reset.
		if (this.haveToActivateAPackedAnimation && !this.animDone)
		{
			this.sprite.Enable();
			this.sprite.SetAnimation(this.animName);
			this.gameWorldManager.PlayFx(this.soundToPlay,this.GetFxGameObject(),this.ignorePositionForPlayingSound);
			this.animDone = true;
		}
		// Every packed animation plays, and the sound plays once after the last one starts. With
		// an empty list nothing plays and activatedOneTime stays false.
		for(int i=0;i < this.packeds.Count;i++)
		{
			if (!activatedOneTime)
			{
				this.packeds[i].animation.Play(this.animationToPlay);
				if (i == this.packeds.Count - 1)
				{
					activatedOneTime = true;
					this.gameWorldManager.PlayFx(this.soundToPlay,this.GetFxGameObject(),this.ignorePositionForPlayingSound);
				}
			}
		}
	}

	/// <summary>
	/// Raises the disactivated event.
	/// </summary>
	public override void OnDisactivated ()
	{
		base.OnDisactivated ();
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public override void Reset ()
	{
 		if (this.haveToActivateAPackedAnimation)
		{
			this.sprite.Disable();
 		}
		for(int i=0;i < this.packeds.Count;i++)
		{
			// Each packed object goes back to "Idle" before the flags clear. base.Reset then
			// empties the trigger list.
			packeds[i].animation.Play("Idle");
		}	
		this.activatedOneTime = false;
		this.animDone = false;
		base.Reset();
	}
}
