/*
 * Shows statistics in the book as title/value rows: completed orders, orders completed on time,
 * the total number of chocolates made, one indented row for each ingredient quality, and the
 * number of sales from the vending machine. Each open rebuilds the content from the stats and
 * orders managers. The rows are placed in a pool of field instances that grows as needed and hides
 * its surplus. Quality rows get a title color from the visuals manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BookStatsPage : BaseBookPage
{
    [ServiceLocatorComponent] protected StatsManager _statsManager;
    [ServiceLocatorComponent] protected OrdersManager _ordersManager;
    [ServiceLocatorComponent] protected VisualsManager _visualsManager;

    [SerializeField] private AdditionalInfoField _additionalInfoFieldPrefab;

    /// <summary>
    /// Parent for the spawned rows.
    /// </summary>
    [SerializeField] private Transform _contnetSpawn;

    [SerializeField] private Leaderboard _leaderboards;

    /// <summary>
    /// Both ActionStat fields supply the Guid keys looked up in the statistics dictionary.
    /// </summary>
    [SerializeField] private ActionStat _madeChocolateBars;
    [SerializeField] private ActionStat _chocomatSolds;

    private List<AdditionalInfoField> _spawnedFields = new List<AdditionalInfoField>();
    /// <summary>
    /// Kept equal to the first N entries of _spawnedFields, in order, so index i shows content row
    /// i.
    /// </summary>
    private List<AdditionalInfoField> _activeFields = new List<AdditionalInfoField>();

    public override void OpenPage()
    {
        base.OpenPage();
        SetValues();
    }

    public override void ClosePage()
    {
        base.ClosePage();
    }

    private void SetValues()
    {
        // Only the made-chocolate stat is checked here; with it unassigned, the page keeps
        // whatever rows it last showed.
        if (_madeChocolateBars == null)
        {
            Debug.LogWarning( $"ActionStat is null in {this}");
            return;
        }

        List<AdditionalInfoFieldContent> additionalInfoFieldContents = CreateContent();

        if (additionalInfoFieldContents.Count != _activeFields.Count)
        {
            PoolFields(additionalInfoFieldContents.Count);
        }

        for (int i = 0; i < additionalInfoFieldContents.Count; i++)
        {
            _activeFields[i].Initialize(additionalInfoFieldContents[i]);
            _activeFields[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The number of rows is 4 fixed rows plus one per IngredientQuality value, and SetValues sizes
    /// the pool to match.
    /// </summary>
    private List<AdditionalInfoFieldContent> CreateContent()
    {
        List<ChocolateStatData> finalChocolates = new List<ChocolateStatData>();
        List<IntActionStatData> soldChocolates = new List<IntActionStatData>();

        // A missing key leaves the list empty, so that stat shows 0 instead of failing the lookup.
        if (_statsManager.Statistics.ContainsKey(_madeChocolateBars.Guid))
        {
            // Each recorded entry is cast with 'as', which gives null for an entry of another type
            // instead of throwing.
            finalChocolates = _statsManager.Statistics[_madeChocolateBars.Guid]
                .Select(chocolate => chocolate as ChocolateStatData).ToList();
        }

        if (_statsManager.Statistics.ContainsKey(_chocomatSolds.Guid))
        {
            soldChocolates = _statsManager.Statistics[_chocomatSolds.Guid]
                .Select(solds => solds as IntActionStatData).ToList();
        }

        List<AdditionalInfoFieldContent> content = new();

        AdditionalInfoFieldContent completedOrders = new($"{TranslationKeys.CompletedOrders}:",
            $"{_ordersManager.CompletedOrders()}");
        content.Add(completedOrders);

        AdditionalInfoFieldContent completedOrdersOnTime = new(
            $"{TranslationKeys.CompletedOrdersOnTime}:",
            $"{_ordersManager.CompletedOrdersOnTime()}");

        content.Add(completedOrdersOnTime);

        AdditionalInfoFieldContent madeChocolateTotals =
            new(
                $"{TranslationKeys.MadeChocolate}:",
                $"{finalChocolates.Count}");
        content.Add(madeChocolateTotals);

        foreach (IngredientQuality quality in System.Enum.GetValues(typeof(IngredientQuality)))
        {
            AdditionalInfoFieldContent madeChocolate = new(
                $"     {TranslationKeys.GetTranslation($"{TranslationKeys.IngredientsQualityPrefix}", quality.ToString())}:",
                $"{GetValueOfQuality(finalChocolates, quality)}");

            madeChocolate.TitleColor = QualityColor(quality);

            content.Add(madeChocolate);
        }

        AdditionalInfoFieldContent soldChocolate = new(
            $"{TranslationKeys.SoldInChocolateVendingMachine}",
            $"{soldChocolates.Count()}");
        content.Add(soldChocolate);

        return content;
    }

    /// <summary>
    /// Counts the made chocolates of one quality, comparing the stored int with the enum's numeric
    /// value; for example, three entries with Quality equal to (int)Refined give 3 for Refined.
    /// </summary>
    private int GetValueOfQuality(List<ChocolateStatData> finalChocolates, IngredientQuality quality)
    {
        if (finalChocolates == null)
        {
            return 0;
        }

        return finalChocolates.Count(item => item.Quality == (int)quality);
    }

    private Color QualityColor(IngredientQuality quality)
    {
        // White is kept for any quality value that the switch does not list.
        Color finalColor = Color.white;

        switch (quality)
        {
            case IngredientQuality.Defective:
                finalColor = _visualsManager.GetColor(ColorType.Error);
                break;
            case IngredientQuality.Basic:
                finalColor = _visualsManager.GetColor(ColorType.Parameter);
                break;
            case IngredientQuality.Refined:
                finalColor = _visualsManager.GetColor(ColorType.Success);
                break;
            case IngredientQuality.Artisan:
                finalColor = _visualsManager.GetColor(ColorType.Epic);
                break;
            case IngredientQuality.Gourmet:
                finalColor = _visualsManager.GetColor(ColorType.Legendary);
                break;
        }

        return finalColor;
    }

    private void PoolFields(int count)
    {
        // Grows the pool to count, activates rows 0..count-1, and hides every row from count
        // upward, walking backwards.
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
        // Spawns until the pool holds exactly count rows; it is called only when count exceeds the
        // current pool.
        while (_spawnedFields.Count != count)
        {
            AdditionalInfoField additionalInfoField =
                Instantiate(_additionalInfoFieldPrefab, _contnetSpawn);
            _spawnedFields.Add(additionalInfoField);
        }
    }
}
