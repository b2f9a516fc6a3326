/*
 * Cleaning for items that hold ingredients. Clean only calls ResetAmount, which empties the
 * ingredient list, sets Amount to its minimum when the list is empty, and refreshes the info text
 * if there is any.
 */
using System.Linq;
using UnityEngine;

public interface ICleanable
{
    ObservableList<IngredientParameters> IngredientsParameters { get; set; }
    ReferenceValue<int> Amount { get; set; }
    ShowAdditionalInfo AdditionalInfo { get; set; }
    bool CheckIfCanBeCleaned();
    public void Clean(bool generateWaste)
    {
        ResetAmount();
    }

    public void ResetAmount()
    {
        if(IngredientsParameters != null && IngredientsParameters.Count > 0) IngredientsParameters.Clear();

        // Creates Amount on first use, so the writes below never meet a null reference.
        Amount ??= new ReferenceValue<int>(0);
        if(IngredientsParameters == null || IngredientsParameters.Count == 0)
        {
            Amount.Value = Amount.Min;
            if(AdditionalInfo != null) AdditionalInfo.UpdateText();
            return;
        }

        Amount.Value = IngredientsParameters.Sum(ingredient => ingredient.Amount.Value);
        if(AdditionalInfo != null) AdditionalInfo.UpdateText();
    }
}
