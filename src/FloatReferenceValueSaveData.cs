using System;

/// <summary>
/// Save form of a ReferenceValue&lt;float&gt;: its value, bounds and whether they hold. Turns back
/// into a ReferenceValue&lt;float&gt; where one is expected.
/// </summary>
[Serializable]
public class FloatReferenceValueSaveData
{
    public float Value;
    public float Min;
    public float Max;
    public bool IsClamped;

    public FloatReferenceValueSaveData(ReferenceValue<float> referenceValue)
    {
        Value = referenceValue.Value;
        Min = referenceValue.Min;
        Max = referenceValue.Max;
        IsClamped = referenceValue.IsClamped;
    }

    public static implicit operator ReferenceValue<float>(FloatReferenceValueSaveData saveData) =>
        saveData == null ? null : new ReferenceValue<float>(saveData.Value, saveData.IsClamped, saveData.Min, saveData.Max);
}
