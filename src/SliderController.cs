using UnityEngine;

/// <summary>
/// Slider placed by interpolating between two scene markers instead of offsetting from a start
/// position.
/// </summary>
public class SliderController : LeverController
{
    [SerializeField]
    private Transform _startTransform;

    [SerializeField]
    private Transform _endTransform;

    public override void UpdateElement()
    {
        var movement = _direction switch
        {
            LeverDirection.Negative => -Value.Value,
            LeverDirection.Positive => Value.Value,
            _ => 0f
        };

        if (_controllerTransform != null)
        {
            // Vector3.LerpUnclamped does not clamp t, so the Negative direction moves away from the
            // start marker opposite to the end marker.
            _controllerTransform.position = Vector3.LerpUnclamped(_startTransform.position, _endTransform.position, movement);
        }
        
        OnChangeValue?.Invoke();
    }
}
