using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A star that fills to a share of a maximum, moving toward it at a speed in fills per second.
/// </summary>
public class ReputationStar : MonoBehaviour
{
    [SerializeField] private Image _filling;

    private float _targetFill;
    private float _fillSpeed;

    /// <summary>
    /// For example, value 1 of max 1 fills the star completely.
    /// </summary>
    public void RefreshFilling(float value, float maxValue, float fillSpeed)
    {
        _targetFill = maxValue > 0f ? Mathf.Clamp01(value / maxValue) : 0f;
        _fillSpeed = fillSpeed;

        // An inactive star gets no Update, so it takes the fill at once.
        if (!isActiveAndEnabled || _fillSpeed <= 0f)
            _filling.fillAmount = _targetFill;
    }

    private void Update()
    {
        if (Mathf.Approximately(_filling.fillAmount, _targetFill))
            return;

        _filling.fillAmount = Mathf.MoveTowards(_filling.fillAmount, _targetFill, _fillSpeed * Time.deltaTime);
    }
}
