/// <summary>
/// Something an upgrade module can be used on; its Unlockable parts are found through its locator.
/// </summary>
public interface IUpgradeable : IServiceLocatorComponent
{
}
