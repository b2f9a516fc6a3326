using System;

/// <summary>
/// Base of a task's saved progress; each task writes and reads its own kind (SaveQuestTaskTypes.cs).
/// </summary>
[Serializable]
public abstract class ASaveQuestTask
{
}
