/// <summary>
/// Marks an item that a DropItemTarget can hold once it is dropped on it.
/// </summary>
public interface IDroppableOnTarget
{
}
