using UnityEngine;

/// <summary>
/// Holds the tutorial's state that the game checks: whether the tutorial runs, and what it still
/// holds back. Outside the tutorial nothing is held back.
/// </summary>
public class TutorialManager : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [field: SerializeField] public bool IsTutorial { get; set; }

    /// <summary>
    /// The handbook opens only while this is set; using the book sets it.
    /// </summary>
    [field: SerializeField] public bool CanOpenBook { get; set; } = true;

    /// <summary>
    /// While set, no new customer order is generated and a failed order stays current.
    /// </summary>
    [field: SerializeField] public bool BlockGenerateOrders { get; set; }

    /// <summary>
    /// The robot announces made ingredients only once this is set.
    /// </summary>
    [field: SerializeField] public bool FirstChocolateNougat { get; set; } = true;
}
