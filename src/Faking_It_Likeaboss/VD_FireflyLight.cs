/*
 * Drives a firefly light from whether a child colour checker reports the right paint colour. In
 * Activated, the alpha of the "DarknessDisappearing" material fades down to 0 and then pulses
 * between 0 and 0.4. In Disactivated, it fades up to 1 and then pulses between 0.9 and 1.0.
 * ChangeState sets the sprite animation and target colour, and seeds the fade and sine phase so
 * the changeover is continuous. Every UpdateLogic call also moves the flies' colour toward the
 * target.
 */
using UnityEngine;

public class VD_FireflyLight : VD_Logic {
	private VD_ColorChecker colorChecker;
	private VD_GraphicsSprite fliesSprite;
	private Material alphaFade;
	private float currentAlpha;
	private float mAlphaTorchEffect;
	private float mCounterTorchEffect;
	public float fadeSpeed = 1.0f;
	
	public Color activatedColorMax1 = Color.red;
	public Color activatedColorMin1 = Color.yellow;
	public Color disactivatedColor1 = Color.white;
	public float changeColorSpeed = 1;
	private Color currentColor;
	private Color targetColor;
	public override void Initialize ()
	{
		fliesSprite = GetComponentInChildren<VD_GraphicsSprite>();
		alphaFade = transform.FindChild("DarknessDisappearing").renderer.material;
		colorChecker = GetComponentInChildren< VD_ColorChecker>();
		
		base.Initialize();
	}
	
	public override void Reset ()
	{
		base.Reset();
		// base.Reset first runs ChangeState for the initial state, which picks targetColor for
		// Activated or Disactivated, so the colour snaps to that target.
		ForceToTargetColor();
		// These run after base.Reset, so they replace the phase that ChangeState just set.
		mAlphaTorchEffect = 0.0f;
		mCounterTorchEffect = 0.0f;
	}

	protected override LogicState UpdateState ()
	{
		switch (currentState)
		{
		case LogicState.Activated:
			// Exact comparison ends the fade because the value below is clamped to exactly 0.
			if(currentAlpha != 0)
			{
				currentAlpha -= Time.deltaTime * fadeSpeed;
				if(currentAlpha < 0)
				{
					currentAlpha = 0;
				}
				SetAlpha(currentAlpha);
			}
			else
			{
				// Sine in [-1,1] gives (sin+1)*0.2 in [0,0.4]; the phase of -π/2 from ChangeState
				// gives sin=-1, so the pulse starts at 0, where the fade ended.
				mAlphaTorchEffect = (Mathf.Sin(mCounterTorchEffect) + 1.0f) * 0.2f;
				SetAlpha(mAlphaTorchEffect);
				mCounterTorchEffect += Time.deltaTime;
			}
			
			colorChecker.StartChecking();
			// Exact equality works because UpdateFirefliesColor clamps each channel onto the
			// target. Swapping the target here makes the colour swing between min and max.
			if(currentColor == activatedColorMin1)
			{
				targetColor = activatedColorMax1;
			}
			else if(currentColor == activatedColorMax1)
			{
				targetColor = activatedColorMin1;
			}
			
			if(!colorChecker.IsPaintedOfRightColor())
			{
				return LogicState.Disactivated;
			}
			break;
		case LogicState.Disactivated:
			if(currentAlpha != 1)
			{
				currentAlpha += Time.deltaTime * fadeSpeed;
				if(currentAlpha > 1)
				{
					currentAlpha = 1;
				}
				SetAlpha(currentAlpha);
			}
			else
			{
				// This gives a range of [0.9,1.0]; the phase π/2 gives sin=1, so the pulse starts
				// at 1.0, where the fade ended.
				mAlphaTorchEffect = (Mathf.Sin(mCounterTorchEffect) + 1.0f) * 0.05f + 0.9f;
				SetAlpha(mAlphaTorchEffect);
				mCounterTorchEffect += Time.deltaTime;
			}
			
			colorChecker.StartChecking();
			if(colorChecker.IsPaintedOfRightColor())
			{
				return LogicState.Activated;
			}
			break;
		}
		
		return currentState;
	}
	
