using UnityEngine;

/// <summary>
/// The scene's part of a TransformVariable: sets the variable to this object's transform when the
/// object wakes, so the assets that read the variable (quest target finders, rewards) reach it.
/// </summary>
public class TransformVariableSetter : MonoBehaviour
{
    [SerializeField] private TransformVariable _transformVariable;

    private void Awake()
    {
        _transformVariable.Value = transform;
    }
}
