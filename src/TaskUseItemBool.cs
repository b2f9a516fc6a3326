/// <summary>
/// Closes TaskUseItem over bool so the task has a concrete type.
/// </summary>
public class TaskUseItemBool : TaskUseItem<bool>
{
}
