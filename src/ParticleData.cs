/*
 * Describes particle and topping visuals as data edited in the inspector. ParticleObject stores a
 * prefab, consistency, physical form, index, color and mixing prefab. The generic subclass adds a
 * product type T and returns it boxed through GetProductType, so code that holds only the base
 * class can still read it.
 */
using System;
using UnityEngine;

#region Particle Objects

[Serializable]
public abstract class ParticleObject
{
    #region Serialized fields

    [SerializeField] private GameObject _prefab;
    [SerializeField] private Consistency _consistency;
    [SerializeField] private PhysicalForm _physicalForm;
    /// <summary>
    /// Defaults to -1 for the index and black for the color when they are not set in the inspector.
    /// </summary>
    [SerializeField] private int _index = -1;
    [SerializeField] private Color _color = Color.black;
    [SerializeField] private GameObject _mixingParticlePrefab;

    #endregion

    public GameObject Prefab => _prefab;
    public Consistency Consistency => _consistency;
    public PhysicalForm PhysicalForm => _physicalForm;
    public int Index => _index;
    public Color Color => _color;
    public GameObject MixingParticlePrefab => _mixingParticlePrefab;

    public abstract object GetProductType();
}

[Serializable]
public class ParticleObject<T> : ParticleObject where T : IComparable
{
    #region Serialized fields

    [SerializeField] private T _productType;

    #endregion

    public T ProductType => _productType;

    public override object GetProductType()
    {
        return _productType;
    }
}

#endregion

#region Topping Objects

[Serializable]
public class ToppingObject
{
    #region Serialized fields

    [SerializeField] private IngredientType _type;
    [SerializeField] private Color _baseColor;
    /// <summary>
    /// The inspector range limits smoothness to 0 through 1.
    /// </summary>
    [SerializeField,Range(0f, 1f)] private float _smoothness;

    #endregion

    public IngredientType Type => _type;
    public Color BaseColor => _baseColor;
    public float Smoothness => _smoothness;
}

#endregion
