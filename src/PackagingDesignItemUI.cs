using TMPro;
using UnityEngine;

/// <summary>
/// Class that contains the design item ui.
/// </summary>
public class PackagingDesignItemUI : BaseDesignItemUI
{
    [SerializeField] private Blocker _blocker = default;
    [SerializeField] private TextMeshProUGUI _placeCostText = default;

    /// <summary>
    /// The element information.
    /// </summary>
    private PackagingElementInfo _elementInfo;

    /// <summary>
    /// The design controller.
    /// </summary>
    private PackagingDesignController _packagingDesignController;

    /// <summary>
    /// The method to initialize the desing item.
    /// </summary>
    public void InitializeDesignItem(PackagingElementInfo elementInfo, PackagingDesignController designController, bool unlock)
    {
        _elementInfo = elementInfo;
        _packagingDesignController = designController;

        // Blocking is done before the null check, so a locked item with null info fails inside
        // Block.
        if (!unlock)
        {
            Block();
        }

        if (_elementInfo == null || _packagingDesignController == null)
        {
            return;
        }
        _iconSprite.sprite = _elementInfo.Icon;
        _placeCostText.text = string.Format("{0}", _elementInfo.PlaceCost);
    }

    /// <summary>
    /// The method to block the element.
    /// </summary>
    private void Block()
    {
        _blocker.gameObject.SetActive(true);
        // The blocker shows the reputation level needed to unlock the element.
        _blocker.Initialize(_elementInfo.ReputationLevel, true, false);
    }

    /// <summary>
    /// The method to spawn a shape.
    /// </summary>
    public void SpawnShape()
    {
        SpawnShape(_elementInfo);
    }

    /// <summary>
    /// The method to spawn a shape.
    /// </summary>
    private void SpawnShape(PackagingElementInfo element)
    {
        if (element == null)
        {
            return;
        }

        _packagingDesignController.SpawnElement(element);
    }
}
