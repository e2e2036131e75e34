/*
 * Fades the material's alpha: FadeIn and FadeOut only switch state, and UpdateState moves the
 * alpha by deltaTime times fadeSpeed each frame, clamping it and settling in Activated at 1 or
 * Idle at 0. With fadeSpeed 1, a full fade takes one second.
 */
using UnityEngine;

// Indicacion de controles de los minijuegos: aparece (FadeIn) al empezar a jugar
// y desaparece (FadeOut) cuando el jugador ya la ha usado.
public class VD_LogicTutorialCrawlaggar : VD_Logic
{
	public float fadeSpeed = 1.0f;

	private float currentAlpha;

	public override void Reset()
	{
		// Reset hides it at once, without fading.
		currentAlpha = 0.0f;
		SetAlpha(currentAlpha);
		base.Reset();
	}

	public void FadeIn()
	{
		// Reversing a fade carries on from the current alpha rather than restarting.
		if(currentState == LogicState.Idle || currentState == LogicState.FadeOut)
		{
			ChangeState(LogicState.FadeIn);
		}
	}

	public void FadeOut()
	{
		if(currentState == LogicState.FadeIn || currentState == LogicState.Activated)
		{
			ChangeState(LogicState.FadeOut);
		}
	}

	private void SetAlpha(float alpha)
	{
		Color col = renderer.material.color;
		col.a = alpha;
		renderer.material.color = col;
	}

	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.FadeIn:
			currentAlpha += Time.deltaTime * fadeSpeed;
			if(currentAlpha >= 1.0f)
			{
				currentAlpha = 1.0f;
				SetAlpha(currentAlpha);
				return LogicState.Activated;
			}
			SetAlpha(currentAlpha);
			break;
		case LogicState.FadeOut:
			currentAlpha -= Time.deltaTime * fadeSpeed;
			if(currentAlpha <= 0.0f)
			{
				currentAlpha = 0.0f;
				SetAlpha(currentAlpha);
				return LogicState.Idle;
			}
			SetAlpha(currentAlpha);
			break;
		}
		return currentState;
	}
}
