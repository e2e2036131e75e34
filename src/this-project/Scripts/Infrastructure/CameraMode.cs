/// <summary>
/// Ten camera modes, with CameraNormal as the zero value.
/// </summary>
public enum CameraMode
{
	CameraNormal,
	CameraVoid,
	ZoomIn,
	ZoomOut,
	CameraMenu,
	CameraPlane,
	CameraX,
	FixedCameraToCurrentScreen,
	GameIdle,
	Side
}
