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
            // Vector3.Lerp clamps t to 0..1, so the Negative direction always yields the start
            // marker.
            _controllerTransform.position = Vector3.Lerp(_startTransform.position, _endTransform.position, movement);
        }
        
        OnChangeValue?.Invoke();
    }
}
