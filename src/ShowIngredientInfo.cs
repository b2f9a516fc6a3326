/*
 * Info display for an ingredient. While this instance is the one currently shown, it sends the
 * ingredient's GetInfo fields to the info panel. It then refreshes the panel's radar chart with
 * the ingredient's stats, skipping the chart when there are no ingredient points or no chart.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShowIngredientInfo : ShowAdditionalInfo
{
    [SerializeField] private Ingredient _ingredient;


    public override void ShowInfo()
    {
        base.ShowInfo();
    }

    public override void UpdateText()
    {
        if (AdditionalInfo == null)
        {
            return;
        }

        if (_ingredient == null)
        {
            return;
        }

        IHasInfo ingredientInfo = _ingredient;
        if (ingredientInfo == null)
        {
            Debug.LogError($"Ingredient {_ingredient.name} doesn't have info! IHasInfo interface is not implemented!");
        }

        if (AdditionalInfo.CheckCurrentShowAdditionalInfo(this))
        {
            AdditionalInfo.SetAdditionalInfoText(ingredientInfo.GetInfo());
        }

        // The chart refresh runs even when this instance isn't the one currently shown.
        UpdateChart();
    }

    private void UpdateChart()
    {
        if (_ingredient.GetIngredientStats().IngredientPoints.Length <= 0)
        {
            return;
        }

        if (AdditionalInfo.RadarChart == null)
        {
            return;
        }

        AdditionalInfo.RadarChart.UpdateRadarChart(_ingredient.GetIngredientStats());
    }
}
