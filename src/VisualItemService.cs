using System.Collections.Generic;
using EPOOutline;
using UnityEngine;

/// <summary>
/// The visible part of an item: its model and the outlines drawn around it.
/// </summary>
public class VisualItemService : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private GameObject _model;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// The model object, or this object when none is set.
    /// </summary>
    public GameObject Model => _model != null ? _model : gameObject;

    public List<Outlinable> Outlinables { get; private set; } = new List<Outlinable>();

    /// <summary>
    /// Gathers the outlines again, inactive ones included, after the model's parts have changed.
    /// </summary>
    public void GetAllOutlinables()
    {
        Outlinables = new List<Outlinable>(GetComponentsInChildren<Outlinable>(true));
    }
}
