/*
 * Mirrors the aspect, projection type and orthographic size of the scene's VD_GameCamera.
 * Initialize does this once, and VD_GameCamera calls UpdateResolution again whenever it
 * recalculates its projection.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class VD_PaintingsCamera : MonoBehaviour  {
    VD_GameCamera gameCamera;
    Camera paintingsCamera; //cache camera component

    // Use this for initialization

    public void Initialize() {
        gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		paintingsCamera = GetComponent<Camera>();
        UpdateResolution();
    }

    public void UpdateResolution(){
        // Finds the game camera and the camera component on first use, so UpdateResolution works
        // even before Initialize.
        if(gameCamera == null){
            gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		    paintingsCamera = GetComponent<Camera>();
        }

        paintingsCamera.aspect = gameCamera.camera.aspect;
        paintingsCamera.orthographic = gameCamera.camera.orthographic;
        paintingsCamera.orthographicSize = gameCamera.camera.orthographicSize;
    }
}
