/*
 * Fills a customer button with the order's avatar, customer name and translated product type.
 * Clicking it hands the stored order to the phone call UI, unless the phone already shows that
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CustomerButton : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private TextMeshProUGUI _npcName;
    [SerializeField]
    private TextMeshProUGUI _orderText;


    private Order _order;
    private PhoneCallUI _phoneUI;

    public void Initialize(Order order, PhoneCallUI phoneUI)
    {
        // A null order returns before anything is stored, so any previously stored order and phone
        // UI stay in place.
        if (order == null)
        {
            return;
        }

        _order = order;
        _phoneUI = phoneUI;

        _icon.sprite = _order.NPCInfo.Avatar;
        _npcName.text = _order.NPCInfo.Name;
        if (_order.OrderParameters.TryGetParameterValue(ParameterType.FinalProductType, out FinalProductType productType))
        {
            _orderText.text = TranslationKeys.GetTranslation(TranslationKeys.IngredientsProductTypePrefix, productType.ToString());
        }
        else
        {
            // Orders without a final product type parameter show an empty line rather than keeping
            // the prefab's text.
            _orderText.text = "";
        }
    }

    public void OnClick()
    {
        // Compares by reference, so pressing the button of the order already shown does not call
        // SetOrder again.
        if (_order == _phoneUI.Order)
        {
            return;
        }

        _phoneUI.SetOrder(_order);
    }
}
