/// <summary>
/// The name the editor adds TouchHandle under.
/// </summary>
public class MouseHandle : TouchHandle
{
}
