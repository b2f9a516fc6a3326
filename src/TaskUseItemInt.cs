/// <summary>
/// Closes TaskUseItem over int so the task has a concrete type.
/// </summary>
public class TaskUseItemInt : TaskUseItem<int>
{
}
