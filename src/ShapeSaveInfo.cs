/*
 * Serializable snapshot of one placed shape: its type and guid from DesignShapeInfo plus its
 * position and rotation relative to its parent, which LoadShapes restores under the base's
 * Content.
 */
using SaveSystem;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class ShapeSaveInfo
{
    public ChocolateDesignShapeType Type;
    public string Guid;
    public SaveVector3 Position;
    public SaveQuaternion Rotation;

    public ShapeSaveInfo(ChocolateDesignShape designShape)
    {
        Type = designShape.DesignShapeInfo.ChocolateDesignShapeType;
        Guid = designShape.DesignShapeInfo.Guid;
        Position = new SaveVector3(designShape.transform.localPosition);
        Rotation = new SaveQuaternion(designShape.transform.localRotation);
    }
}
