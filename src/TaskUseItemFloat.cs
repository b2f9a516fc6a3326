/// <summary>
/// Closes TaskUseItem over float so the task has a concrete type.
/// </summary>
public class TaskUseItemFloat : TaskUseItem<float>
{
}
