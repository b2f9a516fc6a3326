/*
 * Marks a component owned by a ServiceLocator; the first parent assigned is kept and later calls
 * are ignored.
 */
using UnityEngine;

public interface IServiceLocatorComponent
{
  ServiceLocator MyServiceLocator { get; set; }

  public void SetupServiceLocator(ServiceLocator parent)
  {
    if (MyServiceLocator != null)
      return;
    MyServiceLocator = parent;
  }
}
