/*
 * Holds an Odin-serialized list of IManager instances, so interface-typed managers can be assigned
 * in the inspector, plus its service locator.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class ManagersContainer : SerializedMonoBehaviour, IServiceLocatorComponent
{
    [OdinSerialize] private List<IManager> _managers;
     
    #region IServiceLocatorComponent implementation

    public ServiceLocator MyServiceLocator { get; set; }

    #endregion
}
