/// <summary>
/// A piece of dirt that a location counts toward its dirt level.
/// </summary>
public interface IDirt
{
    DirtInfo DirtInfo { get; }
}
