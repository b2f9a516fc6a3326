/// <summary>
/// Awake hook run by the scene's service locator once every locator is set up and every
/// [ServiceLocatorComponent] member is filled, before any CustomStart.
/// </summary>
public interface IAwake
{
    void CustomAwake();
}
