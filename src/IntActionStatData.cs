using System;

/// <summary>
/// A count that came with the action, such as the number of bars made so far.
/// </summary>
[Serializable]
public class IntActionStatData : AActionStatData
{
    public int Value;

    public IntActionStatData(int value)
    {
        Value = value;
    }
}
