/// <summary>
/// Trigger entry modes: Any is 0, OnFoot is 1 and OnHorse is 2.
/// </summary>
public enum TriggerEnterType
{
    Any = 0,
    OnFoot = 1,
    OnHorse = 2
}
