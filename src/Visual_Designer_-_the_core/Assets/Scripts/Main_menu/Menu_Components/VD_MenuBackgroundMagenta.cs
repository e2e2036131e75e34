/*
 * Scrolls two tiled texture layers of a menu background and flickers a tint over them in timed
 * sparks. Reset draws random per-layer speeds and sets the tiling, then each UpdateState call
 * advances the texture offsets and then the spark color, in that order. Both steps ask the brush
 * manager each update whether magenta has been painted. Once it has, the speeds stop drifting, a
 * speed multiplier eases toward magentaSpeedFactor, and the sparks give way to a sine-driven glow.
 * Initialize must run before Reset because Reset already reads brushManager.
 */
using UnityEngine;

public class VD_MenuBackgroundMagenta : VD_MenuBackground {

	// current texture offsets
	private Vector2 currentOffset1 = Vector2.zero;
	private Vector2 currentOffset2 = Vector2.zero;
	// current spark time
	private float currentSparkTime = 0f;
	// current time of spark/non spark
	private float currentTime = 0f;
	/// <summary>
	/// True during a spark and false during the pause between sparks; currentTime counts seconds
	/// within whichever phase is active.
	/// </summary>
	private bool sparking = false;
	// private speeds
	private float currentMoveSpeed1X;
	private float currentMoveSpeed1Y;
	private float currentMoveSpeed2X;
	private float currentMoveSpeed2Y;

	// acceleration
	private float targetMagentaFactor;
	/// <summary>
	/// Multiplies both layers' scroll speed and moves toward targetMagentaFactor (1 or
	/// magentaSpeedFactor) at magentaTransitionSpeed per second rather than jumping there.
	/// </summary>
	private float currentMagentaFactor;

	// reference to brushManager to know if we have painted magenta or not
	private VD_BrushManager brushManager;

	/// <summary>
	/// Each drift step changes a speed by at most half this fraction, since (0.5 - Random.value)
	/// lies in [-0.5, 0.5]: a speed of 0.1 moves by at most ±0.0005 per update.
	/// </summary>
	public float moveSpeedVariancePerc = 0.01f;
	public float sparkTime = 0.2f;
	public float nonSparkTime = 1f;
	public float sparkTimeVariance = 0.1f;
	public float nonSparkTimeVariance = 0.5f;
	public float randomSparkAmount = 0.05f;
	public float cyclicSparkAmount = 0.05f;
	public float cyclicFadeInTimePerc = 0.2f;
	/// <summary>
	/// Chance, checked on every update of a spark, that the spark restarts with a fresh duration.
	/// </summary>
	public float resparkChance = 0.01f;
	public float initSpeed = 0.1f;
	public float maxSpeed = 100f;
	public float minSpeed = 0.05f;
	public float magentaSpeedFactor = 3f;
	public float zPosition = -7f;
	public float magentaTransitionSpeed = 2f;
	public float tiling1 = 6f;
	public float tiling2 = 8f;
	public Color colorBase = Color.black;
	public Color maxColor = new Color(0.3176f, 0f, 0.6666f, 1f);
	public bool restrictMovementToNegX = false;
	/// <summary>
	/// Chooses whether the spark intensity adds maxColor to colorBase or subtracts it.
	/// </summary>
	public ColorMode maxColorMode = ColorMode.Add;

	public override void Initialize() {
		base.Initialize();
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
	}

