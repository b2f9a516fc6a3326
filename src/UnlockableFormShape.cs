/*
 * An Unlockable that also exposes a base shape and the PressForm components found under a parent
 * transform, inactive ones included. Initialize runs from Awake through the base class and fills
 * the list only once; with no parent set, the list stays null.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using Sirenix.OdinInspector;

[System.Serializable]
public class UnlockableFormShape : Unlockable
{
    [SerializeField] private BaseShape _baseShape;
    [SerializeField] private Transform _pressFormsParent;

    private List<PressForm> _pressForms;

    public BaseShape BaseShape { get { return _baseShape; } }
    public List<PressForm> PressForms { get { return _pressForms; } }

    protected override void Initialize()
    {
        base.Initialize();
        if (_pressFormsParent == null) return;

        if (_pressForms != null && _pressForms.Count > 0) return;
        _pressForms = new List<PressForm>(_pressFormsParent.GetComponentsInChildren<PressForm>(true));
    }
}
