using UnityEngine;

/// <summary>
/// The player's input preferences that change how controls read input.
/// </summary>
public class PlayerInputReader : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private bool _verticalPouring;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// When set, pouring levers follow vertical input instead of horizontal input.
    /// </summary>
    public bool VerticalPouring => _verticalPouring;
}
