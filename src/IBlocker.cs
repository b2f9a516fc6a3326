/// <summary>
/// Something that can hold the player's input while other things run (the book, windows,
/// animations).
/// </summary>
public interface IBlocker
{
    bool IsBlocked { get; }
}
