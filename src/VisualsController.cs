/*
 * Tweens a named float parameter on each VisualEffect, from its current value to a target over a
 * duration. Effects that are null or lack the parameter are skipped. Each remaining effect gets
 * its own DOTween that writes the value back on every update.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

public class VisualsController : MonoBehaviour
{
    [SerializeField]
    private VisualEffect[] _visualEffects;
    public void SetVisualParameter(string parameterName, float value, float duration = 1, UnityEvent onEndChange = null)
    {
        if (_visualEffects is not { Length: > 0 })
        {
            return;
        }

        foreach (VisualEffect effect in _visualEffects)
        {
            if (effect is null) continue;
            if (!effect.HasFloat(parameterName)) continue;
            
            float currentValue = effect.GetFloat(parameterName);
            DOTween.To(() => currentValue,
                x => currentValue = x, value, duration).OnUpdate(() =>
                TrySetFloatParameter(effect, parameterName, currentValue)).OnComplete(() => onEndChange?.Invoke());
        }
    }

    private void TrySetFloatParameter(VisualEffect effect, string parameterName, float value)
    {
        // Unity's overloaded == also treats a destroyed effect as null, so an effect destroyed
        // mid-tween is skipped.
        if (effect == null)
        {
            return;
        }

        if (!effect.HasFloat(parameterName))
        {
            return;
        }

        effect.SetFloat(parameterName, value);
    }
}
