/*
 * Builds a paged popup that describes the ingredients of an item. InitializeIngredients creates
 * one page of info fields and one button per ingredient. The pages of an ingredient's inner
 * ingredients are placed just before its own page, so the button list and page list share indexes.
 * Inner-ingredient buttons start hidden and appear only when their parent ingredient's button is
 * clicked, which also opens that parent's page.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopUpMoreInfo : PopUp
{
    [SerializeField] private Transform _pagesContent;
    [SerializeField] private Transform _buttonsContent;
    [SerializeField] private Transform _buttonsIngredientInsideContent;
    [SerializeField] private UIImageMipmap _icon;
    [SerializeField] private TextMeshProUGUI _itemName;
    [SerializeField] private GameObject _ingridientPagePrefab;
    [SerializeField] private IngredientButton _ingredientButtonPrefab;
    [SerializeField] private AdditionalInfoField _additionalInfoFieldPrefab;
    private List<IngredientButton> _buttons = new();
    private List<GameObject> _spawnedObjects = new();
    private int _firstIndexToOpen = -1;

    public void InitializeIngredients(List<IngredientParameters> ingredientParameters, ItemData containerItemData)
    {
        // Every page created in this call is collected here and later becomes pages, in the same
        // order as the buttons.
        List<GameObject> pagesToDestroy = new();
        _icon.SetMipmap(containerItemData.Icon);
        _itemName.text = containerItemData.GetItemName();
        // Running index shared by pages and buttons, counting inner and top-level ingredients
        // alike.
        int i = 0;

        // With no ingredients, one page with a single Empty field is shown. The method then
        // returns before pages or any button is set up.
        if (ingredientParameters == null || ingredientParameters.Count <= 0)
        {
            List<AdditionalInfoFieldContent> additionalInfoFields = new();
            GameObject page = Instantiate(_ingridientPagePrefab, _pagesContent);
            pagesToDestroy.Add(page);
            AdditionalInfoFieldContent additionalInfo = new(TranslationKeys.Empty);
            additionalInfoFields.Add(additionalInfo);

            SpawnIngredientContent(additionalInfoFields.ToArray(), page.transform);
            return;
        }

        // Цикл для создания страниц и кнопок
        foreach (var ingredient in ingredientParameters)
        {
            // Indexes of this ingredient's inner-ingredient buttons; its button's click handler
            // keeps this list.
            List<int> indexs = new();

            if (ingredient.IngredientsInside != null && ingredient.IngredientsInside.Count > 0)
            {
                foreach (var ingrInside in ingredient.IngredientsInside)
                {
                    GameObject page = Instantiate(_ingridientPagePrefab, _pagesContent);
                    pagesToDestroy.Add(page);

                    SpawnIngredientContent(ingrInside.ToMoreContent(), page.transform);

                    SpawnButton(ingrInside, i, null, true);
                    indexs.Add(i);
                    i++;
                }
            }

            // Example: ingredients A (inner a1, a2) then B give pages and buttons a1=0, a2=1, A=2,
            // B=3, and A's button shows buttons 0 and 1.
            GameObject ingridientPage = Instantiate(_ingridientPagePrefab, _pagesContent);
            pagesToDestroy.Add(ingridientPage);

            SpawnIngredientContent(ingredient.ToMoreContent(), ingridientPage.transform);

            SpawnButton(ingredient, i, indexs);

            // Only the first top-level ingredient is recorded, 2 in that example, and only while
            // the field is still -1. Inner ingredients never set it.
            if (_firstIndexToOpen == -1) _firstIndexToOpen = i;

            i++;
        }

        pages = pagesToDestroy.ToArray();

        RemoveAdditionalButtons();

        // Invoking the stored button's onClick runs its page change and its show-or-hide listener,
        // just as a user click would.
        if (_firstIndexToOpen == -1)
            ChangePage(0);
        else
            _buttons[_firstIndexToOpen].Button.onClick?.Invoke();
    }

    /// <summary>
    /// Appends to _buttons, so a button's position in the list equals its page index.
    /// </summary>
    private IngredientButton SpawnButton(Transform parent, bool ingredientInside)
    {
        IngredientButton newButton = Instantiate(_ingredientButtonPrefab, parent);
        newButton.IsIngredientInside = ingredientInside;
        _buttons.Add(newButton);
        return newButton;
    }

    /// <summary>
    /// Every button opens its own page, using the index captured at creation. Inner buttons start
    /// inactive. A top-level button with inner ingredients also shows exactly those buttons, and
    /// one without inner ingredients hides all of them.
    /// </summary>
    private void SpawnButton(IngredientParameters ingredient, int index, List<int> indexs = null, bool ingredientInside = false)
    {
        // Создаем кнопку
        Transform parent = ingredientInside ? _buttonsIngredientInsideContent : _buttonsContent;
        var newButton = SpawnButton(parent, ingredientInside);
        newButton.SetIcon(ingredient);

        // Основное кнопочное действие
        newButton.SetButtonListener(() => { ChangeToPage(index); });

        //Доп. кнопочные действия
        if (ingredientInside)
        {
            newButton.gameObject.SetActive(false);
        }
        else
        {
            if (indexs != null && indexs.Count > 0)
            {
                newButton.SetButtonListener(() => { AddAdditionalButtons(indexs); });
            }
            else
            {
                newButton.SetButtonListener(() => { RemoveAdditionalButtons(); });
            }
        }       
    }

    private void AddAdditionalButtons(List<int> indexs)
    {
        // Hiding first keeps the inner buttons of a previously chosen ingredient from staying
        // visible.
        RemoveAdditionalButtons();

        foreach (int i in indexs)
        {
            _buttons[i].gameObject.SetActive(true);
        }
    }

    private void RemoveAdditionalButtons()
    {
        foreach (var button in _buttons)
        {
            if (button.IsIngredientInside)
            {
                button.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Добавляет поля информации об ингредиенте в страницу
    /// </summary>
    /// <param name="contents"></param>
    /// <param name="parent"></param>
    private void SpawnIngredientContent(AdditionalInfoFieldContent[] contents, Transform parent)
    {
        foreach (AdditionalInfoFieldContent content in contents)
        {
            AdditionalInfoField additionalInfoField = Instantiate(_additionalInfoFieldPrefab, parent);
            additionalInfoField.Initialize(content);
            _spawnedObjects.Add(additionalInfoField.gameObject);
        }
        // This acts on every field spawned so far, not just this page's, and turns them all on
        // with zero duration.
        FadeActiveFields(true, 0f);
    }

    private void FadeActiveFields(bool toggle, float duration, float waitBefore = 0f)
    {
        foreach (GameObject spawnedObject in _spawnedObjects)
        {
            if (spawnedObject.TryGetComponent(out AdditionalInfoField infoField))
            {
                infoField.Toggle(toggle, duration, waitBefore);
            }
        }
    }

    /// <summary>
    /// Left empty so the base class's button activation and page number display do nothing in this
    /// popup.
    /// </summary>
    protected override void HandleButtonsActivation()
    {

    }

    protected override void HandlePageNumberDisplay()
    {

    }
}
