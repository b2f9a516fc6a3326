/*
 * Tracks a group of doors and raises AllDoorsOpened or AllDoorsClosed when one door's Opened value
 * changes and the whole group then agrees. CustomAwake must run first: it moves the doors' child
 * objects to the no-collision layer and subscribes to each Opened value. Opening and closing go
 * through an OpenCloseDoorAction. Save data records only whether all doors are open, and
 * interaction is allowed only while IsUnlocked is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DoorInfo : MonoBehaviour, IServiceLocatorComponent, IAwake, IUnlockable, IInteractable
{
    [SerializeField]
    private List<DoorSettings> _doorsSettings;
    [ServiceLocatorComponent(true, false)] private AudioSpaceVent _audioSpaceVent;
    public ServiceLocator MyServiceLocator { get; set; }

    [SerializeField]
    private OpenCloseDoorAction _action;
    public Action AllDoorsOpened;
    public Action AllDoorsClosed;

    public List<DoorSettings> DoorsSettings => _doorsSettings;

    public bool IsUnlocked {get; set;}
    public List<FailureReason> IgnoreReasons { get; set; }


    public void CustomAwake()
    {
        ChangeToNoCollisionLayer();
        if (_doorsSettings == null) return;
        
        foreach (DoorSettings door in _doorsSettings)
        {
            // The changed value itself is ignored, so the whole group is re-read on every change.
            door.Opened.OnValueChanged += _ => CheckDoorState();
        }
    }

    public void OpenDoor()
    {
        _action?.Open();
    }
    public void CloseDoor()
    {
        _action?.Close();
    }
    private void CheckDoorState()
    {
        // With no doors, All returns true for both checks, so both events would fire and this
        // guard stops that. With at least one door, at most one of the two events can fire.
        if (_doorsSettings.Count == 0) return;
        
        if (AreDoorOpened())
        {
            AllDoorsOpened?.Invoke();
        }

        if (AreDoorClosed())
        {
            AllDoorsClosed?.Invoke();
        }
    }

    public void ChangeToNoCollisionLayer() => ChangeDoorLayer("Interaction No Collision");
    public void ChangeToDefaultLayer() => ChangeDoorLayer("Default");

    private void ChangeDoorLayer(string layerName)
    {
        foreach (var doorsSetting in _doorsSettings)
        {
            // GetComponentsInChildren includes Root itself and skips inactive children, so the
            // root changes layer too unless it carries DontChangeLayerOnThisItem.
            foreach (var item in doorsSetting.Root.gameObject.GetComponentsInChildren<Transform>())
            {
                if (!item.GetComponent<DontChangeLayerOnThisItem>())
                {
                    item.gameObject.layer = LayerMask.NameToLayer(layerName);
                }
            }
        }
    }
    public void ClientHandleDoorOpen(bool value)    => _audioSpaceVent.ToggleOpen(value);
    public bool AreDoorOpened() => _doorsSettings.All(door => door.Opened);
    public bool AreDoorClosed() => _doorsSettings.All(door => door.Opened == false);

    public DoorSaveData CollectData(DoorSaveData saveData)
    {
        // Only the all-open state is saved, so a half-open group saves as closed.
        saveData.IsOpen = AreDoorOpened();
        return saveData;
    }

    public void Initialize(DoorSaveData saveData)
    {
        if (saveData == default) return;

        // A closed save triggers nothing, and the doors keep their scene state.
        if (saveData.IsOpen) _action.Open();
    }
    
    /// <summary>
    /// The caller and item arguments are not consulted. Only IsUnlocked decides, and NotUnlocked is
    /// the only reason ever reported.
    /// </summary>
    public bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        if (!IsUnlocked)
        {
            failureReasons.Add(FailureReason.NotUnlocked);
        }

        return failureReasons.Count == 0;
    }
}
