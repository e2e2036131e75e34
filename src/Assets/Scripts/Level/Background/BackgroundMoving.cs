using UnityEngine;


/// <summary>
/// Parallax layer. Each frame, x is rebuilt from initPos plus the camera position times a factor
/// picked by the z band. Layers in front (negative z) move against the camera. Layers behind follow
/// it.
/// </summary>
public class BackgroundMoving : VD_Logic
{
	
	public float Speed;
	public bool debugging = false;
	
	Vector3 initPos;
	
	/// <summary>
	/// Only the serialized fields are shown. MoveBackground applies no bound.
	/// </summary>
	public Vector2 rightBounds; // maximum bounds where it can go - first x at z0, second x at z6.5
	public Vector2 leftBounds; // minimum bounds where it can go - first x at z0, second x at z6.5
	
	public bool yDisplacement = false;
	
	VD_ScreenManager screenManager;
	
	VD_GameCamera gameCamera;
	
	public VD_ParticleSmoke sonLateUpdate; // lo usamos para que el humo se mueva a la vez que el fondo
	
	public float MoveOffset = 1.0f;
	
	public override void Initialize ()
	{
		base.Initialize ();
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		
		initPos = transform.position;		
		
		// SITUAMOS EL CENTRO DE LA TEXTURA:
		
		//100			//300
		// |	--0--	| <-- centro de la pantalla
		
		// en este caso el fondo se movería hacia la derecha (1)  pues teniendo el centro de la textura situado en el centro del fondo scaleado
		// cuando movamos el fondo un 100% de lo que se desplaza la cámara habríamos de movernos sólo 100 unidades a la derecha, cuando todavía nos queda el lado
		// derecho por cubrir.
		// Entonces lo que hacemos es lo siguiente:
		// 1) Calculamos donde caería el centro de la textura si el fondo todavía NO se ha desplazado.
		SetInitDisplacement();
	}
	
