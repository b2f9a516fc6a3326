using System;
using UnityEngine;

/// <summary>
/// A Quaternion as plain fields, for save files.
/// </summary>
[Serializable]
public class SaveQuaternion
{
    public float X;
    public float Y;
    public float Z;
    public float W;

    public SaveQuaternion(Quaternion quaternion)
    {
        X = quaternion.x;
        Y = quaternion.y;
        Z = quaternion.z;
        W = quaternion.w;
    }

    public Quaternion Quaternion => new Quaternion(X, Y, Z, W);
}
