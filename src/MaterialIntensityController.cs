/*
 * Animates the "_Intensity" float on a list of materials toward a requested value. UpdateIntensity
 * first cancels any tween still running on each material. It then sets the value at once or starts
 * a DOTween lasting 50 seconds per unit of change. OnDestroy kills those tweens and resets each
 * intensity to 0.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class MaterialIntensityController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("List of materials with \"Intensity\" property.")]
    private List<Material> _materials = new List<Material>();
    /// <summary>
    /// The property ID is cached so each SetFloat call avoids a string lookup.
    /// </summary>
    private static readonly int Intensity = Shader.PropertyToID("_Intensity");
    public void UpdateIntensity(float intensity)
    {
        if (_materials is not { Count: > 0 })
        {
            return;
        }

        foreach (Material material in _materials.Where(material => material.HasFloat("_Intensity")))
        {
            // Killing tweens by material target stops an earlier tween from overwriting the new
            // one.
            DOTween.Kill(material);
            float currentValue = material.GetFloat("_Intensity");
            // Example: going from 0.2 to 0.5 takes 15 seconds, and a change smaller than 0.002
            // falls under 0.1 seconds and is applied at once.
            float duration = Mathf.Abs(currentValue - intensity) * 50;

            if (duration < 0.1f)
            {
                material.SetFloat(Intensity, intensity);
                continue;
            }

            // SetTarget ties the tween to the material, which lets the Kill calls here and in
            // OnDestroy find it.
            DOTween.To(() => currentValue,
                x => currentValue = x,
                intensity,
                duration).SetTarget(material).OnUpdate(() => material.SetFloat(Intensity, currentValue));
        }
    }

    private void OnDestroy()
    {
        if (_materials is not { Count: > 0 })
        {
            return;
        }

        foreach (Material material in _materials.Where(material => material.HasFloat("_Intensity")))
        {
            DOTween.Kill(material);
            material.SetFloat(Intensity, 0f);
        }
    }
}
