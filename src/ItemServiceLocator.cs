/// <summary>
/// The locator at the root of an item, so triggers can tell a loose item from the player, the
/// robot or a machine.
/// </summary>
public class ItemServiceLocator : ServiceLocator
{
}
