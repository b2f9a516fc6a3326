/// <summary>
/// Declares a single start hook, CustomStart, for implementers to provide.
/// </summary>
public interface IStartable
{
    void CustomStart();
}
