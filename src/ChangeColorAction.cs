using System;
using UnityEngine;

/// <summary>
/// Switches the renderers to the next material of the list, such as a wall's paint; walls keep
/// their parts in step through OnColorChanged.
/// </summary>
public class ChangeColorAction : BaseAction
{
    [SerializeField] private Renderer[] _renderers = new Renderer[0];
    [SerializeField] private Material[] _materials = new Material[0];

    private int _materialIndex;

    /// <summary>
    /// Raised with the new index when the player changes the material, not on ChangeWithoutNotify.
    /// </summary>
    public event Action<ChangeColorAction, int> OnColorChanged;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        return _materials.Length > 1 && base.Available(playerServiceLocator, itemInHand, detectedItem);
    }

    /// <summary>
    /// After the last material the first comes again.
    /// </summary>
    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if (_materials.Length <= 0)
            return;

        ChangeWithoutNotify((_materialIndex + 1) % _materials.Length);
        OnColorChanged?.Invoke(this, _materialIndex);

        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }

    /// <summary>
    /// An index outside the list is ignored.
    /// </summary>
    public void ChangeWithoutNotify(int index)
    {
        if (index < 0 || index >= _materials.Length)
            return;

        _materialIndex = index;
        foreach (Renderer changedRenderer in _renderers)
        {
            if (changedRenderer != null)
                changedRenderer.sharedMaterial = _materials[index];
        }
    }

    public WallSaveData CollectData(WallSaveData data)
    {
        data.MaterialID = _materialIndex;
        return data;
    }

    public void Initialize(WallSaveData save)
    {
        if (save == null)
            return;

        ChangeWithoutNotify(save.MaterialID);
    }
}