	public override void Reset() {
		base.Reset();

		// reset target magenta factor
		targetMagentaFactor = 1f;
		currentMagentaFactor = 1f;

		sparking = false;
		currentTime = 0f;
		// With the defaults, a spark lasts between 0.2 and 0.3 seconds.
		currentSparkTime = sparkTime + Random.value * sparkTimeVariance;

		// init offset
		currentOffset1 = Vector2.zero;
		currentOffset2 = Vector2.zero;

		// set tilling
		renderer.material.SetTextureScale("_MainTex", new Vector2(tiling1, tiling1));
		renderer.material.SetTextureScale("_MainTex2", new Vector2(tiling2, tiling2));

		// init random speeds
		if (!restrictMovementToNegX) {
			// Each component is uniform in [-initSpeed, initSpeed]; for example, Random.value 0.75
			// with initSpeed 0.1 gives 0.05.
			currentMoveSpeed1X = (-1f + 2f * Random.value) * initSpeed;
			currentMoveSpeed1Y = (-1f + 2f * Random.value) * initSpeed;
			currentMoveSpeed2X = (-1f + 2f * Random.value) * initSpeed;
			currentMoveSpeed2Y = (-1f + 2f * Random.value) * initSpeed;
		}
		else { // restrict just to go to the left
			// Only the X speeds are drawn here, in [0, initSpeed], and the Y speeds stay zero.
			currentMoveSpeed1X = 1f * Random.value * initSpeed;
			currentMoveSpeed1Y = 0f;
			currentMoveSpeed2X = 1f * Random.value * initSpeed;
			currentMoveSpeed2Y = 0f;
		}

		// apply initial tex offset
		UpdateTextureOffset();
	}

	protected override LogicState UpdateState () {
		UpdateTextureOffset();
		UpdateSparking();
		return currentState;
	}

	// correct speed so we don't surpass a certain speed
	private float CorrectSpeed(float s) {
		// Clamps to [-maxSpeed, maxSpeed], then pushes any nonzero magnitude below minSpeed out to
		// ±minSpeed with its sign kept: 0.01 becomes 0.05 and -0.02 becomes -0.05. An exact zero
		// stays zero.
		s = Mathf.Min(maxSpeed, s);
		s = Mathf.Max(-maxSpeed, s);
		
		// MIN speed code
		if (Mathf.Abs(s) < minSpeed) {
			if (s < 0f) {
				s = -minSpeed;
			}
			else if (s > 0f) {
				s = minSpeed;
			}
		}
		
		return s;
	}

