/// <summary>
/// Exposes a settable flag for whether something is unlocked.
/// </summary>
public interface IUnlockable
{
    bool IsUnlocked { get; set;}
}
