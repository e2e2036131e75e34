using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One screen region. It builds its bounds from relative size and registers with the screen
/// manager, which needs its resolution factors.
/// </summary>
public class VD_Screen : MonoBehaviour {

	public ScreenCenterDisplacement screenCenterDisplacement;

	VD_ScreenManager screenManager; //needed for resolution
    VD_GameWorldManager gameWorldManager;

	public Color debugLinesColorIphone;

	Vector3 originalPosition;
	public VD_Quad quad;
    public VD_Quad quadWithAddedSides;
	float maxCameraY, minCameraY, maxCameraX, minCameraX;
	[System.NonSerialized] public Vector2 centerCorrection;
	
	//identifies the screen
	public int id;
	
	[System.NonSerialized] 
	public List<VD_Screen> screenConnections = new List<VD_Screen>();
	
	private Vector2 cameraCenter;
	
    public ScreenResCorrectionMode screenResCorrectionMode = ScreenResCorrectionMode.Center;

	//relative width of the screen in screens (for the camerax correction)
	public float relativeWidth = 1.0f;
	//relative height of the screen in screens
	public float relativeHeight = 1.0f;
	
	public void Initialize () {
		screenManager = (VD_ScreenManager) FindObjectOfType(typeof(VD_ScreenManager)); //we look for the manager
        gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		CalculateScreenLimits();
		// Limits are computed before registering, so the manager never sees a screen without a
		// quad.
		screenManager.AddScreen(this); //we add it to the screenManager for calculations
	}

    /// <summary>
    /// Used only without black borders. Start screens shift right and end screens shift left by
    /// half the border excess. For example, a bordered width of 20 and a basic width of 15 give
    /// ±2.5.
    /// </summary>
    private float CalculateScreenCenterDisplacementX(){
        float displacementX = 0;

        if(!screenManager.usingBlackBorders){
            switch (screenCenterDisplacement)
            {
                case ScreenCenterDisplacement.StartScreen:

                    displacementX = (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x-VD_ConfigurationManager.GetInstance().GetBasicGameSize().x)*0.5f;
                    break;
                case ScreenCenterDisplacement.EndScreen:
                    displacementX = -(VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x-VD_ConfigurationManager.GetInstance().GetBasicGameSize().x)*0.5f;
                    break;
                default:
                    break;
            }
        }
        return displacementX;
    }

    private Vector2 CalculateCameraCenter(Vector2 centerCorrection){

        Vector2 cameraCenter = new Vector2(gameObject.transform.position.x,gameObject.transform.position.y);
        cameraCenter.x += centerCorrection.x + CalculateScreenCenterDisplacementX();

        return cameraCenter;
    }

	/// <summary>
	/// centerCorrection must be computed first, because the camera centre and both quads use it.
	/// </summary>
	private void CalculateScreenLimits(){
        centerCorrection = CalculateCenterCorrection(screenManager.screenWidthFactorInPixels,screenManager.screenHeightFactorInPixels);
        cameraCenter = CalculateCameraCenter(centerCorrection);
		
		float absWidth = relativeWidth*screenManager.screenWidthFactorInPixels;
		float absHeight = relativeHeight*screenManager.screenHeightFactorInPixels;
		
		quad = new VD_Quad(new Vector3(gameObject.transform.position.x+centerCorrection.x,gameObject.transform.position.y+centerCorrection.y,gameObject.transform.position.z),absWidth,absHeight);

        // This quad grows only for relative sizes above 1. Max(0, ...) keeps it at least the game
        // size.
        quadWithAddedSides = new VD_Quad(new Vector3(gameObject.transform.position.x+centerCorrection.x+CalculateScreenCenterDisplacementX(),
                                                       gameObject.transform.position.y+centerCorrection.y,
                                                       gameObject.transform.position.z),
                                           VD_ConfigurationManager.GetInstance().GetGameSize().x+Mathf.Max(0.0f,((relativeWidth-1.0f)*screenManager.screenWidthFactorInPixels)),
                                           VD_ConfigurationManager.GetInstance().GetGameSize().y+Mathf.Max(0.0f,((relativeHeight-1.0f)*screenManager.screenHeightFactorInPixels)) );
		
		
		// The camera centre stays half a screen inside the quad. For example, top 20 with a height
		// factor of 10 gives maxCameraY 15. With relativeWidth 1, minCameraX equals maxCameraX, so
		// X is fixed.
		maxCameraY = quad.topBound-screenManager.screenHeightFactorInPixels*0.5f;
		minCameraY = quad.bottomBound+screenManager.screenHeightFactorInPixels*0.5f;
		maxCameraX = quad.rightBound-screenManager.screenWidthFactorInPixels*0.5f + CalculateScreenCenterDisplacementX();
		minCameraX = quad.leftBound+screenManager.screenWidthFactorInPixels*0.5f + CalculateScreenCenterDisplacementX();
	}
	
	
	/**
	 * Recalculates screen limits when device resolution is changed (basically vertical, horizontal or actual size)
	 *
	 */
	public void UpdateResolution(){
        CalculateScreenLimits();
	}

