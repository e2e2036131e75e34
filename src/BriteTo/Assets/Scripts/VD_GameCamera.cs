/*
 * Drives the main orthographic game camera. Initialize finds the managers and child cameras, pins
 * the Z to cameraZ, sizes the projection from the screen aspect, and starts in CameraNormal.
 * Outside code calls UpdateCamera each frame, and it acts on cameraMode: menu and normal modes
 * ease toward targetCamPos after SetCameraTransition, void mode follows the void sprite, and the
 * zoom modes animate the orthographic size and the center. ChangeCameraMode turns input control on
 * or off. A zoom-out switches to the mode stored in cameraModeAfterZoomOut once the size arrives.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class VD_GameCamera : VD_Manager{
    //used to avoid teleport between the 2 screens
    private bool targetLock = false;
    //used to make a smooth transition
    private Vector3 initTransitionPosition;
    //used to do the real effect of the cameraX
    [System.NonSerialized]
    protected VD_Terrain terrain1;
    [System.NonSerialized]
    protected VD_Terrain terrain2;

    VD_GameWorldManager gameWorldManager;
    VD_InputManager inputManager;

    /// <summary>
    /// Z that the camera is held at. Initialize, UpdateZoomScale, MoveCamera and ForceCameraPos all
    /// write it back.
    /// </summary>
    public float cameraZ = -12;
    /// <summary>
    /// Destination of screen transitions. Its z is the camera's z at the moment it was set.
    /// </summary>
    private Vector3 targetCamPos;
    //used to do the transitions
    private float timestamp;
    //used to affect the transition between screens
    [System.NonSerialized]
    public bool isTransitioning	= false;
    //mode of the camera, usually normal, when void active maybe void.
    private CameraMode cameraMode;

    public float voidZ = -9.5f;
    VD_LogicVoidWall voidWall;
    /// <summary>
    /// Found or created by CreateVoidObjects. Void mode in UpdateCamera, LateReset and
    /// UpdateCameraElementsResolution use it without a null check, so it must exist before the
    /// camera enters CameraVoid.
    /// </summary>
    VD_LogicVoidSprite voidSprite1;

    private float backGroundScrollFactor;

    /// <summary>
    /// Grows by deltaTime while the game world is paused and is subtracted from the elapsed time,
    /// so transitions do not advance during a pause. Pause and SetCameraTransition set it back to
    /// zero.
    /// </summary>
    private float timePaused;

    /// <summary>
    /// Weight of the start position in a transition: 1 at the start, 0 on arrival.
    /// </summary>
    private float percTransition;

    /** Zoom In Variables **/
    private float initialZoomScale;
    private float targetZoomScale;
    private float currentZoomScale;
    private float zoomSpeed;
    private Vector3 targetZoomCenter;
    private Vector3 zoomInitialCenter;
    /// <summary>
    /// Size gap recorded by ZoomIn, used to turn the zoom progress into a 0..1 weight for the
    /// center. ZoomOut does not set it and reuses the last ZoomIn's value.
    /// </summary>
    private float zoomInitialDifference;
    /// <summary>
    /// Mode that UpdateZoomScale switches to when a zoom-out reaches its target size.
    /// </summary>
    private CameraMode cameraModeAfterZoomOut;

    /** Buffer used for the fade features and effects **/
    protected VD_PaintingsCamera paintingsCamera;
    // Background camera
    protected VD_PaintingsCamera backgroundCamera;

    //information about the device being used
    public VD_Device defaultDevice;
    private VD_Device currentDevice;

    /// <summary>
    /// Duration in seconds of a transition in CameraNormal mode.
    /// </summary>
    public float transitionBetweenScreensTime = 0.5f;

    private VD_BrushManager mBrushManager;
    /// <summary>
    /// Duration in seconds of a transition in CameraMenu mode. SetTransitionInfo caps it at
    /// maxTransitionBetweenScreensTimeMenuMode.
    /// </summary>
    public float transitionBetweenScreensTimeMenuMode = 0.6f;

    public float maxTransitionBetweenScreensTimeMenuMode = 10.0f;

    /// <summary>
    /// Blend between linear and quadratic easing. With smoothPerc 0.5, a linear weight of 0.5
    /// becomes 0.5*0.5 + 0.5*0.25 = 0.375.
    /// </summary>
    public float smoothPerc = 0.5f;

    /// <summary>
    /// Speed cap for MoveCamera, in world units per second.
    /// </summary>
    public float maxDisplacementPerSecond = 50;

    public float scrollRelativeZero = -5;

    //quality related
    public int mFPSToChangeQuality = 31;

    public int targetFrameRate = 60;
    public int unityEditor_TargetFrameRate = 30;
    public int iPhone2_TargetFrameRate = 25;
    public int iPhone3G_TargetFrameRate = 30;
    public int iPhone3GS_TargetFrameRate = 30;
    public int iPhone4_TargetFrameRate = 50;
    public int iPhone4S_TargetFrameRate = 50;
    public int iPad1_TargetFrameRate = 30;
    public int iPad2_TargetFrameRate = 50;
    public int iPad3_TargetFrameRate = 50;
    public int iTouch1_TargetFrameRate = 25;
    public int iTouch2_TargetFrameRate = 25;
    public int iTouch3_TargetFrameRate = 25;
    public int iTouch4_TargetFrameRate = 30;

    public VD_Device GetDevice(){
        return defaultDevice;    
    }


    public void SetRTTat2048(){
        // Unused
    }
    
    public void SetRTTat1024(){
        // Unused
    }

    void SetScreenOrientation(){

    }
    /// <summary>
    /// Always reports Orientation.Left.
    /// </summary>
    public Orientation GetOrientation(){
        return Orientation.Left;
    }
    void SetScreenSettings(){
        Screen.sleepTimeout = 0;
    }

    public void OnApplicationPause(){
        SetScreenOrientation();
        Screen.lockCursor = false;
    }
    
    /// <summary>
    /// Needs gameWorldManager, which is assigned in Initialize or Reset. Regaining focus reapplies
    /// the manager's fullscreen setting, losing focus releases the cursor lock, and the cursor is
    /// hidden in both cases.
    /// </summary>
    public void OnApplicationFocus(bool focusStatus){
        if(focusStatus){
            Screen.fullScreen = gameWorldManager.GetFullscreen();
        }else{
            Screen.lockCursor = false;
        }   
        SetScreenOrientation();
        Screen.showCursor = false;
    }
    
    
    /// <summary>
    /// Applies unityEditor_TargetFrameRate as the application frame rate, whatever the device is.
    /// </summary>
    void SetTargetApplicationFramerate(){
        Application.targetFrameRate = unityEditor_TargetFrameRate;
        Application.targetFrameRate = unityEditor_TargetFrameRate;
    }
    
    /// <summary>
    /// The order matters. The PaintingsCamera child must be found before
    /// CalculateOrthographicProjection, which calls UpdateResolution on it. That projection sets
    /// initialZoomScale, which InitializeCameraMode then applies. The BackgroundCamera child is
    /// optional.
    /// </summary>
    public override void Initialize (){
        gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        if( transform.FindChild("BackgroundCamera") != null){
           backgroundCamera = transform.FindChild("BackgroundCamera").gameObject.GetComponent<VD_PaintingsCamera>();
        }
        paintingsCamera = transform.FindChild("PaintingsCamera").gameObject.GetComponent<VD_PaintingsCamera>();

        mBrushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;

        Screen.autorotateToPortrait = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = false;
        
        
        // Runs the inspector value through SetTransitionInfo so that it is clamped to the maximum.
        SetTransitionInfo(TransitionInfo.Complete, transitionBetweenScreensTimeMenuMode);

        base.Initialize ();

        SetTargetApplicationFramerate();
        SetScreenOrientation();        
        SetScreenSettings();
        
        //camera's Z is fixed
        transform.position = new Vector3(transform.position.x,transform.position.y,cameraZ);
        
        CalculateOrthographicProjection();

        // Also looked up lazily in ChangeCameraMode, because a mode change can arrive before this
        // line runs.
        inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;


        InitializeCameraMode();
    }

    public void UpdateResolution(){
        CalculateOrthographicProjection();
    }

    private void SetZoomScale(float zoomScale){
        camera.orthographicSize = zoomScale;
    }

    /// <summary>
    /// Sets the current and target sizes together, so UpdateZoomScale sees no gap and leaves the
    /// size alone.
    /// </summary>
    private void ForceZoomScale(float zoomScale){
        targetZoomScale = zoomScale;
        currentZoomScale = targetZoomScale;
        SetZoomScale(targetZoomScale);
    }

    /// <summary>
    /// Moves the size linearly toward targetZoomScale by zoomSpeed per second, without
    /// overshooting. The position is then blended between the two zoom centers. For a ZoomIn from
    /// size 5 to 2.5 (gap 2.5), at size 3.75 the weight is 1 - 1.25/2.5 = 0.5, so the camera sits
    /// halfway between zoomInitialCenter and targetZoomCenter.
    /// </summary>
    private void UpdateZoomScale(){
        if(currentZoomScale < targetZoomScale){
            currentZoomScale += Time.deltaTime*zoomSpeed;
            if(currentZoomScale >= targetZoomScale){
                currentZoomScale = targetZoomScale;
            }
            SetZoomScale(currentZoomScale);

        }else if(currentZoomScale > targetZoomScale){
            currentZoomScale -= Time.deltaTime*zoomSpeed;
            if(currentZoomScale <= targetZoomScale){
                currentZoomScale = targetZoomScale;
            }
            SetZoomScale(currentZoomScale);
        }

        // Camera center movement
        float relativeZoomPos = 1f;
        // A zero gap would divide by zero. The weight then stays 1 and the camera sits on
        // targetZoomCenter.
        if(zoomInitialDifference != 0f){
            if(cameraMode == CameraMode.ZoomIn){
                relativeZoomPos = 1f - (Mathf.Abs(currentZoomScale-targetZoomScale)/zoomInitialDifference);
            }else if(cameraMode == CameraMode.ZoomOut){
                // In ZoomOut the weight is the remaining share of the gap. It falls toward 0, so
                // the position ends at zoomInitialCenter.
                relativeZoomPos = (Mathf.Abs(currentZoomScale-targetZoomScale)/zoomInitialDifference);
            }
        }
        gameObject.transform.position = relativeZoomPos*targetZoomCenter + (1f - relativeZoomPos)*zoomInitialCenter;
        // The blend may carry the stored centers' z, so the z is pinned back to cameraZ.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x,gameObject.transform.position.y,cameraZ);

        // The switch passes false, so void objects are neither created nor destroyed. Normal and
        // Void modes then snap the size to initialZoomScale and enable input again.
        if(cameraMode == CameraMode.ZoomOut && currentZoomScale == targetZoomScale){
            ChangeCameraMode(cameraModeAfterZoomOut,false);
        }
    }    

    public void Pause (){
        timePaused = 0;
    }

    public void Unpause (){}

    /// <summary>
    /// Finds the managers again if they are missing, clears any transition, then creates or
    /// destroys void objects to match the current mode.
    /// </summary>
    public void Reset (){
        if(gameWorldManager == null){
            gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        }
        if(mBrushManager == null){
            mBrushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
        }
        isTransitioning	= false;	
        percTransition = 0;
        CreateStuffForCameraMode();
    }

    /// <summary>
    /// zoomScale multiplies the base size, so 0.5 with a base of 5 gives a target of 2.5. zoomSpeed
    /// is in size units per second. Only Normal and Void modes record the start center and the gap;
    /// from other modes the earlier values stay.
    /// </summary>
    public void ZoomIn(Vector3 center, float zoomScale, float zoomSpeed){
        targetZoomCenter = center;
        targetZoomScale = zoomScale*initialZoomScale;
        this.zoomSpeed = zoomSpeed;
        
        switch(cameraMode){
        case CameraMode.CameraNormal:
            zoomInitialCenter = targetCamPos;
            zoomInitialDifference = Mathf.Abs(currentZoomScale-targetZoomScale);
            break;
        case CameraMode.CameraVoid:
            zoomInitialCenter = gameObject.transform.position;
            zoomInitialDifference = Mathf.Abs(currentZoomScale-targetZoomScale);
            break;
        }

        ChangeCameraMode(CameraMode.ZoomIn,false);
    }

    /// <summary>
    /// If this is called while already zooming, no case matches and targetZoomCenter keeps its
    /// previous value.
    /// </summary>
    public void ZoomOut(CameraMode nextCameraMode){
        cameraModeAfterZoomOut = nextCameraMode;

        targetZoomScale = initialZoomScale;
        switch(cameraMode){
        case CameraMode.CameraNormal:
            targetZoomCenter = targetCamPos;
            break;
        case CameraMode.CameraVoid:
            targetZoomCenter = voidSprite1.GetNextCameraPosition();
            break;
        }
        
        ChangeCameraMode(CameraMode.ZoomOut,false);
    }

    // Needed for forcing a late reset on certain elements that should not be reseted via Message
    public void LateReset (){
        switch (cameraMode){
        case CameraMode.CameraNormal:
            break;            
        case CameraMode.CameraVoid:
            transform.position = voidSprite1.GetNextCameraPosition();
            voidSprite1.UpdatePosition();
            voidWall.UpdatePosition();
            break;
        }
    }

    /// <summary>
    /// Factor that the background of the game has to scroll through the screens
    /// </summary>
    public float GetBackGroundScrollFactor(){
        return backGroundScrollFactor;
    }

    public void SetBackGroundScrollFactor(float factor){
        backGroundScrollFactor = factor;
    }

    /// <summary>
    /// The linear weight is the elapsed time (paused time excluded) over
    /// transitionBetweenScreensTime, counted down from 1 and then eased. With 0.5 s and 0.25 s
    /// elapsed: linear 0.5, eased 0.375, so the camera is 62.5% of the way. The transition ends
    /// only when the position equals the target exactly, which happens once the weight hits 0.
    /// </summary>
    void InterpolateCam (){
        Vector3 curCamPos = transform.position;
        isTransitioning = (targetCamPos != curCamPos);
        if(isTransitioning){
            // Linear transition
            percTransition = 1 - ((Time.time-timestamp-timePaused)/transitionBetweenScreensTime);
            // Clamps the weight after the duration has passed, so the position lands on the target
            // instead of going past it.
            if(percTransition < 0.0f) percTransition = 0.0f;

            // Smooth the transition
            percTransition = percTransition*(1-smoothPerc) + smoothPerc*(percTransition*percTransition);

            transform.position = new Vector3 (percTransition*initTransitionPosition.x + (1-percTransition)*targetCamPos.x,
                                              percTransition*initTransitionPosition.y + (1-percTransition)*targetCamPos.y,
                                              (transform.position.z) );
        }
    }

    public float GetTransitionPerc(){
        return percTransition;
    }

    //in menu mode the transition between screens uses its own time
    void InterpolateCamMenuMode (){
        Vector3 curCamPos = transform.position;
        //Have we reached the target screen?
        isTransitioning = (targetCamPos != curCamPos);
        if( isTransitioning ){
            percTransition = 1 - ((Time.time-timestamp-timePaused)/transitionBetweenScreensTimeMenuMode);
            if(percTransition < 0.0f) percTransition = 0.0f;

            percTransition = percTransition*(1-smoothPerc) + smoothPerc*(percTransition*percTransition);

            transform.position = new Vector3 (percTransition*initTransitionPosition.x + (1-percTransition)*targetCamPos.x,
                percTransition*initTransitionPosition.y + (1-percTransition)*targetCamPos.y,
                (transform.position.z) );
        }else{
            mBrushManager.ChangeMouseVisible(true);
        }
    }

    //change the transitionTime with which the camera changes between screens
    public void SetTransitionInfo (TransitionInfo info, float transitionTime){
        transitionBetweenScreensTimeMenuMode = transitionTime;
        if( transitionBetweenScreensTimeMenuMode > maxTransitionBetweenScreensTimeMenuMode )
            transitionBetweenScreensTimeMenuMode = maxTransitionBetweenScreensTimeMenuMode;

    }

    
    public bool IsTransitioning (){
        return isTransitioning;
    }
    
    public Vector3 GetTargetCameraPosition (){
        return targetCamPos;
    }


    /// <summary>
    /// Compares the screen's height/width with the basic resolution's y/x, with a 0.01 tolerance.
    /// Taller screens fit the basic width: size = width*(h/w)/2, so width 16 on a 768x1024 screen
    /// gives about 10.67. Other screens fit the basic height: size = height/2. The Paintings child
    /// (required) and the Background child (optional) are scaled to the visible area. The result
    /// becomes initialZoomScale and is copied to the child cameras.
    /// </summary>
    void CalculateOrthographicProjection (){

        float currentAspect = (float)Screen.height/(float)Screen.width;

        if( currentAspect > (VD_ConfigurationManager.GetInstance().GetBasicGameResolution().y/VD_ConfigurationManager.GetInstance().GetBasicGameResolution().x)+0.01f){
            //vertical
            camera.orthographicSize = (VD_ConfigurationManager.GetInstance().GetBasicGameSize().x * (Screen.height/(float)Screen.width)) * 0.5f;
            
            Vector3 al = transform.FindChild("Paintings").transform.localScale;
            al.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x;
            al.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x * (Screen.height/(float)Screen.width);
            transform.FindChild("Paintings").transform.localScale = al;
            
            if( transform.FindChild("Background") != null){
                al = transform.FindChild("Background").transform.localScale;
                al.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x;
                al.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x * (Screen.height/(float)Screen.width);
                transform.FindChild("Background").transform.localScale = al;
            }
        }else{ //horizontal
            camera.orthographicSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y * 0.5f;
            
            Vector3 al = transform.FindChild("Paintings").transform.localScale;
            al.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y * (Screen.width/(float)Screen.height);
            al.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y;
            transform.FindChild("Paintings").transform.localScale = al;
            
            if( transform.FindChild("Background") != null){
                al = transform.FindChild("Background").transform.localScale;
                al.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y * (Screen.width/(float)Screen.height);
                al.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y;
                transform.FindChild("Background").transform.localScale = al;
            }
        }
        initialZoomScale = camera.orthographicSize;

        paintingsCamera.UpdateResolution();
        if(backgroundCamera != null){
            backgroundCamera.UpdateResolution();
        }
    }

    /// <summary>
    /// Returns the current orthographic size of the camera
    /// </summary>
    public float GetOrthographicSize(){
        return camera.orthographicSize;
    }

    /// <summary>
    /// Changes the destination without restarting the timing or the start position of a transition.
    /// </summary>
    public void ChangeTargetCamPos (Vector3 p){
        targetCamPos = new Vector3(p.x,p.y,transform.position.z);
    }

    /**
    * Changes between screens 
    *
    */
    public void SetCameraTransition (Vector3 p){
        // Each transition starts from the camera's position at this call. In menu mode the mouse
        // stays hidden until InterpolateCamMenuMode detects arrival.
        targetCamPos = new Vector3(p.x,p.y,transform.position.z);
        timestamp = Time.time;
        isTransitioning = true;
        percTransition = 1.0f;
        initTransitionPosition = transform.position;
        if( cameraMode == CameraMode.CameraMenu){
            mBrushManager.ChangeMouseVisible(false);
        }
        timePaused = 0;
    }
    /**
    * Changes the X of the camera
    *
    */   
    public void MoveCamera (Vector3 p){
        
        // Moves at most maxDisplacementPerSecond*deltaTime per call, about 0.83 units at 50 per
        // second and 60 fps. A target closer than that is snapped to. isTransitioning is not
        // changed.
        p = new Vector3(p.x, p.y, cameraZ);

        Vector3 dist = p - transform.position;
        if (dist == Vector3.zero) {
            return;
        }

        if(dist.magnitude <= maxDisplacementPerSecond*Time.deltaTime){                        
            transform.position = new Vector3(p.x, p.y, cameraZ);
        }else{
            dist.Normalize();
            transform.position += dist * maxDisplacementPerSecond * Time.deltaTime;
        }      
    }
    
    /// <summary>
    /// Jumps straight to the position and ends any running transition.
    /// </summary>
    public void ForceCameraPos(Vector3 p){
        transform.position = new Vector3(p.x, p.y, cameraZ);
        isTransitioning = false;
        percTransition = 0.0f;
    }

    /**
    * Change different types of camera mode, usually normal or void.
    *
    */   
    public void ChangeCameraMode (CameraMode cam, bool createStuffForCameraMode){
        cameraMode = cam;
        if (createStuffForCameraMode) {
            CreateStuffForCameraMode();
        }

        if(inputManager == null){
            inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
        }
        switch(cameraMode){
            case CameraMode.CameraNormal:
                ForceZoomScale(initialZoomScale);
                inputManager.EnableControl();
                break;
            case CameraMode.CameraVoid:
                ForceZoomScale(initialZoomScale);
                inputManager.EnableControl();
                break;
            case CameraMode.ZoomIn:
                inputManager.DisableControl();
                break;
            case CameraMode.ZoomOut:
                inputManager.DisableControl();
                break;
        }
    }

    /// <summary>
    /// Sets the mode directly, leaving input and void objects untouched.
    /// </summary>
    private void InitializeCameraMode(){
        cameraMode = CameraMode.CameraNormal;
        ForceZoomScale(initialZoomScale);
    }

    /// <summary>
    /// CameraMenu and the zoom modes leave void objects as they are.
    /// </summary>
    private void CreateStuffForCameraMode(){
        switch(cameraMode){
            case CameraMode.CameraNormal:
                DestroyVoidObjects();
                break;
            case CameraMode.CameraVoid:
                CreateVoidObjects();
                break;
        }
    }

    /// <summary>
    /// Existing scene instances found by type are reused before prefabs are loaded from Resources
    /// at (0,0,voidZ). Only a newly created sprite gets SetVoidScreenCenter. Nothing happens
    /// without gameWorldManager.
    /// </summary>
    private void CreateVoidObjects(){

        if(gameWorldManager != null){
            if(voidSprite1 == null){
                voidSprite1 = FindObjectOfType(typeof(VD_LogicVoidSprite)) as VD_LogicVoidSprite;
                if(voidSprite1 == null){
                    GameObject voidObject = gameWorldManager.CreateGameObject(Resources.Load("VoidSprite"), new Vector3(0,0,voidZ), Quaternion.identity);
                    voidSprite1 = voidObject.GetComponent<VD_LogicVoidSprite>();
                    voidSprite1.SetVoidScreenCenter();
                }
            }
            if(voidWall == null){
                voidWall = FindObjectOfType(typeof(VD_LogicVoidWall)) as VD_LogicVoidWall;
                if(voidWall == null){
                    GameObject obj = gameWorldManager.CreateGameObject(Resources.Load("VoidWall"), new Vector3(0,0,voidZ), Quaternion.identity);
                    voidWall = obj.GetComponent<VD_LogicVoidWall>();
                }
            }
        }
    }
    
    public void ResetVoidSpriteToPositionX(float x){
        if(voidSprite1 != null){
            voidSprite1.ResetToPositionX(x);
        }
    }
    
    /// <summary>
    /// Reports true when there is no void sprite.
    /// </summary>
    public bool VoidFinishedEatScreen(){
        if(voidSprite1 != null){
            return voidSprite1.GetCurrentState() == LogicState.VoidEatScreenEnded;
        }
        return true;
    }

    public void SetChaseSpeedEqualToBornMaxWalkSpeed (bool activated){
        if(voidSprite1 != null){
            voidSprite1.SetChaseSpeedEqualToBornMaxWalkSpeed(activated);
        }
    }

    /// <summary>
    /// Objects marked destroyable are destroyed through the world manager, and the others are reset
    /// to their initial state.
    /// </summary>
    public void DestroyVoidObjects(){
        if(gameWorldManager != null){
            if(voidWall != null){
                if(voidWall.isDestroyable){
                    gameWorldManager.DestroyGameObject(voidWall.gameObject,false);
                }else{
                    voidWall.ResetToInitialState();
                }
            }
            if(voidSprite1 != null){
                if(voidSprite1.isDestroyable){
                    gameWorldManager.DestroyGameObject(voidSprite1.gameObject,false);
                }else{
                    voidSprite1.ResetToInitialState();
                }
            }
        }
    }

    /**
    * Get the mode of the camera
    */
    public CameraMode GetCameraMode(){
        return cameraMode;
    }

    public void UpdateCamera(){

        // Time.time and timePaused grow together during a pause, so the elapsed transition time
        // stays frozen.
        if(gameWorldManager != null && gameWorldManager.IsPaused()){
            timePaused += Time.deltaTime;
        }

        SetScreenOrientation();

        switch (cameraMode){
        case CameraMode.CameraMenu:
            if(isTransitioning){
                InterpolateCamMenuMode();
            }
            break;
        case CameraMode.CameraNormal:
            if(isTransitioning){
                InterpolateCam();
            }
            break;
        case CameraMode.CameraVoid:
            transform.position = voidSprite1.GetNextCameraPosition();
            break;
        case CameraMode.ZoomIn:
            UpdateZoomScale();
            break;
        case CameraMode.ZoomOut:
            UpdateZoomScale();
            break;
        }
    }
    
    //affects to some of the objects created in camera position like void sprite
    public void UpdateCameraElementsResolution(){
        switch (cameraMode){
            case CameraMode.CameraVoid:
                voidSprite1.UpdateResolution();
                transform.position = voidSprite1.GetNextCameraPosition();
                if(gameWorldManager.IsPaused()){
                    voidSprite1.SendMessage("Pause");
                }
                break;
        }
    }
}
