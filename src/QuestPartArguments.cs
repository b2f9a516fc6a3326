/*
 * Serializable per-step quest data: a localized description, a transform to select, and untyped
 * argument arrays.
 */
using I2.Loc;
using UnityEngine;

[System.Serializable]
public class QuestPartArguments
{
    public LocalizedString Description;

    public TransformVariable TransformToSelect;

    public int[] IntArguments;

    public float[] FloatArguments;

    public string[] StringArguments;

    public Object[] ObjectArguments;
}
