using UnityEngine;

/// <summary>
/// The player's hand: the held item is carried in front of the camera, a little down and to the
/// side, so it stays in view without covering what the player looks at.
/// </summary>
public class CharacterHand : Hand
{
    [SerializeField] private Vector3 _holdOffset = new Vector3(0.3f, -0.25f, 0.5f);

    public override (Vector3 holdingPosition, Quaternion holdingRotation, Transform parentTransform) GetHeldDestination(ServiceLocator item)
    {
        return (_camera.TransformPoint(_holdOffset), _camera.rotation, _camera);
    }

    public override (Vector3 holdingPosition, Quaternion holdingRotation, Transform parentTransform) GetLocalHandDestination(ServiceLocator item)
    {
        return (_holdOffset, Quaternion.identity, _camera);
    }
}
