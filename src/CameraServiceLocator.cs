/// <summary>
/// A ServiceLocator subtype that adds no members of its own.
/// </summary>
public class CameraServiceLocator : ServiceLocator
{

}
