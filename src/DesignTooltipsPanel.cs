using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// Class the contains the design tooltips panel.
/// </summary>
public class DesignTooltipsPanel : MonoBehaviour
{
    [SerializeField] private DesignTooltip _tooltipPrefab = default;
    [SerializeField] private Transform _tooltipsParent = default;
    [SerializeField] private List<KeyBindingSettingAsset> _keyBindingSettingAssets = new List<KeyBindingSettingAsset>();

    /// <summary>
    /// The controller type.
    /// </summary>
    private ControllerType _controllerType;

    /// <summary>
    /// The spawned tooltips.
    /// </summary>
    private List<DesignTooltip> _spawnedTooltips = new List<DesignTooltip>();

    /// <summary>
    /// Initialize the tooltips.
    /// </summary>
    private void Awake()
    {
        // The controller type is still its default here, so the first Update that sees an active
        // controller relabels every tooltip.
        Activate();
    }

    private void Update()
    {
        UpdateKeybindingsLabels();
    }

    /// <summary>
    /// The method to update keybindings labels.
    /// </summary>
    public void UpdateKeybindingsLabels()
    {
        // This runs every frame but only rebuilds when the last active controller type changes.
        Controller lastController = ReInput.controllers.GetLastActiveController();
        if (lastController == null)
        {
            return;
        }
        ControllerType lastControllerType = lastController.type;
        if (lastControllerType == _controllerType)
        {
            return;
        }
        _controllerType = lastControllerType;
        UpdateTooltips();
    }

    /// <summary>
    /// The method to activate.
    /// </summary>
    public void Activate()
    {
        // Each call adds a new set of tooltips without removing earlier ones, so calling it twice
        // doubles the list.
        foreach (KeyBindingSettingAsset keyBindingSettingAsset in _keyBindingSettingAssets)
        {
            DesignTooltip spawnedTooltip = Instantiate(_tooltipPrefab, _tooltipsParent);
            spawnedTooltip.Activate(_controllerType, keyBindingSettingAsset);
            _spawnedTooltips.Add(spawnedTooltip);
        }
    }

    /// <summary>
    /// The method to update tooltips.
    /// </summary>
    private void UpdateTooltips()
    {
        if (_spawnedTooltips?.Count > 0)
        {
            foreach (DesignTooltip spawnedTooltip in _spawnedTooltips)
            {
                spawnedTooltip.Activate(_controllerType);
            }
        }
    }
}
