/*
 * Lets a service-locator component fetch a scene-wide Logger on demand, keeping any logger already
 * assigned.
 */
using ObbeRelLogger;

public interface ILogger : IServiceLocatorComponent
{
  public Logger Logger { get; set; }

  public void TryRegisterLogger()
  {
    if (Logger != null)
      return;

    if (SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out Logger logger, true, true))
      Logger = logger;
  }
}
