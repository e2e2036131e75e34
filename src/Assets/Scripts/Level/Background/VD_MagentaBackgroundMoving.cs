/*
 * Animates a two-layer scrolling texture and a flickering tint on one material. Each frame,
 * UpdateTextureOffset scrolls _MainTex and _MainTex2 at their own speeds. The speeds drift at
 * random while the brush manager reports no magenta painting and freeze while it does. A
 * multiplier that eases toward magentaSpeedFactor during painting scales the scrolling.
 * UpdateSparking then alternates quiet spells at colorBase with short sparks that add or subtract
 * maxColor. The speed fields and currentSparkTime are static, so every instance shares and updates
 * the same values. Reset must run before updates, because it seeds the speeds, timers and tiling.
 */
using System;
using UnityEngine;


[Serializable]
public enum ColorMode { Add, Subtract }

public class VD_MagentaBackgroundMoving : VD_Logic
{
	Vector2 currentOffset1;
	Vector2 currentOffset2;
	
	static float currentMoveSpeed1X;
	static float currentMoveSpeed1Y;
	static float currentMoveSpeed2X;
	static float currentMoveSpeed2Y;
	static float currentSparkTime;
	float currentTime;
	bool sparking;
	
	/// <summary>
	/// Fraction by which each speed may drift per frame. With 0.01, each frame multiplies a speed
	/// by a factor between 0.995 and 1.005.
	/// </summary>
	public float moveSpeedVariancePerc = 0.01f;
	
	public float sparkTime = 0.2f;
	public float nonSparkTime = 1.0f;
	public float sparkTimeVariance = 0.1f;
	public float nonSparkTimeVariance = 0.5f;
	public float randomSparkAmount = 0.05f;
	public float cyclicSparkAmount = 0.05f;
	public float cyclicFadeInTimePerc = 0.2f; // the percentage of the spark time which will be used to raise the strength of the cyclicSparkAmount
	public float resparkChance = 0.01f;
	
	public bool restrictMovementToNegX = false; // if true, it will only move to negative X
	
	public float initSpeed = 0.1f;
	public float maxSpeed = 100.0f;
	public float minSpeed = 0.05f;
	
	public Color colorBase = Color.black;
	public Color maxColor = new Color (0.3176f, 0f, 0.6666f);
	public ColorMode maxColorMode = ColorMode.Add;
	
	public float magentaSpeedFactor = 3.0f;
	/// <summary>
	/// The scroll multiplier eases from currentMagentaFactor toward targetMagentaFactor at
	/// magentaTransitionSpeed per second. Going from 1 to 3 at speed 2 takes one second.
	/// </summary>
	float targetMagentaFactor;
	float currentMagentaFactor;
	
	VD_BrushManager brushManager;
	
	public float zPosition = -7.0f;
	
	public float magentaTransitionSpeed = 2.0f;
	
	public float tiling1 = 6.0f;
	public float tiling2 = 8.0f;
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		brushManager = FindObjectOfType (typeof(VD_BrushManager)) as VD_BrushManager;
		
