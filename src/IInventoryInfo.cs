/// <summary>
/// Marks the saved state of an inventory.
/// </summary>
public interface IInventoryInfo
{
}
