using UnityEngine;

/// <summary>
/// Marks where the player is put back when it falls out of the factory.
/// </summary>
public class PlayerSpawnPoint : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }
}
