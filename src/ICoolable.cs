/*
 * Coolable items raise their Progress by one on each UpdateProgress call.
 */
using UnityEngine;

public interface ICoolable
{
    public ObservableList<IngredientParameters> IngredientsParameters { get; set; }
    public ClampedValue Progress { get; set; }

    public void UpdateProgress() => Progress.Value++;
}
