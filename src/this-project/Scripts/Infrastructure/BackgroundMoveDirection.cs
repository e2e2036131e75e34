/// <summary>
/// Three background move targets: left level, right level or center.
/// </summary>
public enum BackgroundMoveDirection
{
	ToLeftLevel,
	ToRightLevel,
	ToCenter
}