		// always at same Z
		transform.position = new Vector3 (transform.position.x, transform.position.y, zPosition);
	}
	
	public override void Reset ()
	{
		base.Reset ();
		
		targetMagentaFactor = 1.0f;
		currentMagentaFactor = 1.0f;
		sparking = false;
		currentTime = 0.0f;
		currentSparkTime = sparkTime + UnityEngine.Random.value*sparkTimeVariance;
		
		currentOffset1 = Vector2.zero;
		currentOffset2 = Vector2.zero;
		renderer.material.SetTextureScale ("_MainTex", new Vector2(tiling1, tiling1));
		renderer.material.SetTextureScale ("_MainTex2", new Vector2(tiling2, tiling2));
		
		if(!restrictMovementToNegX) {
			// Each speed is uniform in [-initSpeed, initSpeed]. With initSpeed 0.1, a Random.value
			// of 0.75 gives (-1 + 1.5) * 0.1 = 0.05.
			currentMoveSpeed1X = (-1.0f+2.0f*UnityEngine.Random.value)*initSpeed;
			currentMoveSpeed1Y = (-1.0f+2.0f*UnityEngine.Random.value)*initSpeed;
			currentMoveSpeed2X = (-1.0f+2.0f*UnityEngine.Random.value)*initSpeed;
			currentMoveSpeed2Y = (-1.0f+2.0f*UnityEngine.Random.value)*initSpeed;
		} else {
			// In restricted mode the X speeds lie in [0, initSpeed] and the Y speeds are zero.
			currentMoveSpeed1X = 1.0f*UnityEngine.Random.value*initSpeed;
			currentMoveSpeed1Y = 0.0f;
			currentMoveSpeed2X = 1.0f*UnityEngine.Random.value*initSpeed;
			currentMoveSpeed2Y = 0.0f;
		}
		
		
		UpdateTextureOffset ();
	}
	
	protected override LogicState UpdateState ()
	{
		UpdateTextureOffset ();
		UpdateSparking ();
		
		return currentState;
	}
	
	/// <summary>
	/// Clamps a speed to [-maxSpeed, maxSpeed] and pushes any nonzero magnitude below minSpeed out
	/// to minSpeed, keeping its sign. With the defaults, 150 becomes 100, 0.02 becomes 0.05 and
	/// -0.01 becomes -0.05. Exactly 0 stays 0, and since the drift is multiplicative it never moves
	/// again.
	/// </summary>
	float CorrectSpeed (float s)
	{
		s = Mathf.Min (maxSpeed, s);
		s = Mathf.Max (-maxSpeed, s);
		if (Mathf.Abs (s) < minSpeed) {
			if (s < 0.0f) {
				s = -minSpeed;
			} else if (s > 0.0f) {
				s = minSpeed;
			}
		}
		return s;
	}
	
	void UpdateTextureOffset ()
	{
		// The target is picked every frame, so it falls back toward 1 as soon as painting stops.
		if (brushManager.HasPaintedOnMagenta ()) {
			targetMagentaFactor = magentaSpeedFactor;
		} else {
			targetMagentaFactor = 1.0f;
		}
		if (currentMagentaFactor != targetMagentaFactor) {
			if (currentMagentaFactor < targetMagentaFactor) {
				currentMagentaFactor += Time.deltaTime * magentaTransitionSpeed;
				if (currentMagentaFactor >= targetMagentaFactor) {
					currentMagentaFactor = targetMagentaFactor;
				}
			} else if (currentMagentaFactor > targetMagentaFactor) {
				currentMagentaFactor -= Time.deltaTime * magentaTransitionSpeed;
				if (currentMagentaFactor <= targetMagentaFactor) {
					currentMagentaFactor = targetMagentaFactor;
				}
			}
		}
		
		// Speeds drift only while nothing is painted on magenta. During painting they keep their
		// last value and only the multiplier changes.
		if (!brushManager.HasPaintedOnMagenta ()) {
			if(!restrictMovementToNegX) {
				currentMoveSpeed1X =  CorrectSpeed((0.5f-UnityEngine.Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
				currentMoveSpeed1Y =  CorrectSpeed((0.5f-UnityEngine.Random.value) * currentMoveSpeed1Y * moveSpeedVariancePerc + currentMoveSpeed1Y);
				currentMoveSpeed2X =  CorrectSpeed((0.5f-UnityEngine.Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
				currentMoveSpeed2Y =  CorrectSpeed((0.5f-UnityEngine.Random.value) * currentMoveSpeed2Y * moveSpeedVariancePerc + currentMoveSpeed2Y);
			} else {
				currentMoveSpeed1X =  CorrectSpeed((0.5f-UnityEngine.Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
				currentMoveSpeed1Y =  0.0f;
				currentMoveSpeed2X =  CorrectSpeed((0.5f-UnityEngine.Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
				currentMoveSpeed2Y =  0.0f;
			}
		}
		
		// The offset applied here was computed on the previous call; the new value is only written
		// next frame.
		renderer.material.SetTextureOffset ("_MainTex", currentOffset1);
		currentOffset1 = new Vector2(currentOffset1.x + Time.deltaTime * currentMoveSpeed1X * currentMagentaFactor, currentOffset1.y + Time.deltaTime * currentMoveSpeed1Y * currentMagentaFactor);
		if(currentOffset1.x > 1.0f) {
			currentOffset1 = new Vector2(currentOffset1.x-1.0f, currentOffset1.y);
		} else if(currentOffset1.x < 1.0f) {
			currentOffset1 = new Vector2(currentOffset1.x+1.0f, currentOffset1.y);
		}
		if(currentOffset1.y > 1.0f) {
			currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y-1.0f);
		} else if(currentOffset1.y < 1.0f) {
			currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y+1.0f);
		}
		renderer.material.SetTextureOffset ("_MainTex2", currentOffset2);
		currentOffset2 = new Vector2(currentOffset2.x + Time.deltaTime * currentMoveSpeed2X * currentMagentaFactor, currentOffset2.y + Time.deltaTime * currentMoveSpeed2Y * currentMagentaFactor);
		if(currentOffset2.x > 1.0f) {
			currentOffset2 = new Vector2(currentOffset2.x-1.0f, currentOffset2.y);
		} else if(currentOffset2.x < 1.0f) {
			currentOffset2 = new Vector2(currentOffset2.x+1.0f, currentOffset2.y);
		}
		if(currentOffset2.y > 1.0f) {
			currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y-1.0f);
		} else if(currentOffset2.y < 1.0f) {
			currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y+1.0f);
		}
		
	}
	
	/// <summary>
	/// Drives the tint. While no magenta painting is reported, it alternates a quiet phase at
	/// colorBase with a spark phase. While painting, it pulses all the time with a sine of game
	/// time plus random noise.
	/// </summary>
	void UpdateSparking ()
	{
		currentTime += Time.deltaTime;
		if (!brushManager.HasPaintedOnMagenta ()) {
			if (sparking) {
				// Fraction of the spark still left to run, falling from 1 to 0. With
				// currentSparkTime 0.25 and currentTime 0.1 it is 0.6.
				float remainingSparkPerc = Mathf.Abs(currentSparkTime-currentTime)/currentSparkTime;
				float addColorPerc;
				if(currentTime < cyclicFadeInTimePerc * currentSparkTime) {
					float fadeInRemainingPerc = Mathf.Abs(cyclicFadeInTimePerc * currentSparkTime-currentTime)/cyclicFadeInTimePerc * currentSparkTime;
					addColorPerc = fadeInRemainingPerc * cyclicSparkAmount + UnityEngine.Random.value * randomSparkAmount;
				} else {
					addColorPerc = (1.0f-remainingSparkPerc) * cyclicSparkAmount + UnityEngine.Random.value * randomSparkAmount;
				}
				
				if(currentSparkTime > 0.0f) {
					// Scaling by the remaining fraction fades the spark out toward its end. At the
					// halfway point, the term after the fade-in becomes (0.5 * cyclicSparkAmount +
					// noise) * 0.5.
					addColorPerc *= remainingSparkPerc;
				}
				SetLightingColor (addColorPerc);
				// On each frame of a spark there is a resparkChance of restarting it with a new
				// duration, so sparks can chain.
				if (UnityEngine.Random.value < resparkChance) {
					sparking = true;
					currentTime = 0.0f;
					currentSparkTime = sparkTime + UnityEngine.Random.value * sparkTimeVariance;
				} else if (currentTime >= currentSparkTime) {
					sparking = false;
					currentTime = 0.0f;
					
					SetBaseColor ();
				}
			} else {
				SetBaseColor ();
				// The quiet-phase threshold draws a new random value every frame, not once per
				// phase.
				if (currentTime >= nonSparkTime + UnityEngine.Random.value * nonSparkTimeVariance) {
					sparking = true;
					currentSparkTime = sparkTime + UnityEngine.Random.value * sparkTimeVariance;
					currentTime = 0.0f;
				}
			}
		} else {
			float addColorPerc = Mathf.Sin (Time.time) * cyclicSparkAmount + UnityEngine.Random.value * randomSparkAmount;
			SetLightingColor(addColorPerc);
		}

	}
	
	void SetBaseColor ()
	{
		renderer.material.SetColor ("_BackgroundAddColor", new Color (colorBase.r, colorBase.g, colorBase.b, 1.0f));
	}
	
	/// <summary>
	/// Tints by maxColor scaled by addColorPerc, added to or subtracted from colorBase. With the
	/// defaults and 0.05, Add gives (0.0159, 0, 0.0333).
	/// </summary>
	void SetLightingColor (float addColorPerc)
	{
		if (maxColorMode == ColorMode.Add) {
			renderer.material.SetColor ("_BackgroundAddColor", new Color (colorBase.r + maxColor.r * addColorPerc, colorBase.g + maxColor.g * addColorPerc, colorBase.b + maxColor.b * addColorPerc, 1.0f));
		} else if (maxColorMode == ColorMode.Subtract) {
			renderer.material.SetColor ("_BackgroundAddColor", new Color (colorBase.r - maxColor.r * addColorPerc, colorBase.g - maxColor.g * addColorPerc, colorBase.b - maxColor.b * addColorPerc, 1.0f));
		}
	}
}
