using UnityEngine;

/// <summary>
/// Holds the player's own factory as the leaderboard shows it.
/// </summary>
public class LeaderboardManager : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private Factory _myFactory;

    public ServiceLocator MyServiceLocator { get; set; }

    public Factory MyFactory => _myFactory;
}
