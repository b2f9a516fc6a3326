using System;

/// <summary>
/// A text that came with the action, such as the name of a finished conversation.
/// </summary>
[Serializable]
public class StringActionStatData : AActionStatData
{
    public string Value;

    public StringActionStatData(string value)
    {
        Value = value;
    }
}
