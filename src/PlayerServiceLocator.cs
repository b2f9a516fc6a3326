/// <summary>
/// The player's locator: the caller the player's actions are performed for. Animations played
/// for it block its input until they end (TweenAnimationSequencePlayer).
/// </summary>
public class PlayerServiceLocator : ServiceLocator
{
}
