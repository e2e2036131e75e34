/// <summary>
/// Declares a two-value enum whose default, value zero, is IPhone.
/// </summary>
public enum VD_Device
{
	IPhone,
	IPad
}
