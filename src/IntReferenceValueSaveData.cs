using System;

/// <summary>
/// Save form of a ReferenceValue&lt;int&gt;: its value, bounds and whether they hold. Turns back
/// into a ReferenceValue&lt;int&gt; where one is expected.
/// </summary>
[Serializable]
public class IntReferenceValueSaveData
{
    public int Value;
    public int Min;
    public int Max;
    public bool IsClamped;

    public IntReferenceValueSaveData(ReferenceValue<int> referenceValue)
    {
        Value = referenceValue.Value;
        Min = referenceValue.Min;
        Max = referenceValue.Max;
        IsClamped = referenceValue.IsClamped;
    }

    public static implicit operator ReferenceValue<int>(IntReferenceValueSaveData saveData) =>
        saveData == null ? null : new ReferenceValue<int>(saveData.Value, saveData.IsClamped, saveData.Min, saveData.Max);
}
