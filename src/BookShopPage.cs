/*
 * Connects the book's shop page to the shop manager, which fills the shop and cart containers and
 * the total price label. The page tracks the last chosen item type, so reopening it restores that
 * category. It clears the search field when the category changes, highlights the matching category
 * button, and forwards search text and checkout to the manager.
 */
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;

public class BookShopPage : BaseBookPage, IAwake
{
    [ServiceLocatorComponent] private ShopManager _shopManager;

    [SerializeField] private Transform _shopContent;
    [SerializeField] private Transform _cartContent;

    [SerializeField] private TextMeshProUGUI _finalPriceInfo;

    [SerializeField] private Localize _shopCategory;

    [SerializeField] private ShopCategoryButton[] _shopCategoryButtons;

    [SerializeField] private TMP_InputField _inputField;
    private ItemShopType _lastOpenType;

    public void CustomAwake()
    {
        // Must run before any InitializeShop call, because this tells the manager where to place
        // the shop and cart content.
        _shopManager.SetShopContentParent(_shopContent, _cartContent, _finalPriceInfo);

        ChangeShopType(ItemShopType.All);
    }

    public override void OpenPage()
    {
        base.OpenPage();

        _shopManager.InitializeShop(_lastOpenType, "");

        // The localization term is the category prefix followed by the enum name.
        _shopCategory.Term = $"{TranslationKeys.CategoryPrefix}{_lastOpenType}";
    }

    public void ChangeShopType(ItemShopType itemType)
    {
        _shopCategory.Term = $"{TranslationKeys.CategoryPrefix}{itemType}";

        _shopManager.InitializeShop(itemType, "");
        // Stored so that OpenPage and SetHighlight both use this category.
        _lastOpenType = itemType;

        _inputField.text = "";

        SetHighlight();
    }

    private void SetHighlight()
    {
        // Every highlight is cleared first; if no button has this shop type, none stays
        // highlighted.
        foreach (ShopCategoryButton item in _shopCategoryButtons)
        {
            item.TurnHighlight(false);
        }

        ShopCategoryButton foundItem = _shopCategoryButtons.FirstOrDefault(button => button.ShopType == _lastOpenType);
        if (foundItem != null)
        {
            foundItem.TurnHighlight(true);
        }
    }

    public void OnTextFieldChange()
    {
        _shopManager.OnTextChange(_inputField.text);
    }

    public void OnCompleteTransaction()
    {
        _shopManager.CompleteTransaction();
    }
}
