/*
 * Inspector-configured marker for objects an AI may control, plus the record type for extra
 * operations tied to an action.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllableByAI : MonoBehaviour, IServiceLocatorComponent, IControllableByAI
{
    #region Properties

    public ServiceLocator MyServiceLocator { get; set; }
    [field: SerializeField] public bool IsControllableByAI { get; set; }
    [field: SerializeField] public bool HasAdditionalOperations { get; set; }

    [field: SerializeField] public List<AdditionalOperation> AdditionalOperations { get; set; }

    public void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, float valueToPass)
    {
    }

    #endregion
}

/// <summary>
/// Serializable so Unity can edit a list of these inside the marker. Each pairs a BaseAction with a
/// primary and a secondary execution timing, defaulting to Start and After, and a list of
/// UnityEvents.
/// </summary>
[System.Serializable]
public class AdditionalOperation
{
    [SerializeField] private BaseAction _action;
    [SerializeField] private ExecutionTiming _primaryExecutionTiming = ExecutionTiming.Start;
    [SerializeField] private ExecutionTiming _secondaryExecutionTiming = ExecutionTiming.After;
    [SerializeField] private System.Collections.Generic.List<UnityEngine.Events.UnityEvent> _additionalOperations;

    public BaseAction Action => _action;

    public ExecutionTiming PrimaryExecutionTiming => _primaryExecutionTiming;
    public ExecutionTiming SecondaryExecutionTiming => _secondaryExecutionTiming;

    public List<UnityEngine.Events.UnityEvent> AdditionalOperations => _additionalOperations;
}
