/*
 * Marks a door trigger for AI agents and exposes the door's DoorInfo, its ItemDataContainer and
 * whether the door should close once the agent leaves.
 */
using UnityEngine;

public class AIDoorCollider : MonoBehaviour, IStartable, IServiceLocatorComponent, ILogger
{
    #region Serialized variables

    [SerializeField] private DoorInfo _doorInfo;
    [SerializeField] private ItemDataContainer _itemDataContainer;
    [SerializeField] private bool _closeDoorOnExit;

    #endregion

    #region Properties

    public ServiceLocator MyServiceLocator { get; set; }

    public bool CloseDoorOnExit => _closeDoorOnExit;

    [field: ServiceLocatorComponent(true)] public ObbeRelLogger.Logger Logger { get; set; }

    public DoorInfo DoorInfo => _doorInfo;

    public ItemDataContainer ItemDataContainer => _itemDataContainer;

    #endregion

    /// <summary>
    /// The logger is registered first so the warnings below can be sent. Fields left empty in the
    /// Inspector fall back to components on the same object, and any that are still missing are
    /// only logged as warnings naming the parent object.
    /// </summary>
    public void CustomStart()
    {
        ((ILogger)this).TryRegisterLogger();
        
        if (_doorInfo == null) TryGetComponent(out _doorInfo);
        if(_itemDataContainer == null) TryGetComponent(out _itemDataContainer);

        if (_doorInfo == null)
            Logger?.Log(UnityEngine.LogType.Warning, "AI Door Collider", this,
                "AI Door Collider is missing Door Info (" + transform.parent.name + ")");

        if (_itemDataContainer == null)
            Logger?.Log(UnityEngine.LogType.Warning, "AI Door Collider", this,
                "AI Door Collider is missing Item Data Container (" + transform.parent.name + ")");
    }
}
