/// <summary>
/// Something the robot's command menu may offer for interaction.
/// </summary>
public interface IInteractableByAI
{
    bool IsInteractableByAI { get; set; }
}