	/// <summary>
	/// The position is computed in LateUpdate, so it runs after every Update of the frame has run.
	/// </summary>
	public override void LateUpdate ()
	{
		base.LateUpdate ();
		
		if (canUpdate) {
			
			MoveBackground();
			if(sonLateUpdate != null) {
				// The smoke moves after the background so both use this frame's offset.
				sonLateUpdate.MoveAllParticles(Time.deltaTime);
			}
			
		}
	}
	
	
	/// <summary>
	/// Example: camera x 100 gives initPos.x + 70 at z 3.0 and initPos.x - 90 at z -9. The band
	/// bounds at -10, -8.5 and -6.5 are strict. A z of exactly -8.5, a z at or below -10, or a z
	/// between -6.5 and -0.5 matches no band, and the object is left where it is. Only initPos.z is
	/// written back, so the band chosen never changes.
	/// </summary>
	void MoveBackground()
	{		
		
		
		// Depending on the layer the movement is calculated differently
		if (transform.position.z > -10.0f && transform.position.z < -8.5f) 
		{
			if(!yDisplacement) {
				transform.position = new Vector3(-gameCamera.transform.position.x*0.9f + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(-gameCamera.transform.position.x*0.9f + initPos.x, gameCamera.transform.position.y*0.9f+initPos.y, initPos.z);
			}
			return;
		}
		if (transform.position.z > -8.5f && transform.position.z < -6.5f) 
		{
			if(!yDisplacement) {
				transform.position = new Vector3(-gameCamera.transform.position.x*0.5f + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(-gameCamera.transform.position.x*0.5f + initPos.x, gameCamera.transform.position.y*0.5f+initPos.y, initPos.z);
			}
			
			return;
		}
		if (transform.position.z > -0.5f && transform.position.z < 0.5f)
		{
			// Layers near z 0 stay pinned to their placed position.
			transform.position = new Vector3(initPos.x, initPos.y, initPos.z);
			return;
		}
		if (transform.position.z >= 0.5f && transform.position.z < 1.5f) 
		{
			if(!yDisplacement) {
				transform.position = new Vector3(gameCamera.transform.position.x*0.3f + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(gameCamera.transform.position.x*0.3f + initPos.x, gameCamera.transform.position.y*0.3f+initPos.y, initPos.z);
			}
			
			return;
		}
		if (transform.position.z >= 1.5f && transform.position.z < 2.5f) 
		{
			if(!yDisplacement) {
				transform.position = new Vector3(gameCamera.transform.position.x*0.5f + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(gameCamera.transform.position.x*0.5f + initPos.x, gameCamera.transform.position.y*0.5f+initPos.y, initPos.z);
			}
			
			return;
		}
		if (transform.position.z >= 2.5f && transform.position.z < 3.5f) 
		{
			if(!yDisplacement) {
				transform.position = new Vector3(gameCamera.transform.position.x*0.7f + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(gameCamera.transform.position.x*0.7f + initPos.x, gameCamera.transform.position.y*0.7f+initPos.y, initPos.z);
			}
			
			return;
		}
		if (transform.position.z >= 3.5f && transform.position.z < 4.5f) 
		{
			if(!yDisplacement) {
				transform.position = new Vector3(gameCamera.transform.position.x*0.8f + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(gameCamera.transform.position.x*0.8f + initPos.x, gameCamera.transform.position.y*0.8f+initPos.y, initPos.z);
			}
			
			return;
		}
		if (transform.position.z >= 4.5f && transform.position.z < 5.5f) 
		{
			if(!yDisplacement) {
				transform.position = new Vector3(gameCamera.transform.position.x*0.9f + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(gameCamera.transform.position.x*0.9f + initPos.x, gameCamera.transform.position.y*0.9f+initPos.y, initPos.z);
			}
			
			return;
		}
		if (transform.position.z >= 5.5f) 
		{
			if(!yDisplacement) {
				// A factor of 1 keeps the layer fixed relative to the camera.
				transform.position = new Vector3(gameCamera.transform.position.x + initPos.x, initPos.y, initPos.z);
			}
			else {
				transform.position = new Vector3(gameCamera.transform.position.x + initPos.x, gameCamera.transform.position.y + initPos.y, initPos.z);
			}
			return;
		}
	}
	
	/// <summary>
	/// This shifts initPos.x so the object sits at its placed x when the camera is at the screen
	/// center. Example: center x 200, factor 0.5 at z 2 gives initPos.x -= 100, and camera x 200
	/// then adds 100 back. It must run after initPos is captured. A modifier of 0 means no shift.
	/// </summary>
	void SetInitDisplacement()
	{
		float distanceHorizontalFromCenter = screenManager.CalculateScreenByPosition(initPos, true).GetCameraCenter().x;
		
		// si el fondo está por delante de la pantalla (en un HUD) se centra y ya, pues si se desplaza se desalineará.
		if(transform.position.z < -5.0f) {
			initPos.x += distanceHorizontalFromCenter * GetModifier();
			// al contrario es por DETRÁS de la pantalla
		}
		else {
			initPos.x -= distanceHorizontalFromCenter * GetModifier();
		}
		
	}
	
	/// <summary>
	/// These factors must stay in step with the ones in MoveBackground, or SetInitDisplacement
	/// cancels the wrong amount.
	/// </summary>
	float GetModifier()
	{
		// Depending on the layer the movement is calculated differently
		if (transform.position.z > -10.0f && transform.position.z < -8.5f) 
		{
			return 0.9f;
		}
		if (transform.position.z > -8.5f && transform.position.z < -6.5f) 
		{	
			return 0.5f;
		}
		if (transform.position.z > -0.5f && transform.position.z < 0.5f)
		{
			
			return 0.0f;
		}
		if (transform.position.z >= 0.5f && transform.position.z < 1.5f) 
		{
			
			return 0.3f;
		}
		if (transform.position.z >= 1.5f && transform.position.z < 2.5f) 
		{
			
			return 0.5f;
		}
		if (transform.position.z >= 2.5f && transform.position.z < 3.5f) 
		{
			
			return 0.7f;
		}
		if (transform.position.z >= 3.5f && transform.position.z < 4.5f) 
		{
			
			return 0.8f;
		}
		if (transform.position.z >= 4.5f && transform.position.z < 5.5f) 
		{
			
			return 0.9f;
		}
		if (transform.position.z >= 5.5f && transform.position.z < 6.5f) 
		{
			
			return 1.0f;
		}
		return 0.0f;
	}
}
