public enum CameraMode
{
	CameraNormal,
	CameraVoid,
	ZoomIn,
	ZoomOut,
	CameraMenu
}
