/*
 * Fills a recipe-book page with one row per recipe that is visible in the book, filtered by a
 * category dropdown. The first open reads the recipes from the recipe manager, sorts them by
 * category and builds the dropdown. Building the dropdown immediately applies its current
 * selection. Each selection reuses a pool of row instances: rows are spawned only when more are
 * needed, and surplus rows are hidden. The first visible row is handed to the recipe calculator.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Manufacture;

public class BookRecipesPage : BaseBookPage
{
    /// <summary>
    /// Injected by the service locator; while it is null the page stays uninitialized and retries
    /// on each open.
    /// </summary>
    [ServiceLocatorComponent] private RecipeManager _recipeManager;

    [SerializeField] private RectTransform _content;
    [SerializeField] private RecipeBook _recipeBookPrefab;

    [SerializeField] private RecipeCalculator _recipeCalculator;

    [SerializeField] private TMP_Dropdown _categoriesDropdown;

    [SerializeField] private LayoutGroupFixer _layoutGroupFixer;

    private bool _initialized;

    /// <summary>
    /// Visible recipes sorted by category, filled once in Initialize(); every category filter reads
    /// from this list.
    /// </summary>
    private List<RecipeContainer> _allRecipes = new List<RecipeContainer>();
    /// <summary>
    /// Every row instance created so far, in spawn order; rows are hidden, never destroyed.
    /// </summary>
    private List<RecipeBook> _spawnedFields = new List<RecipeBook>();
    /// <summary>
    /// Invariant kept by PoolFields: always the first N entries of _spawnedFields, in the same
    /// order, so index i lines up with recipe i.
    /// </summary>
    private List<RecipeBook> _activeFields = new List<RecipeBook>();

    /// <summary>
    /// Pairs each dropdown option with its category, so the selected option can be mapped back to a
    /// category by reference.
    /// </summary>
    private List<OptionDataObject<RecipeCategory>> _categoriesOptionList =
        new List<OptionDataObject<RecipeCategory>>();

    public override void OpenPage()
    {
        base.OpenPage();

        if (!_initialized)
        {
            // Runs the one-time setup, which also fills the rows through the dropdown's current
            // selection.
            Initialize();
        }

        // Recomputes the layout in the same frame so rows that have just been activated are sized
        // and placed before they are drawn.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_content);
    }

    private void Initialize()
    {
        if (_recipeManager == null)
        {
            return;
        }

        _allRecipes =
            new List<RecipeContainer>(_recipeManager.Recipes.Where(recipe => recipe.IsVisibleInBook).ToList());

        // OrderBy is stable, so recipes within one category keep the order the manager gave them.
        _allRecipes = _allRecipes.OrderBy(recipe => recipe.RecipeCategory).ToList();

        CreateDropdown();

        _initialized = true;
    }

    public void Initialize(RecipeCategory recipeCategory)
    {
        // All skips filtering and shows the whole sorted list.
        if (recipeCategory == RecipeCategory.All)
        {
            Initialize(_allRecipes);
            return;
        }

        List<RecipeContainer> recipesByCategory =
            new List<RecipeContainer>(_allRecipes.Where(recipe => recipe.RecipeCategory == recipeCategory).ToList());

        Initialize(recipesByCategory);
    }

    private void Initialize(List<RecipeContainer> recipes)
    {
        // Resizing is skipped when the count already matches; the existing rows are then
        // re-initialized with the new recipes.
        if (recipes.Count != _activeFields.Count)
        {
            PoolFields(recipes.Count);
        }

        for (int i = 0; i < recipes.Count; i++)
        {
            _activeFields[i].Initialize(recipes[i], _recipeCalculator);
            _activeFields[i].gameObject.SetActive(true);
        }

        // With zero recipes PoolFields(0) leaves this list empty, so the calculator is not given a
        // row.
        if (_activeFields is { Count: > 0 })
        {
            _recipeCalculator.Initialize(_activeFields.First());
        }

        _layoutGroupFixer.StartFix();
    }

    private void PoolFields(int count)
    {
        // Example: with 3 spawned rows and count 5, two rows are instantiated first; with count 2,
        // only the loop below hides row index 2.
        if (count > _spawnedFields.Count)
        {
            SpawnFields(count);
        }

        for (int i = 0; i < count; i++)
        {
            if (!_activeFields.Contains(_spawnedFields[i]))
            {
                _activeFields.Add(_spawnedFields[i]);
                _spawnedFields[i].gameObject.SetActive(true);
            }
        }

        // Walks backwards from the last spawned row down to index count, dropping each one from
        // the active list and hiding it.
        for (int i = _spawnedFields.Count - 1; i >= count; i--)
        {
            if (_activeFields.Contains(_spawnedFields[i]))
            {
                _activeFields.Remove(_spawnedFields[i]);
            }

            _spawnedFields[i].gameObject.SetActive(false);
        }
    }

    private void SpawnFields(int count)
    {
        // Instantiates under _content until the pool holds exactly count rows; callers only use
        // this when count is larger than the pool.
        while (_spawnedFields.Count != count)
        {
            RecipeBook recipeBook = Instantiate(_recipeBookPrefab, _content);
            _spawnedFields.Add(recipeBook);
        }
    }

    private void CreateDropdown()
    {
        _categoriesOptionList.Clear();
        _categoriesDropdown.ClearOptions();

        List<TMP_Dropdown.OptionData> optionsList = new();

        // Enum.GetValues yields every category, All included, so the dropdown offers one option
        // per enum value, ordered by value.
        foreach (RecipeCategory recipeCategory in System.Enum.GetValues(typeof(RecipeCategory)))
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();
            optionData.text = TranslationKeys.GetTranslation(TranslationKeys.RecipesCategory,
                recipeCategory.ToString());

            OptionDataObject<RecipeCategory> optionDataObject = new(recipeCategory, optionData);

            _categoriesOptionList.Add(optionDataObject);
            optionsList.Add(optionData);
        }

        _categoriesDropdown.AddOptions(optionsList);
        // Applies the default selection right away so the page is filled on the first open.
        OnDropdownChange();
    }

    public void OnDropdownChange()
    {
        int index = _categoriesDropdown.value;

        // The lookup matches OptionData by reference, because the same instances were both stored
        // in _categoriesOptionList and given to the dropdown.
        RecipeCategory category = _categoriesOptionList.FirstOrDefault(item =>
            item.OptionData == _categoriesDropdown.options[index]).OptionObject;

        Initialize(category);
    }
}