	void Update () {
	}
	
	
	/**
	 * Adds screen connections if needed
	 *
	 */
	public void AddConnection(VD_Screen connectedScreen){
		screenConnections.Add (connectedScreen);
	}
	/**
	 * Gets the initial center of the camera
	 *
	 */
	public Vector2 GetCameraCenter(){
		return cameraCenter;
	}
	
	/**
	 * Gets the current screen of the aggregated gameObjec
	 *
	 */
	public VD_Screen CalculateCurrentScreen(Transform gameObjectTransform){ //this var can be any object using this method
		
		//we return = 1st we check the screen this script is attached if not we check the connected ones
		if( IsCurrentScreen(gameObjectTransform.position) ){
			return this;
		}
		//we check if the new screen that the object is in is included in this screen connected ones
		for (int i = 0; i < screenConnections.Count; i++){
			if( screenConnections[i].IsCurrentScreen(gameObjectTransform.position) ){
				return screenConnections[i];
			}
		}
		//if its not in those lets return just the nearest screen (an error has happened if we reach this point)
		VD_Screen screen = screenManager.CalculateScreenByPosition(gameObjectTransform.position,false);
		if(screen == null){ //if there is no screen lets return this screen
			return this;	
		}
		return screen;
	}
	
	/**
	 * Checks if this screen is the current one
	 *
	 */
	public bool IsCurrentScreen(Vector3 position){
		return quad.IsPointInsideQuad(position);
	}
	
	/**
	 * Calculates the camera position of this screen
	 *
	 */
	public Vector3 CalculateCamPos (){
		//default screen center
		Vector3 newCamPos = (Vector3) cameraCenter;

		//condition added to avoid being affected by unsynchronized updates between player character position
		//and camera pos that were producing camera jittering
		Vector3 bornPosition = gameWorldManager.GetBornPosition();

		if(bornPosition.x > maxCameraX){
			newCamPos.x = maxCameraX;
		}
		else if(bornPosition.x < minCameraX){
			newCamPos.x = minCameraX;	
		}else{
			newCamPos.x = bornPosition.x;
		}
		
		if(bornPosition.y > maxCameraY ){
			newCamPos.y = maxCameraY;
		}
		else if(bornPosition.y < minCameraY){
			newCamPos.y = minCameraY;
		}else{
			newCamPos.y = bornPosition.y;
		}
		
		return newCamPos;
	}

    /// <summary>
    /// Only the vertical offset is set, truncated to int. Mid is positive, Center is 0, and any
    /// other mode is negative. For example, width 480 and a height/width ratio of 0.75 give
    /// 0.5*(360 - 320) = 20.
    /// </summary>
    private Vector2 CalculateCenterCorrection(float absoluteWidth, float absoluteHeight){
        
        Vector2 centerCorrection = Vector2.zero;
        
        if( screenResCorrectionMode == ScreenResCorrectionMode.Mid ){
            centerCorrection.y = (int)(0.5f*(absoluteWidth*(VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()/VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()) - absoluteWidth*(0.66666667f)));
        }else if( screenResCorrectionMode == ScreenResCorrectionMode.Center){
            centerCorrection.y = 0;
        }else{
            centerCorrection.y = -(int)(0.5f*(absoluteWidth*(VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()/VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth()) - absoluteWidth*(0.66666667f)));
        }
        return centerCorrection;
    }
}
