/*
 * Serializable save records for quest task progress, each wrapping a single bool, float, int,
 * string list or list of nested records. The list-taking constructors copy the list they are
 * given, so later edits to the caller's list do not reach the saved record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SaveQuestTaskBoolValue : ASaveQuestTask
{
	public bool Value;

	public SaveQuestTaskBoolValue(bool value)
	{
		Value = value;
	}
}

[Serializable]
public class SaveQuestTaskFloatValue : ASaveQuestTask
{
	public float Value;

	public SaveQuestTaskFloatValue(float value)
	{
		Value = value;
	}
}

[Serializable]
public class SaveQuestTaskGroupValue : ASaveQuestTask
{
	/// <summary>
	/// SerializeReference keeps each child's concrete subtype when the group is serialized.
	/// </summary>
	[SerializeReference]
	public List<ASaveQuestTask> Value = new List<ASaveQuestTask>();

	public SaveQuestTaskGroupValue(List<ASaveQuestTask> value)
	{
		Value = new List<ASaveQuestTask>(value);
	}
}

[Serializable]
public class SaveQuestTaskIntValue : ASaveQuestTask
{
	public int Value;

	public SaveQuestTaskIntValue(int value)
	{
		Value = value;
	}
}

[Serializable]
public class SaveQuestTaskStringList : ASaveQuestTask
{
	public List<string> Value;

	public SaveQuestTaskStringList(List<string> value)
	{
		Value = new List<string>(value);
	}
}
