using UnityEngine;

/// <summary>
/// Passes an intensity (0..1) to a float parameter of an animator, as MaterialIntensityController
/// does for materials.
/// </summary>
public class AnimatorIntensityController : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private string _parameterName = "Intensity";

    public void UpdateIntensity(float intensity)
    {
        if (_animator == null)
        {
            return;
        }

        _animator.SetFloat(_parameterName, intensity);
    }
}