	// updates speed
	private void UpdateTextureOffset() {
		// speed up if we've painted in magenta
		if (brushManager.HasPaintedOnMagenta()) {
			targetMagentaFactor = magentaSpeedFactor;
		}
		else {
			targetMagentaFactor = 1f;
		}

		// acceleration
		if (currentMagentaFactor != targetMagentaFactor) {
			if (currentMagentaFactor < targetMagentaFactor) {
				currentMagentaFactor += Time.deltaTime * magentaTransitionSpeed;
				// correct
				if (currentMagentaFactor >= targetMagentaFactor) {
					currentMagentaFactor = targetMagentaFactor;
				}
			}
			else if (currentMagentaFactor > targetMagentaFactor) {
				currentMagentaFactor -= Time.deltaTime * magentaTransitionSpeed;
				// correct
				if (currentMagentaFactor <= targetMagentaFactor) {
					currentMagentaFactor = targetMagentaFactor;
				}
			}
		}

		// update speeds
		if (!brushManager.HasPaintedOnMagenta()) {
			if (!restrictMovementToNegX) {
				currentMoveSpeed1X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
				currentMoveSpeed1Y = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1Y * moveSpeedVariancePerc + currentMoveSpeed1Y);
				currentMoveSpeed2X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
				currentMoveSpeed2Y = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2Y * moveSpeedVariancePerc + currentMoveSpeed2Y);
			}
			else {
				currentMoveSpeed1X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
				currentMoveSpeed1Y = 0f;
				currentMoveSpeed2X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
				currentMoveSpeed2Y = 0f;
			}
		}

		// apply to textures
		renderer.material.SetTextureOffset("_MainTex", currentOffset1);
		// update currentOffset
		currentOffset1 = new Vector2(currentOffset1.x + Time.deltaTime * currentMoveSpeed1X * currentMagentaFactor, currentOffset1.y + Time.deltaTime * currentMoveSpeed1Y * currentMagentaFactor);
		if (currentOffset1.x > 1f) {
			currentOffset1 = new Vector2(currentOffset1.x - 1f, currentOffset1.y);
		} else if (currentOffset1.x < 1f) {
			currentOffset1 = new Vector2(currentOffset1.x + 1f, currentOffset1.y);
		}
		if (currentOffset1.y > 1f) {
			currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y - 1f);
		} else if (currentOffset1.y < 1f) {
			currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y + 1f);
		}
		
		renderer.material.SetTextureOffset("_MainTex2", currentOffset2);
		// update currentOffset
		currentOffset2 = new Vector2(currentOffset2.x + Time.deltaTime * currentMoveSpeed2X * currentMagentaFactor, currentOffset2.y + Time.deltaTime * currentMoveSpeed2Y * currentMagentaFactor);
		if (currentOffset2.x > 1f) {
			currentOffset2 = new Vector2(currentOffset2.x - 1f, currentOffset2.y);
		} else if (currentOffset2.x < 1f) {
			currentOffset2 = new Vector2(currentOffset2.x + 1f, currentOffset2.y);
		}
		if (currentOffset2.y > 1f) {
			currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y - 1f);
		} else if (currentOffset2.y < 1f) {
			currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y + 1f);
		}
	}

	private void UpdateSparking() {
		// The timer advances in every branch, including after magenta has been painted.
		currentTime += Time.deltaTime;

		// only if we haven't restored
		if (!brushManager.HasPaintedOnMagenta()) {
			if (sparking) {
				float addColorPerc;
				// Fraction of the spark still remaining: at 0.05 s into a 0.25 s spark, perc is
				// 0.8.
				float perc = Mathf.Abs(currentSparkTime-currentTime)/currentSparkTime;
				// fase de aparición
				if (currentTime < cyclicFadeInTimePerc * currentSparkTime) {
					float localPerc = Mathf.Abs(cyclicFadeInTimePerc * currentSparkTime - currentTime) / cyclicFadeInTimePerc * currentSparkTime;
					addColorPerc = localPerc * cyclicSparkAmount + Random.value * randomSparkAmount;
				}
				// fase cíclica
				else {
					// fase de desaparición
					addColorPerc = (1-perc) * cyclicSparkAmount + Random.value * randomSparkAmount;
				}
				
				// Scales the intensity by the remaining fraction, so the flash dims as the spark
				// nears its end.
				if (currentSparkTime > 0f) {
					addColorPerc *= perc;
				}
				
				SetLightingColor(addColorPerc);
				
				// Check chance of respark
				if (Random.value < resparkChance) {
					sparking = true;
					currentTime = 0f;
					currentSparkTime = sparkTime + Random.value * sparkTimeVariance;
				}
				else if (currentTime >= currentSparkTime) {
					sparking = false;
					currentTime = 0f;
					SetBaseColor();
				}
			}
			else {
				// just in case we disabled it
				SetBaseColor();
				
				// current spark time
				if (currentTime >= nonSparkTime + Random.value * nonSparkTimeVariance) {
					sparking = true;
					currentSparkTime = sparkTime + Random.value * sparkTimeVariance;
					currentTime = 0f;
				}
			}
		}
		else { // has painted on magenta
			// The glow follows sin(Time.time), with a period of about 6.28 seconds and amplitude
			// cyclicSparkAmount, plus noise; negative sine values push the color the other way.
			float addColorPerc = Mathf.Sin(Time.time) * cyclicSparkAmount + Random.value * randomSparkAmount;
			SetLightingColor(addColorPerc);
		}
	}

	private void SetBaseColor() {
		// Alpha is forced to 1.
		renderer.material.SetColor("_BackgroundAddColor", new Color(colorBase.r, colorBase.g, colorBase.b, 1f));
	}

	// updates the lighting color
	private void SetLightingColor(float addColorPerc) {
		// Each channel is colorBase ± maxColor × addColorPerc; in Add mode with a black base and
		// 0.1, the result is (0.0318, 0, 0.0667). ColorMode values other than these two leave the
		// color unchanged.
		if (maxColorMode == ColorMode.Add) {
			renderer.material.SetColor("_BackgroundAddColor", new Color(colorBase.r + maxColor.r * addColorPerc, colorBase.g + maxColor.g * addColorPerc, colorBase.b + maxColor.b * addColorPerc, 1f));
		}
		else if (maxColorMode == ColorMode.Subtract) {
			renderer.material.SetColor("_BackgroundAddColor", new Color(colorBase.r - maxColor.r * addColorPerc, colorBase.g - maxColor.g * addColorPerc, colorBase.b - maxColor.b * addColorPerc, 1f));
		}
	}
}
