/*
 * Looks up visuals for products and UI. Particle prefabs, colors, indices and topping objects come
 * from a serialized VisualsStorage, and colors keyed by ColorType come from a serialized list.
 * Each storage-backed method first checks that the storage is assigned and not empty. If a check
 * fails, it logs a warning and returns a fallback: null, false, black or -1. Otherwise it passes
 * the same arguments on to the storage.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class VisualsManager : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Searched in order by ColorType, so with duplicate types the first entry wins.
    /// </summary>
    [SerializeField] private List<ColorStorage> _colors;

    [SerializeField] private VisualsStorage visualsStorage;

    public GameObject GetParticlePrefab<T>(T productType, Consistency consistency = Consistency.VeryFine, PhysicalForm physicalForm = PhysicalForm.Solid)
    {
        if (visualsStorage == null)
        {
            Debug.LogWarning($"Particle Storage is null on {gameObject}");
            return null;
        }        
        
        if (visualsStorage.CheckParticleStorage() == false)
        {
            Debug.LogWarning($"Particle Storage is empty on {gameObject}");
            return null;
        }

        return visualsStorage.GetParticlePrefab(productType, consistency, physicalForm);
    }

    /// <summary>
    /// Runs the same checks as GetParticlePrefab, but its default consistency is Whole rather than
    /// VeryFine.
    /// </summary>
    public GameObject GetMixingParticlePrefab<T>(T productType, Consistency consistency = Consistency.Whole, PhysicalForm physicalForm = PhysicalForm.Solid)
    {
        if (visualsStorage == null)
        {
            Debug.LogWarning($"Particle Storage is null on {gameObject}");
            return null;
        }

        if (visualsStorage.CheckParticleStorage() == false)
        {
            Debug.LogWarning($"Particle Storage is empty on {gameObject}");
            return null;
        }

        return visualsStorage.GetMixingParticlePrefab(productType, consistency, physicalForm);
    }

    /// <summary>
    /// If either check fails, the out color is black and the result is false; otherwise the storage
    /// supplies both.
    /// </summary>
    public bool TryGetColor<T>(T productType, out Color color, Consistency consistency = Consistency.VeryFine, PhysicalForm physicalForm = PhysicalForm.Solid)
    {
        if (visualsStorage == null)
        {
            Debug.LogWarning($"Particle Storage is null on {gameObject}");
            color = Color.black;
            return false;
        }

        if (visualsStorage.CheckParticleStorage() == false)
        {
            Debug.LogWarning($"Particle Storage is empty on {gameObject}");
            color = Color.black;
            return false;
        }

        return visualsStorage.TryGetColor<T>(productType, consistency, physicalForm, out color);
    }

    /// <summary>
    /// Both failed checks set the out index to -1; otherwise the storage supplies the index and the
    /// result.
    /// </summary>
    public bool TryGetIndex<T>(T productType, out int index, Consistency consistency = Consistency.VeryFine, PhysicalForm physicalForm = PhysicalForm.Solid)
    {
        if (visualsStorage == null)
        {
            Debug.LogWarning($"Particle Storage is null on {gameObject}");
            index = -1;
            return false;
        }

        if (visualsStorage.CheckParticleStorage() == false)
        {
            Debug.LogWarning($"Particle Storage is empty on {gameObject}");
            index = -1;
            return false;
        }

        return visualsStorage.TryGetIndex<T>(productType, consistency, physicalForm, out index);
    }

    /// <summary>
    /// Returns black when no entry has the given type, so a caller cannot tell a missing entry from
    /// a stored black.
    /// </summary>
    public Color GetColor(ColorType colorType)
    {
        ColorStorage result = _colors.Find(color => color.Type == colorType);
        
        return result?.Color ?? Color.black;
    }

    /// <summary>
    /// A missing entry gives cyan, and success is decided by comparing the result with cyan, not by
    /// whether an entry was found.
    /// </summary>
    public bool TryGetColor(ColorType colorType, out Color color)
    {
        ColorStorage result = _colors.Find(a => a.Type == colorType);

        color = result?.Color ?? Color.cyan;
        return color != Color.cyan;
    }

    public bool TryGetToppingObject(IngredientType toppingType, out ToppingObject toppingObject)
    {
        if (visualsStorage == null)
        {
            Debug.LogWarning($"Particle Storage is null on {gameObject}");
            toppingObject = null;
            return false;
        }

        // Unlike the other lookups, this one checks CheckToppingStorage instead of
        // CheckParticleStorage.
        if (visualsStorage.CheckToppingStorage() == false)
        {
            Debug.LogWarning($"Topping Storage is empty on {gameObject}");
            toppingObject = null;
            return false;
        }

        return visualsStorage.TryGetToppingObject(toppingType, out toppingObject);
    }

    [Serializable]
    private class ColorStorage
    {
        [SerializeField] private ColorType _colorType;
        /// <summary>
        /// An HDR color with alpha shown in the inspector, so its channels can go above 1.
        /// </summary>
        [SerializeField] [ColorUsage(true, true)] private Color _color;

        public ColorType Type => _colorType;
        public Color Color => _color;
    }
}
