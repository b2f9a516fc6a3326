/// <summary>
/// Hook specialised for a ServiceLocator, adding no members of its own.
/// </summary>
public class ServiceLocatorHook : Hook<ServiceLocator>
{
}
