/*
 * Rotates this object about one chosen axis at a rate driven by another transform's angle on that
 * same axis. Each frame the parent's Euler angle on that axis is scaled by the multiplier and the
 * frame time, then added to a running total. That total replaces this object's angle on the axis,
 * and the other two axes keep their current values.
 */
using UnityEngine;

public class CopyRotation : MonoBehaviour
{
    public enum RotationAxis { X, Y, Z }
    public RotationAxis rotationAxis = RotationAxis.Y;

    public Transform parentTransform;
    public float rotationMultiplier = 1.0f; // Rotation multiplier 
    private float totalRotation = 0.0f;

    void Update()
    {

        // With no parent assigned or a zero multiplier, the object is left untouched and the
        // running total stops growing.
        if (parentTransform != null && rotationMultiplier != 0)
        {
            float parentRotation = 0f;

            switch (rotationAxis)
            {
                case RotationAxis.X:
                    parentRotation = parentTransform.rotation.eulerAngles.x;
                    break;
                case RotationAxis.Y:
                    parentRotation = parentTransform.rotation.eulerAngles.y;
                    break;
                case RotationAxis.Z:
                    parentRotation = parentTransform.rotation.eulerAngles.z;
                    break;
            }

            // The parent's angle is used as degrees per second, not copied: a parent Y of 90 with
            // multiplier 1 and deltaTime 0.02 adds 1.8 degrees this frame.
            float deltaRotation = parentRotation * rotationMultiplier * Time.deltaTime;
            totalRotation += deltaRotation;
            // Adding rotation to child
            Vector3 newRotation = transform.eulerAngles;
            switch (rotationAxis)
            {
                case RotationAxis.X:
                    newRotation.x = totalRotation;
                    break;
                case RotationAxis.Y:
                    newRotation.y = totalRotation;
                    break;
                case RotationAxis.Z:
                    newRotation.z = totalRotation;
                    break;
            }
            transform.eulerAngles = newRotation;
        }
    }
}
