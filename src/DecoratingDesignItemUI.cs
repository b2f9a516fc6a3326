/*
 * Catalogue button for one decoration. It shows the icon, place cost, name term and a stock count
 * set by RefreshAmount, can be covered by a reputation blocker, and on SpawnShape asks the
 * controller to place its element.
 */
using DG.Tweening;
using Sirenix.Utilities;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DecoratingDesignItemUI : BaseDesignItemUI
{
    [SerializeField]
    private Blocker _blocker;
    [SerializeField]
    private TextMeshProUGUI _placeCostText;
    [SerializeField]
    private TextMeshProUGUI _amountText;

    private DecoratingElementInfo _elementInfo;
    private DecoratingDesignController _decoratingDesignController;
    private int _amount;

    public DecoratingElementInfo ElementInfo => _elementInfo;

    public void InitializeDesignItem(DecoratingElementInfo elementInfo, DecoratingDesignController designController, bool unlock)
    {
        _elementInfo = elementInfo;
        _decoratingDesignController = designController;

        // Block runs before the null check and reads _elementInfo.ItemData, so a locked item needs
        // non-null info.
        if (!unlock)
        {
            Block();
        }

        if (_elementInfo == null || _decoratingDesignController == null)
        {
            return;
        }

        _icon.SetMipmap(_elementInfo.Icon);
        _placeCostText.text = $"{_elementInfo.PlaceCost}";
        _name.text = _elementInfo.Name.mTerm;
    }

    public void RefreshAmount(int ammount)
    {
        _amount = ammount;
        _amountText.text = $"{_amount}";
    }

    private void Block()
    {
        _blocker.gameObject.SetActive(true);
        // The blocker receives the item's required reputation level.
        _blocker.Initialize(_elementInfo.ItemData.ReputationLevel, true, false);
    }

    public void SpawnShape()
    {
        SpawnShape(_elementInfo);
    }

    private void SpawnShape(DecoratingElementInfo element)
    {
        // With null info the controller is not called.
        if (element == null) { return; }

        _decoratingDesignController.SpawnElement(element);
    }
}
