/*
 * Lets an AI agent open and close doors by touch. When its trigger meets an AIDoorCollider, it
 * runs a primary interaction on the door's item. On entry this opens a closed door. On exit it
 * closes a fully open door if this agent always closes doors or the door asks for it. Initialize
 * must run first; until then both trigger handlers return at once. The single interacting flag
 * pairs each handled entry with one handled exit.
 */
using System.Linq;
using UnityEngine;

public class AIDoorController : MonoBehaviour, IServiceLocatorComponent
{
    #region Serialized variables

    [SerializeField] private BoxCollider _collider;

    #endregion

    #region Cached variables

    private AIDoorCollider _aiDoorCollider;
    private AIInteraction _aiInteraction;
    private bool _alwaysCloseDoors;
    private bool _currentlyInteracting;

    #endregion

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// A null controller leaves the component inert. Otherwise the interaction is built from the
    /// controller's service locator and the interacting flag is reset.
    /// </summary>
    public void Initialize(BehaviourController behaviourController, bool alwaysCloseDoors = false)
    {
        if (behaviourController == null) return;
        
        _aiInteraction = new AIInteraction(behaviourController.MyServiceLocator);
        _alwaysCloseDoors = alwaysCloseDoors;

        _currentlyInteracting = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_currentlyInteracting) return;
        if (_aiInteraction == null)
        {
            return;
        }

        if (!other.TryGetComponent(out _aiDoorCollider))
        {
            return;
        }

        if (_aiDoorCollider.DoorInfo == null)
        {
            return;
        }

        if (_aiDoorCollider.ItemDataContainer == null)
        {
            return;
        }

        // The flag is set before the open check, so entering an already open door still counts as
        // an interaction and the matching exit may close it.
        _currentlyInteracting = true;
        
        if (_aiDoorCollider.DoorInfo.DoorsSettings.Any(door => door.Opened)) return;
        
        _aiInteraction.TryInteract(InteractionType.PrimaryInteraction, _aiDoorCollider.ItemDataContainer);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!_currentlyInteracting) return;
        if (_aiInteraction == null)
        {
            return;
        }

        if (!other.TryGetComponent(out _aiDoorCollider))
        {
            return;
        }

        if (_aiDoorCollider.DoorInfo == null)
        {
            return;
        }

        if (_aiDoorCollider.ItemDataContainer == null)
        {
            return;
        }
        
        _currentlyInteracting = false;
        
        if (_aiDoorCollider.DoorInfo.DoorsSettings.Any(door => !door.Opened)) return;
        
        if (!_alwaysCloseDoors && !_aiDoorCollider.CloseDoorOnExit) return;
        
        _aiInteraction.TryInteract(InteractionType.PrimaryInteraction, _aiDoorCollider.ItemDataContainer);
    }
}
