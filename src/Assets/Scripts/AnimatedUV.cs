using UnityEngine;

/// <summary>
/// Some prefabs include animations of UV rotations and translations, scaling, flashes, and so.
/// </summary>
public class AnimatedUV : VD_GraphicsComponent {
	
	/// <summary>
	/// Animation of UVs.
	/// </summary>
	protected Material animatedMaterial;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f ); //Rate of the animation on each axis
    string textureName = "_MainTex"; //The name under which the shader refers to the animated texture
	
	public int materialIndex = 0;
	
	public bool sharedMaterial = false;
	
	public bool moveAtCameraSpeed = false;
	
	/// <summary>
	/// Apply animation UV
	/// </summary>
	public bool ANIMATINGUV = false;
	
	/// <summary>
	/// Apply some negative or positive irregularity, regardless of the uvAnimationRate
	/// </summary>
	public bool irregulardisplacementx = false;
	
	/// <summary>
	/// Apply some negative or positive irregularity, regardless of the uvAnimationRate
	/// </summary>
	public bool irregulardisplacementy = false;
	
	/// <summary>
	/// What's the irregularity on the X axis?
	/// </summary>
	public float irregularityX = 0f;
	
	/// <summary>
	/// What's the irregularity on the Y axis?
	/// </summary>
	public float irregularityY = 0f;
	
	/// <summary>
	/// Animate rotation on the X axis
	/// </summary>
	public bool ROTATINGX = false;
	
	/// <summary>
	/// How fast in rotating on the X axis?
	/// </summary>
	public float speedRotX=1f;
	
	/// <summary>
	/// Min. angle on the X axis rotation animation.
	/// </summary>
	public float minAngle = 135f;
	
	/// <summary>
	/// Max. angle of the X axis rotation animation.
	/// </summary>
	public float maxAngle = 45f;
	
	/// <summary>
	/// Is the object rotating clockwise? (for Z axixs rotation)
	/// </summary>
	public bool up = true;
	
	/// <summary>
	/// The speed of the rotation in the Z axis
	/// </summary>
	public float speed = 1f;
	
	/// <summary>
	/// Is the object increasing its angle in the X axis rotation animation?
	/// </summary>
	private bool increasingAngleX = false;
	
	/// <summary>
	/// Apply the Z axis rotation animation
	/// </summary>
	public bool ROTATINGZ = false;
	
	/// <summary>
	/// Z axis rotation speed as a vector
	/// </summary>
	protected Vector3 rotZ;
	
	/// <summary>
	/// Apply scaling [some objects on caelis menu scale up and down]
	/// </summary>
	public bool SCALING = false;
	
	/// <summary>
	/// Initial scale
	/// </summary>
	public Vector3 initialScale;
	
	/// <summary>
	/// Target scale (when scaling up, when scaling down the m,agnitude will be = initialScale.x - targetScale)
	/// </summary>
	public float targetScale=0.5f;
	
	/// <summary>
	/// The scaling magnitude.
	/// </summary>
	public float scalingMagnitude = 0.999f;
	
	/// <summary>
	/// Is the object scaling up?
	/// </summary>
	public bool scalingUp = false;
	
	/// <summary>
	/// Is the object breathing?
	/// </summary>
	public bool breathing = true;
	
	/// <summary>
	/// Proof color.
	/// </summary>
	Color proofColor;
	
	/// <summary>
	/// Is the material getting their alpha eliminated?
	/// </summary>
	public bool ELIMINATEALPHA = false;
	
	/// <summary>
	/// Time to get totally transparent.
	/// </summary>
	public float timeToFade = 5f;
	
	/// <summary>
	/// Timeto fade tot.
	/// </summary>
	float timeToFadeTot;
	
	/// <summary>
	/// Is the material getting their alpha up from 0 to 1
	/// </summary>
	public bool GIVEALPHA = false;
	
	/// <summary>
	/// Time to reach the maximum alpha value
	/// </summary>
	public float timeToReach = 5f;
	float timeToReachTot;
	
	/// <summary>
	/// Set the material always to a given default alpha
	/// </summary>
	public bool SET_DEFAULT_ALPHA = false;
	
	/// <summary>
	/// The default alpha.
	/// </summary>
	public float defaultAlpha =0.5f;
	
	/// <summary>
	/// Apply alpha flashing
	/// </summary>
	public bool ALPHAFLASHING = false;
	
	/// <summary>
	/// The intensity of the alpha flashing.
	/// </summary>
	public float intensity = 0.05f;
	
	/// <summary>
	/// Time between flashes.
	/// </summary>
	public float timeBetweenFlashes = 1f;
	
	/// <summary>
	/// The initial time between flashes
	/// </summary>
	float timeBetweenFlashesInit;
	
	/// <summary>
	/// Does the flash has a propper time to go up and down? or is continuous
	/// </summary>
	public bool upAndDown = false;
	
	/// <summary>
	/// Is the flash going up?
	/// </summary>
	bool upFlash = false;
	
	/// <summary>
	/// Apply changes in the material color
	/// </summary>
	public bool COLORCHANGING = false;
	
	/// <summary>
	/// The max color value that can be achieved.
	/// </summary>
	public Color maxC;
	
	/// <summary>
	/// The minimum color value that can be achieved.
	/// </summary>
	public Color minC;
	
	/// <summary>
	/// The max alpha supression = minimum alpha
	/// </summary>
	public float maxAlphaSupression = 0.5f;
	
	/// <summary>
	/// Does the color changes have a propper time to go up and down? or is it continuous?
	/// </summary>
	public bool upAndDownColors = false;
	
	/// <summary>
	/// The changing intensity.
	/// </summary>
	public float changingIntensity = 0f;
	
	/// <summary>
	/// Change the color from R channel?
	/// </summary>
	public bool changeR = true;
	
	/// <summary>
	/// Change the color from G channel?
	/// </summary>
	public bool changeG = true;
	/// <summary>
	/// Change the color from B channel?
	/// </summary>
	public bool changeB = true;
	
	/// <summary>
	/// Apply a static color to that meterial
	/// </summary>
	public bool SETCOLOR = false;
	
	/// <summary>
	/// The color to set.
	/// </summary>
	public Color colorToSet;
	
	/// <summary>
	/// Do you want to override the set color on next frame (then set to false)- avoids annoying rendering artifacts
	/// </summary>
	public bool setColorOnlyFirstFrame = false;
	
	/// <summary>
	/// The UV offset.
	/// </summary>
	Vector2 uvOffset = Vector2.zero;
	
	/// <summary>
	/// The init UV offset.
	/// </summary>
	Vector2 initUVOffset = Vector2.zero;
	
	/// <summary>
	/// The initial rotation.
	/// </summary>
	Quaternion initialRotation;
	
	/// <summary>
	/// The game camera. [used for objects that move at the speed of the camera]
	/// </summary>
	VD_GameCamera gameCamera;
	
	public float initialAlpha = 0.5f;
	
	public bool resetRotation = true;
	
	public float minFrameRateToUpdate = 0.1f;
	
	/// <summary>
	/// Is the object intialized?
	/// </summary>
	bool isInitialized = false;
	
	public bool SET_INITIAL_ALPHA = false;
	
	public override void Initialize() {
		
		gameCamera = GameObject.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		base.Initialize();
		
		if (up) {
			rotZ = new Vector3 (0, 0, 1f);
		}
		else {
			rotZ = new Vector3 (0, 0, -1f);
		}
		
		initialScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
		
		if (SCALING) targetScale = initialScale.x * targetScale;
		
		timeToFadeTot = timeToFade;
		timeToReachTot = timeToReach;
		
		timeBetweenFlashesInit = timeBetweenFlashes;
		
		isInitialized = true;
		
		if (sharedMaterial == true) {
			animatedMaterial = renderer.sharedMaterials[materialIndex];
		}
		else {
			animatedMaterial = renderer.materials[materialIndex];
		}
		
		if (ROTATINGX) {
			increasingAngleX = true;
			transform.rotation = Quaternion.Euler (new Vector3 (minAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
			
		}
		if (SET_DEFAULT_ALPHA) {
			
			proofColor = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(proofColor.r, proofColor.g, proofColor.b, defaultAlpha));
			
		}
		
		if (SET_INITIAL_ALPHA) {
			
			proofColor = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(proofColor.r, proofColor.g, proofColor.b, initialAlpha));
		}
		
		if (ANIMATINGUV) {
			
			initUVOffset = animatedMaterial.GetTextureOffset("_MainTex");
			
		}
		
		initialRotation = transform.rotation;
		
	}
	
	public override void Reset() {
		
		base.Reset();
		
		if (resetRotation) transform.rotation = initialRotation;
			
		if (gameCamera == null) gameCamera = GameObject.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		if (moveAtCameraSpeed) transform.position = new Vector3(gameCamera.transform.position.x, transform.position.y, transform.position.z);
		
	}


	/// <summary>
	/// Since animations are done in the Update method, moveAtCameraSpeed has to be done at LateUpdate method BUT do not allowed mored than 
	/// two frames at level load! already at the start of level load.
	/// </summary>
	public void LateUpdate() {
		
		if (IsPaused() || !isInitialized) return;
		
		if (Time.frameCount > 3 && moveAtCameraSpeed) transform.position = new Vector3(gameCamera.transform.position.x, transform.position.y, transform.position.z);	
		
	}
	
	public void SetAlpha(float val) {
		
		if (animatedMaterial != null) {
			proofColor = animatedMaterial.GetColor("_Color");
			
			proofColor.a = val;
			animatedMaterial.SetColor("_Color", proofColor);
		}
	}
	
	public void Update() {
		
		if (IsPaused() || !isInitialized) return;
		
		Color c = Color.white;
		
		if (ELIMINATEALPHA || GIVEALPHA || ALPHAFLASHING || COLORCHANGING || SETCOLOR) {
			
			c = animatedMaterial.GetColor("_Color");
			 
			animatedMaterial.SetColor("_Color", c);
		}
		
		if (ANIMATINGUV) {
			
				if (irregulardisplacementy == false && irregulardisplacementx == false) {
			
					uvOffset -= (uvAnimationRate * Time.deltaTime);
				}
				else {
					if (irregulardisplacementx == true) {
						if (Time.realtimeSinceStartup % 2 == 0) {
							
							uvOffset -= (uvAnimationRate * Time.deltaTime);
						}
						else {
							uvOffset.x -= irregularityX * Time.deltaTime;
							uvOffset.y -=  uvAnimationRate.y * Time.deltaTime;
						}
					}
					else {
						if (Time.realtimeSinceStartup % 2 == 0) {
							
							uvOffset -= (uvAnimationRate * Time.deltaTime);
						}
						else {
							uvOffset.x -= uvAnimationRate.x * Time.deltaTime;
							uvOffset.y -=  irregularityY * Time.deltaTime;
						}
					}
				}
				
			if (renderer.enabled) {
				
					if(uvAnimationRate.x==0)
	            	{
	                	uvOffset = new Vector2( initUVOffset.x, uvOffset.y );
	            	}
	            	if(uvAnimationRate.y==0)
	            	{
	                	uvOffset = new Vector2( uvOffset.x, initUVOffset.y );
	            	}
	            	
					animatedMaterial.SetTextureOffset(textureName, uvOffset);
					
			}
			
			if (uvOffset.x <= -1) {
				uvOffset.x = uvOffset.x + 1;
				
				if (uvOffset.x < -50) uvOffset.x = uvOffset.x + 50;
				
			}
			
			if (uvOffset.y <= -1) {
				uvOffset.y = uvOffset.y + 1;
				
				if (uvOffset.y < -50) uvOffset.y = uvOffset.y + 50;
				
			}
			if (uvOffset.x >= 1) {
				uvOffset.x = uvOffset.x - 1;
				
				if (uvOffset.x > 50) uvOffset.x = uvOffset.x - 50;
				
			}
			
			if (uvOffset.y >= 1) {
				uvOffset.y = uvOffset.y - 1;
				
				if (uvOffset.y > 50) uvOffset.y = uvOffset.y - 50;
				
				
			}
			
		}

		if (ROTATINGX) {
			
			if (increasingAngleX == true) {
				transform.rotation = Quaternion.Euler (new Vector3 (transform.rotation.eulerAngles.x + speedRotX * Time.deltaTime, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
				
				if (transform.rotation.eulerAngles.x > maxAngle || transform.rotation.eulerAngles.x < minAngle) {
					transform.rotation = Quaternion.Euler (new Vector3 (maxAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
					increasingAngleX = false;
				}
			}
			
			else {
				
				transform.rotation = Quaternion.Euler (new Vector3 (transform.rotation.eulerAngles.x - speedRotX * Time.deltaTime, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
				
				if (transform.rotation.eulerAngles.x < minAngle || transform.rotation.eulerAngles.x > maxAngle) {
					transform.rotation = Quaternion.Euler (new Vector3 (minAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
					increasingAngleX = true;
				}
				
			}
			
		}
		
		if (ROTATINGZ) {
			transform.Rotate(rotZ * Time.deltaTime * speed);
		}
		
		if (SCALING) {
			
			if (scalingUp == true) {
			
				transform.localScale = transform.localScale + transform.localScale * Time.deltaTime * scalingMagnitude / 5;
				
				
			
				if (transform.localScale.x >= (initialScale.x * 2 - targetScale)) {
					scalingUp = false;
				
					transform.localScale = new Vector3(initialScale.x * 2 - targetScale, initialScale.x * 2 - targetScale, initialScale.x * 2 - targetScale);
				}
			
			}
			
			else if (scalingUp == false) {
			
			
				transform.localScale = transform.localScale - transform.localScale * Time.deltaTime * scalingMagnitude / 5;
			
				if (transform.localScale.x <= targetScale) {
					scalingUp = true;
				
					transform.localScale = new Vector3(targetScale, targetScale, targetScale);
				}
			
			}
		
		}
		
		if (ELIMINATEALPHA && timeToFade > 0) {
			
			c = animatedMaterial.GetColor("_Color");
			
			timeToFade -= Time.deltaTime;
			
			c.a = timeToFade / timeToFadeTot;
			
			animatedMaterial.SetColor("_Color", c);
			
		}
		
		if (!ELIMINATEALPHA && timeToFade < 0) { 
			
			timeToFade = timeToFadeTot;
			
		}
		
		if (GIVEALPHA) {
			
			if (timeToReach > 0) {
			
				c = animatedMaterial.GetColor("_Color");
				
				timeToReach -= Time.deltaTime;
				
				c.a = ((timeToReachTot - timeToReach) / timeToReachTot);
				
				animatedMaterial.SetColor("_Color", c);
			}
			else {
				GIVEALPHA = false;
				timeToReach = timeToReachTot;
			}
			
		}
		
		if (!GIVEALPHA && timeToReach < 0) {
		
			timeToReach = timeToReachTot;
		
		}
		
		if(SET_DEFAULT_ALPHA) {
			
			c = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(c.r, c.g, c.b, defaultAlpha));
			
		}
		
		if (ALPHAFLASHING) {
			
			c = animatedMaterial.GetColor("_Color");
			
			timeBetweenFlashes -= Time.deltaTime;
			
			if (timeBetweenFlashes <= 0) { 
			
				if (!upAndDown) {
					
					c.a += UnityEngine.Random.Range(-intensity, intensity);
					
					if (c.a < maxAlphaSupression) c.a = maxAlphaSupression;
					if (c.a > 1) c.a = 1;
					
					 
				}
				else {
					
					if (upFlash == true) {
						
						c.a += intensity;
						
						if (c.a > 1) {
							c.a = 1;
							upFlash = false;
						}
						
					}
					else {
						
						c.a -= intensity;
						if (c.a < maxAlphaSupression) {
							c.a = maxAlphaSupression;
							upFlash = true;
						}
						
					}
					
				}
				
				animatedMaterial.SetColor("_Color", c);
				
				timeBetweenFlashes = timeBetweenFlashesInit;
				
			}
			
		}
		
		if (COLORCHANGING) {
			
			if (!upAndDownColors) {
					
				if (changeR)  {
					c.r += UnityEngine.Random.Range(-changingIntensity, changingIntensity);
					
					if (c.r > maxC.r) c.r = maxC.r;
					if (c.r < minC.r) c.r = minC.r;
					
				}
				
				if (changeG) { 
				
					c.g += UnityEngine.Random.Range(-changingIntensity, changingIntensity);
					
					if (c.g > maxC.g) c.g = maxC.g;
					if (c.g < minC.g) c.g = minC.g;
				
				}
				if (changeB) {
				
					c.b += UnityEngine.Random.Range(-changingIntensity, changingIntensity);
					
					if (c.b > maxC.b) c.b = maxC.b;
					if (c.b < minC.b) c.b = minC.b;
				
				}
			}
			
			animatedMaterial.SetColor("_Color", c);
			
		}
		
		if (SETCOLOR) {
			
				animatedMaterial.SetColor("_Color", colorToSet);
			
			if (setColorOnlyFirstFrame == true) SETCOLOR = false;
			
		}
		
	}
	
}
