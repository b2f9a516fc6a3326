/// <summary>
/// The robot's functions, each unlocked by an upgrade module; None stands for no function.
/// </summary>
public enum AIFunctionType
{
    None = 0,
    Movement = 1,
    ItemInteraction = 2,
    MachineInteraction = 3,
    Communication = 4,
    Battery = 5
}
