using UnityEngine;

/// <summary>
/// An item whose rigidbody others switch between physics and kinematic. While KinematicLocked is
/// set, the kinematic state is kept as it is.
/// </summary>
public interface IRigidbody
{
    Rigidbody Rigidbody { get; set; }
    bool KinematicLocked { get; set; }

    public void SetKinematicActive()
    {
        if (KinematicLocked || Rigidbody == null)
            return;

        Rigidbody.isKinematic = true;
    }

    public void SetKinematicInactive()
    {
        if (KinematicLocked || Rigidbody == null)
            return;

        Rigidbody.isKinematic = false;
    }

    public void LockKinematic()
    {
        KinematicLocked = true;
    }

    public void UnlockKinematic()
    {
        KinematicLocked = false;
    }
}
