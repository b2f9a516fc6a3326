/*
 * Per-door serialized data that DoorInfo reads: an Opened value it watches, the root whose child
 * layers it switches, and tuning fields.
 */
using System;
using UnityEngine;

[Serializable]
public class DoorSettings
{
    public ReferenceValue<bool> Opened;
    [SerializeField]
    public bool Reversed;

    [SerializeField]
    public bool OneSidedDoor;

    [SerializeField]
    public DoorSite DoorSite;

    [SerializeField]
    public Transform Root;

    [SerializeField]
    public float AnimationDuration = 1f;

    [SerializeField]

    public float DoorAngle = 90;
}
