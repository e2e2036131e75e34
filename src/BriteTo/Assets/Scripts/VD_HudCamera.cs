/*
 * Copies the projection type and the orthographic size of the scene's VD_GameCamera onto this
 * camera once, when Initialize runs. Later changes are not followed.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(GUILayer))]
public class VD_HudCamera : MonoBehaviour  {
    VD_GameCamera gameCamera;
    Camera c;

    // Use this for initialization

    public void Initialize() {
        gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		c = GetComponent<Camera>();
        c.orthographic = gameCamera.camera.orthographic;
        c.orthographicSize = gameCamera.camera.orthographicSize;
    }

}
