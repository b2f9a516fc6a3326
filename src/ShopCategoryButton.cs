/*
 * Shop category tab: on click it fetches the shop page from the service locator and switches it to
 * this button's category, and others can show or hide its highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCategoryButton : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private ItemShopType _shopType;
    [SerializeField] private Image _highlight;
    
    private BookShopPage _shopPage;
    private Button _shopButton;
    
    public ServiceLocator MyServiceLocator { get; set; }
    public ItemShopType ShopType => _shopType;

    private void Start()
    {
        _shopButton = GetComponent<Button>();
    }

    public void TurnHighlight(bool toggle)
    {
        // Toggles the highlight's whole GameObject, not only the Image component.
        _highlight.gameObject.SetActive(toggle);
    }

    public void OnClick()
    {
        // The page is looked up again on every click rather than only once at start.
        MyServiceLocator.TryGetServiceLocatorComponent<BookShopPage>(out _shopPage, false, true);
        if (_shopPage != null)
        {
            _shopPage.ChangeShopType(_shopType);
        }
    }
}
