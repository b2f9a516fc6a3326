/// <summary>
/// The robot's animator states; each name must match its state. None and Unknown are one value:
/// no animation chosen, so a task plays its own default, and ChangeAnimation only stops the
/// movement sound.
/// </summary>
public enum AIAnimationType
{
    None = 0,
    Unknown = None,
    Idle,
    Walk,
    Talk,
    PickUp,
    DropItem,
    Interact,
    UseMachine,
    DockingStation,
    DockingStationOff,
    DockingStationOffWithoutWheels,
    DockingStationOnWithoutWheels
}
