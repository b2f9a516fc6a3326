/*
 * Provides default helpers for objects that transform their ingredients as a progress counter
 * advances. OnReady runs the implementer's Transform and then resets Progress to zero.
 * TransformIngredients copies selected fields from a template ingredient onto every held
 * ingredient. Changes to the list end with RefreshAmount, which sums ingredient amounts into
 * Amount and refreshes the info text.
 */
using System.Linq;

public interface ITransformable
{
  ReferenceValue<int> Amount { get; set; }
  ObservableList<IngredientParameters> IngredientsParameters { get; set; }
  ClampedValue Progress { get; set; }
  ShowAdditionalInfo AdditionalInfo { get; set; }
  bool CanBeTransformed { get; set; }
  void Transform(bool failed = false);

  public void UpdateProgress()
  {
    // Progress must be assigned before this is called.
    Progress.Value += 1;
  }

  public void OnReady()
  {
    Transform();
    if (Progress != null)
      Progress.Value = 0;
  }

  public void TransformIngredients(IngredientParameters ingredientParameters, bool transformType = false, bool transformUseType = false,
    bool transformAmount = false, bool transformTemperature = false, bool transformConsistency = false, bool transformQuality = false)
  {
    if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
      return;

    foreach (var ingredient in IngredientsParameters)
    {
      if (transformType)
      {
        // Each flag copies one field from the template; with every flag false, no field changes
        // but RefreshAmount still runs.
        ingredient.Type = ingredientParameters.Type;
      }

      if (transformUseType)
      {
        ingredient.UseType = ingredientParameters.UseType;
      }

      if (transformQuality)
      {
        ingredient.Quality = ingredientParameters.Quality;
      }

      if (transformConsistency)
      {
        ingredient.Consistency = ingredientParameters.Consistency;
      }

      if (transformAmount)
      {
        ingredient.Amount.Value = ingredientParameters.Amount.Value;
      }

      if (transformTemperature)
      {
        ingredient.Temperature.Value = ingredientParameters.Temperature.Value;
      }
    }

    RefreshAmount();
  }

  public void ClearIngredients()
  {
    if (IngredientsParameters != null && IngredientsParameters.Count > 0)
      IngredientsParameters.Clear();
    RefreshAmount();
  }

  public void RefreshAmount()
  {
    if (IngredientsParameters == null || IngredientsParameters.Count == 0)
    {
      // An empty list returns here, before the info text is updated.
      Amount.Value = 0;
      return;
    }

    Amount.Value = IngredientsParameters.Sum(ingredient => ingredient.Amount.Value);

    if (AdditionalInfo != null)
      AdditionalInfo.UpdateText();
  }
}
