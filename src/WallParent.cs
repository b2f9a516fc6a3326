/*
 * Keeps the ChangeColorAction children under one wall in sync. When one reports a colour change,
 * every other one is set to the same index without notifying, which stops the change from echoing
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WallParent : MonoBehaviour
{
    #region Cached variables

    private List<ChangeColorAction> _colorChangers = new List<ChangeColorAction>();

    #endregion
    
    private void Awake()
    {
        _colorChangers = GetComponentsInChildren<ChangeColorAction>().ToList();
    }

    private void OnEnable()
    {
        _colorChangers.ForEach(colorChanger => colorChanger.OnColorChanged += ColorChanged);
    }

    private void OnDisable()
    {
        foreach (var colorChanger in _colorChangers)
        {
            // Destroyed children compare equal to null in Unity and are skipped.
            if (colorChanger == null) continue;

            colorChanger.OnColorChanged -= ColorChanged;
        }
    }

    private void ColorChanged(ChangeColorAction actionRef, int index)
    {
        foreach (var colorChanger in _colorChangers)
        {
            if (colorChanger == actionRef) continue;

            colorChanger.ChangeWithoutNotify(index);
        }
    }
}