	void SetAlpha(float alpha)
	{
		// Reads the whole "_Color" and writes it back with only the alpha changed, so the
		// material's RGB stays as it was.
		Color aux = alphaFade.GetColor("_Color");
		aux.a = alpha;
		alphaFade.SetColor("_Color", aux);
	}
	
	protected override void ChangeState (LogicState  newState)
	{
		switch (newState)
		{
		case LogicState.Activated:
			fliesSprite.SetAnimation("OnFire");
			targetColor = activatedColorMin1;
			gameWorldManager.PlayFx("Flame", GetFxGameObject());
			// The fade starts from the last pulse value on screen, so the alpha does not jump on a
			// state change.
			currentAlpha = mAlphaTorchEffect;
			mCounterTorchEffect = -Mathf.PI / 2.0f;
			break;
		case LogicState.Disactivated:
			fliesSprite.SetAnimation("Idle");
			targetColor = disactivatedColor1;
			currentAlpha = mAlphaTorchEffect;
			mCounterTorchEffect = Mathf.PI / 2.0f;
			break;
		}
		base.ChangeState(newState);
	}
	
	public override void UpdateLogic ()
	{
		base.UpdateLogic ();
		UpdateFirefliesColor();
	}
	
	/// <summary>
	/// Each channel steps toward its target by deltaTime*changeColorSpeed and is clamped if it
	/// overshoots. For example, r going from 1.0 to 0.5 at speed 1 and 60 fps moves about 0.0167
	/// per frame and arrives in about 30 frames.
	/// </summary>
	void UpdateFirefliesColor()
	{
		if(currentColor.r > targetColor.r)
		{
			currentColor = new Color(currentColor.r - Time.deltaTime * changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			if(currentColor.r < targetColor.r)
			{
				currentColor.r = targetColor.r;
			}
		}
		else if(currentColor.r < targetColor.r)
		{
			currentColor = new Color(currentColor.r + Time.deltaTime * changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			if(currentColor.r > targetColor.r)
			{
				currentColor.r = targetColor.r;
			}
		}
		
		if(currentColor.g > targetColor.g)
		{
			currentColor = new Color(currentColor.r, currentColor.g - Time.deltaTime * changeColorSpeed, currentColor.b, currentColor.a);
			if(currentColor.g < targetColor.g)
			{
				currentColor.g = targetColor.g;
			}
		}
		else if(currentColor.g < targetColor.g)
		{
			currentColor = new Color(currentColor.r, currentColor.g + Time.deltaTime * changeColorSpeed, currentColor.b, currentColor.a);
			if(currentColor.g > targetColor.g)
			{
				currentColor.g = targetColor.g;
			}
		}
		
		if(currentColor.b > targetColor.b)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b - Time.deltaTime * changeColorSpeed, currentColor.a);
			if(currentColor.b < targetColor.b)
			{
				currentColor.b = targetColor.b;
			}
		}
		else if(currentColor.b < targetColor.b)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b + Time.deltaTime * changeColorSpeed, currentColor.a);
			if(currentColor.b > targetColor.b)
			{
				currentColor.b = targetColor.b;
			}
		}
		
		if(currentColor.a > targetColor.a)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a - Time.deltaTime * changeColorSpeed);
			if(currentColor.a < targetColor.a)
			{
				currentColor.a = targetColor.a;
			}
		}
		else if(currentColor.a < targetColor.a)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a + Time.deltaTime * changeColorSpeed);
			if(currentColor.a > targetColor.a)
			{
				currentColor.a = targetColor.a;
			}
		}
		
		fliesSprite.SetColor(currentColor);
	}
	
	void ForceToTargetColor()
	{
		currentColor = targetColor;
		fliesSprite.SetColor(currentColor);
	}
}
