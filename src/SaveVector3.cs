using System;
using UnityEngine;

/// <summary>
/// A Vector3 as plain fields, for save files.
/// </summary>
[Serializable]
public class SaveVector3
{
    public float X;
    public float Y;
    public float Z;

    public SaveVector3(Vector3 vector)
    {
        X = vector.x;
        Y = vector.y;
        Z = vector.z;
    }

    public Vector3 Vector3 => new Vector3(X, Y, Z);
}
