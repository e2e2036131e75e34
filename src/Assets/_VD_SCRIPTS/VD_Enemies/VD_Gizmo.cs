/// <summary>
/// Declares a VD_Logic subtype that adds no members of its own.
/// </summary>
public class VD_Gizmo : VD_Logic 
{
}
