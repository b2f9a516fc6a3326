/*
 * Supplies default pouring behaviour for containers that hold a list of ingredients whose total is
 * mirrored in Amount. Pour uses the given ingredient or picks a random one and caps the portion to
 * what that ingredient holds. It hands the portion to an optional target, then deducts it and
 * recomputes the total. An ingredient that reaches zero is cleared and dropped from the list.
 * RefreshAmount keeps Amount equal to the sum of ingredient amounts after such changes.
 */
using System.Linq;
using ObbeRelLogger;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;
using LogType = ObbeRelLogger.LogType;

public interface IPourable
{
  bool CanPourIntoAnotherContainer { get; set; }
  ReferenceValue<int> Amount { get; set; }
  ObservableList<IngredientParameters> IngredientsParameters { get; set; }
  PouringController PouringController { get; set; }
  AnimationsContainer AnimationsContainer { get; set; }
  ShowPouringInfo ShowPouringInfo { get; set; }
  Logger Logger { get; set; }
  bool IsPourableBySyringe { get; set; }
  void AdditionalOperationsOnStartPouring();
  void AdditionalOperationsOnStopPouring();

  public void FillContainerWithRandomIngredients(int ingredientsCount)
  {
    // Each iteration appends one ingredient with every attribute rolled independently; a count of
    // zero or less adds nothing.
    for (int i = 0; i < ingredientsCount; i++)
    {
      IngredientsParameters.Add(new IngredientParameters(Utilities.GetRandomEnumValue<IngredientType>(),
        Utilities.GetRandomEnumValue<IngredientUseType>(), Utilities.GetRandomEnumValue<IngredientQuality>(),
        Utilities.GetRandomEnumValue<Consistency>(), Utilities.GetRandomEnumValue<PhysicalForm>()));
    }
  }

  public bool Pour([CanBeNull] IFillable fillable = null, int amount = 1, IngredientParameters ingredientToPour = null)
  {
    if (amount <= 0)
      return false;

    // An empty container can still pour if the caller supplies the ingredient directly.
    if ((IngredientsParameters == null || IngredientsParameters.Count <= 0) && ingredientToPour == null)
      return false;

    if (ingredientToPour == null && !IngredientUtilities.TryGetRandomIngredient(IngredientsParameters, out ingredientToPour))
      return false;

    if (ingredientToPour == null)
      return false;

    if (ingredientToPour.Amount.Value <= 0)
      return false;

    // Example: asking for 5 from an ingredient holding 3 sets PortionSize to 3, so a pour never
    // takes more than is present.
    ingredientToPour.PortionSize = amount > ingredientToPour.Amount.Value ? ingredientToPour.Amount.Value : amount;

    // With no target the portion is simply removed; if the target refuses it, nothing is deducted
    // and the call fails.
    if (fillable != null && !fillable.TryFillBy(ingredientToPour))
      return false;
    ReduceIngredientAmount(ingredientToPour);
    RefreshAmount();
    return true;
  }

  private void ReduceIngredientAmount(IngredientParameters ingredientParameters)
  {
    if (ingredientParameters == null)
      return;

    //Odejmuje od razu od dzieci (Jeśli takie istnieją/ w przypadku typu czekolada nie mogę tego zrobić, ponieważ będzie to liczone przy rozpakowywaniu)
    if (ingredientParameters.IngredientsInside is { Count: > 0 } && ingredientParameters.Type != IngredientType.Chocolate)
    {
      // Ingredients with children, other than chocolate, are reduced through UpdateAmount by one
      // unit, whatever PortionSize is.
      ingredientParameters.UpdateAmount(- 1);
    }
    else // jeśli dziecko lub rodzic nie istnieje
    {
      if (ingredientParameters.Amount.Min > 0)
        ingredientParameters.Amount.Min = 0;
      ingredientParameters.Amount.Value -= ingredientParameters.PortionSize;
    }

    // At zero or below the ingredient is cleared, removed and the total recomputed; Pour then
    // recomputes once more.
    if (ingredientParameters.Amount.Value > 0)
      return;

    IngredientTransformationUtilities.Clear(ingredientParameters);
    IngredientsParameters.Remove(ingredientParameters);
    RefreshAmount();
  }

  public bool IsThereProduct()
  {
    return Amount.Value > Amount.Min;
  }

  public void RefreshAmount()
  {
    if (IngredientsParameters == null || IngredientsParameters.Count == 0)
    {
      Amount.Value = 0;
      return;
    }

    // The total is the sum of every ingredient's Amount; for example, ingredients holding 2 and 3
    // give 5.
    Amount.Value = IngredientsParameters.Sum(ingredients => ingredients.Amount.Value);
  }

  public void StartUse(MachineElementController controller = null)
  {
    // Only a PouringController is stored; any other controller leaves the current one in place.
    if (controller is PouringController pouringController)
      PouringController = pouringController;
  }

  /// <summary>
  /// Both machine-controller hooks are inert here and report false.
  /// </summary>
  public bool CheckControllerInMachine(MachineElementController controller, ServiceLocator caller = null)
  {
    return false;
  }

  public bool UseControllerOnMachine(MachineElementController controller, ServiceLocator caller = null)
  {
    return false;
  }

  public Transform SetAnimationTarget(ItemData data)
  {
    if (AnimationsContainer == null)
    {
      Logger?.Log(LogType.Warning, nameof(IPourable), this, $"AnimationsContainer is not set in {this}");
      return null;
    }

    var targetsForAnimation = AnimationsContainer.TargetForAnimation;
    if (targetsForAnimation == null || targetsForAnimation.Count <= 0)
    {
      Logger?.Log(LogType.Warning, nameof(IPourable), this, $"AnimationsContainer.TargetForAnimation is empty in {this}");
      return null;
    }

    // The first entry whose item matches, or whose item Id is "All", wins, so list order decides
    // between specific and catch-all targets; null if none match.
    foreach (var targetForAnimation in AnimationsContainer.TargetForAnimation)
    {
      if (targetForAnimation.item == data || targetForAnimation.item.Id == "All")
        return targetForAnimation.target;
    }

    return null;
  }
}
