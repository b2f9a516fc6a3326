using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI row that shows one AdditionalInfoFieldContent and fades in or out.
/// </summary>
public class AdditionalInfoField : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _value;
    [SerializeField] private Image _background;

    private Color _defaultTitleColor;
    private Color _defaultValueColor;
    private Color _defaultBackgroundColor;
    private Color _titleColor;
    private Color _valueColor;
    private Color _backgroundColor;
    private bool _colorsRead;
    private float _alpha = 1f;
    private Coroutine _fadeCoroutine;

    /// <summary>
    /// A colour the content leaves null goes back to the prefab's own, so a pooled row can be
    /// filled again.
    /// </summary>
    public void Initialize(AdditionalInfoFieldContent content)
    {
        ReadColors();

        if (_title != null) _title.text = content.Title ?? string.Empty;
        if (_value != null) _value.text = content.Value ?? string.Empty;

        _titleColor = content.TitleColor ?? _defaultTitleColor;
        _valueColor = content.ValueColor ?? _defaultValueColor;
        _backgroundColor = content.BackgroundColor ?? _defaultBackgroundColor;
        ApplyColors();
    }

    /// <summary>
    /// Fades the row in (toggle true) or out, after waitBefore seconds. Zero duration and wait,
    /// or an inactive row, change it at once.
    /// </summary>
    public void Toggle(bool toggle, float duration, float waitBefore)
    {
        ReadColors();

        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }

        float target = toggle ? 1f : 0f;
        if ((duration <= 0f && waitBefore <= 0f) || !gameObject.activeInHierarchy)
        {
            SetAlpha(target);
            return;
        }

        _fadeCoroutine = StartCoroutine(Fade(target, duration, waitBefore));
    }

    private IEnumerator Fade(float target, float duration, float waitBefore)
    {
        if (waitBefore > 0f)
            yield return new WaitForSeconds(waitBefore);

        float start = _alpha;
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(start, target, time / duration));
            yield return null;
        }

        SetAlpha(target);
        _fadeCoroutine = null;
    }

    private void SetAlpha(float alpha)
    {
        _alpha = alpha;
        ApplyColors();
    }

    private void ApplyColors()
    {
        if (_title != null) _title.color = Faded(_titleColor);
        if (_value != null) _value.color = Faded(_valueColor);
        if (_background != null) _background.color = Faded(_backgroundColor);
    }

    private Color Faded(Color color)
    {
        color.a *= _alpha;
        return color;
    }

    private void ReadColors()
    {
        if (_colorsRead)
            return;

        _colorsRead = true;
        if (_title != null) _defaultTitleColor = _titleColor = _title.color;
        if (_value != null) _defaultValueColor = _valueColor = _value.color;
        if (_background != null) _defaultBackgroundColor = _backgroundColor = _background.color;
    }
}
