/*
 * Switches the customization view between Cinemachine free-look cameras by priority: every listed
 * camera is set to 0 and the matching ones are raised to 11. The object overload falls back to the
 * last room view when no object camera matches. For that fallback to show the intended room, the
 * room overload must have been called first.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

[System.Serializable]
public class RoomsCameras
{
    public Room Room;
    public CinemachineFreeLook Brain;
}

[System.Serializable]
public class ObjectCameras
{
    public CustomizableObjectType Object;
    public CinemachineFreeLook Brain;
}

public class CustomizationBrainsController : MonoBehaviour
{
    [SerializeField] private GameObject _cameraBrains;

    [SerializeField] private List<RoomsCameras> _camerasForRooms;

    [SerializeField] private List<ObjectCameras> _camerasForObjects;

    private Room _currentRoom;

    public void SetCameraViewTo(Room room)
    {
        // The room is remembered here only so that the object overload can fall back to it.
        _currentRoom = room;
        
        ReducePriorityOfAllCameras();
        
        foreach (var roomsCameras in _camerasForRooms)
        {
            if (roomsCameras.Room == room)
            {
                roomsCameras.Brain.m_Priority = 11;
            }
        }
    }

    public void SetCameraViewTo(CustomizableObjectType obj)
    {
        bool isObjViewEnabled = false;

        ReducePriorityOfAllCameras();

        foreach (var objectCameras in _camerasForObjects)
        {
            if (objectCameras.Object == obj)
            {
                objectCameras.Brain.m_Priority = 11;

                isObjViewEnabled = true;
            }
        }

        if (!isObjViewEnabled)
        {
            SetCameraViewTo(_currentRoom);
        }
    }

    public void TurnOnCameras()
    {
        _cameraBrains.SetActive(true);
    }

    /// <summary>
    /// Priorities are cleared before deactivating, so reactivation starts with no camera raised.
    /// </summary>
    public void TurnOffCameras()
    {
        ReducePriorityOfAllCameras();
        
        _cameraBrains.SetActive(false);
    }

    public bool isCameraTurnOn()
    {
        return _cameraBrains.activeInHierarchy;
    }

    /// <summary>
    /// Zeroes every room and object camera so that a previous selection cannot keep a higher
    /// priority than the new one.
    /// </summary>
    private void ReducePriorityOfAllCameras()
    {
       foreach (var room in _camerasForRooms)
        {
            room.Brain.m_Priority = 0;
        }

        foreach (var obj in _camerasForObjects)
        {
            obj.Brain.m_Priority = 0;
        }
    }
}
