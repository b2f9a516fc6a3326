/// <summary>
/// Marks the robot's locator, so interactions can tell a robot caller from the player.
/// </summary>
public interface IAI
{
}
