/*
 * Fades a set of fog layers one way while the trigger is activated and back while it is not,
 * pushing currentAlpha to every fog on each UpdateLogic. fadeOut picks the direction: when set,
 * activation drives alpha toward 0 and disables the lightning bolt at the bottom; otherwise
 * activation drives it toward 1 and enables the bolt at the top. SaveState records which end the
 * fade should return to, and LateReset writes that alpha straight to the fogs.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_FadeOutWeather : VD_LogicBornTrigger 
{

	public List<AnimatedUV> fogsToFade;
	public float fadeOutSpeed = 1.0f;

	private float currentAlpha = 1.0f;
	private float resetAlpha = 1.0f;
	private float startAlpha;
	public bool fadeOut = false;
	
	public VD_LightningBolt lightingbolt;

    public override void Initialize()
    {
		base.Initialize();

		ResetAlpha();

		if(fadeOut)
		{
			currentAlpha = 1.0f;
		}
		else
		{
			currentAlpha = 0.0f;
		}
    }

	public override void SaveState(){
		if(fadeOut){
			// The saved alpha is the end reached in the current state: with fadeOut, Activated
			// means fully faded (0) and anything else fully shown (1); without fadeOut the mapping
			// flips.
			if(currentState == LogicState.Activated){
				resetAlpha = 0.0f;
			}else{
				resetAlpha = 1.0f;
			}

		}else{
			if(currentState == LogicState.Activated){
				resetAlpha = 1.0f;
			}else{
				resetAlpha = 0.0f;
			}
		}
	}
	
    private void ResetAlpha()
    {
		if(fadeOut)
		{
			currentAlpha = 1.0f;

			if(lightingbolt != null)
				lightingbolt.Enable();
		}
		else
		{
			currentAlpha = 0.0f;
			if(lightingbolt != null)
				lightingbolt.Disable();
		}
    }

    public void LateReset()
    {
        // Calls base.Reset itself, then applies the alpha chosen by SaveState to the fogs at once
        // instead of waiting for the next UpdateLogic.
        base.Reset();

		currentAlpha=resetAlpha;
		
		for(int i = 0; i < fogsToFade.Count; i++)
		{
			if(fogsToFade[i] != null)
				fogsToFade[i].SetAlpha(currentAlpha);
		}	
    }

	private void UpdateFadeIn()
	{
		// Alpha falls by fadeOutSpeed per second; at speed 1 and 60 fps it takes about 60 frames
		// from 1 to 0, then it clamps and the bolt is disabled.
		currentAlpha -= fadeOutSpeed * Time.deltaTime;
		if(currentAlpha < 0)
		{
			currentAlpha = 0;

			if(lightingbolt != null)
				lightingbolt.Disable();
		}
		
	}
	
	private void UpdateFadeOut()
	{
		currentAlpha += fadeOutSpeed * Time.deltaTime;
		if(currentAlpha > 1)
		{
			currentAlpha = 1;
			
			if(lightingbolt != null)
				lightingbolt.Enable();
		}		
	}

    public override void OnUpdateActivated()
    {
        base.OnUpdateActivated();
		if(fadeOut)
		{
			UpdateFadeIn();
		}
		else
		{
			UpdateFadeOut();
		}
    }

    public override void OnUpdateDisactivated()
    {
        base.OnUpdateDisactivated();

		// The fade back is held while the born character is dying or teleporting in, so the fog
		// keeps its current alpha through those states.
		if((gameWorldManager.GetBorn().GetCurrentState()) != LogicState.Die && 
			(gameWorldManager.GetBorn().GetCurrentState()) != LogicState.TeleportAppear &&
			(gameWorldManager.GetBorn().GetCurrentState()) != LogicState.TeleportAppearStart)
		{
			if(fadeOut)
			{
				UpdateFadeOut();
			}
			else
			{
				UpdateFadeIn();
			}
		}
    }
    
    public override void UpdateLogic()
    {
        base.UpdateLogic();
		
		for(int i = 0; i < fogsToFade.Count; i++)
		{
			if(fogsToFade[i] != null)
				fogsToFade[i].SetAlpha(currentAlpha);
		}
	}
}
