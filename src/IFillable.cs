/*
 * Provides a default implementation that lets a container accept ingredients. TryFillBy and
 * TryAddIngredient first trim the incoming portion to the free space, using CalculatePortionSize,
 * CanBeFilled and IsThereEnoughSpace. The ingredient is then either appended as a new entry or
 * merged into an existing entry of the same type. Merging either raises the existing entry's
 * Amount or, when both sides carry inner ingredients, moves a portion of one randomly chosen inner
 * ingredient across. After each change the container's Amount is recomputed as the sum of its
 * entries.
 */
using System;
using System.Linq;

public interface IFillable
{
    bool CanBeFilledByOtherContainer { get; set; }
    ReferenceValue<int> Amount { get; set; }
    ObservableList<IngredientParameters> IngredientsParameters { get; set; }
    bool CanStoreMultipleIngredients { get; set; }
    bool IsBeingFilled { get; set; }
    bool CanBeUsedWhileBeingFilled { get; set; }
    IPourable Pourable { get; set; }
    Action<IngredientParameters> NewIngredientAdded { get; set; }
    ObbeRelLogger.Logger Logger { get; set; }

    void OnNewIngredientAdded(IngredientParameters ingredient);
    void AdditionalOperationsOnStartFilling();
    void AdditionalOperationsOnStopFilling();

    /// <summary>
    /// An unclamped Amount means unlimited space, so this returns true with spaceLeft left at -1.
    /// For example, Max 10, Value 7 and amount 5 give spaceLeft 3 and false. It also creates Amount
    /// at 0 when it is null, so calling it can change state.
    /// </summary>
    public bool IsThereEnoughSpace(out int spaceLeft, int amount = 1)
    {
        spaceLeft = -1;

        if (Amount == null)
            Amount = new ReferenceValue<int>(0);

        if (Amount.IsClamped == false)
            return true;
            
        spaceLeft = Amount.Max - Amount.Value;
        return Amount.Value + amount <= Amount.Max;
    }

    public bool CanBeFilled(IngredientParameters ingredient, out int spaceLeft, int amount = 1)
    {
        spaceLeft = -1;

        if (ingredient == null)
            return false;

        // An empty or null list accepts any type. A type that is not already held is refused only
        // when the container cannot store multiple ingredients, and then spaceLeft stays -1.
        if (IngredientsParameters is { Count: > 0 } && IngredientsParameters.All(ingredientParameters => ingredientParameters.Type != ingredient.Type)
            && false == CanStoreMultipleIngredients)
            return false;

        return IsThereEnoughSpace(out spaceLeft, amount);
    }

    private bool CheckIfNewIngredient(IngredientParameters ingredient)
    {
        if (ingredient == null)
            return false;

        // A false result is not always a failure. For a type already held, TryAddIngredient goes
        // on to merge it into the existing entry.
        if (IngredientsParameters.Any(ingredientParameters => ingredientParameters.Type == ingredient.Type) || ingredient.PortionSize <= 0)
            return false;

        AddNewIngredient(ingredient);
        return true;
    }

    private bool TryToFindMatchingExistingChocolate(IngredientParameters ingredient, ref IngredientParameters existingIngredient)
    {
        // existingIngredient is overwritten only when a chocolate with the same ChocolateType
        // parameter is found.
        var existingChocolate = IngredientsParameters.FirstOrDefault(parameters =>
            parameters.Type == IngredientType.Chocolate && IngredientUtilities.TryCompareParameterValue(parameters, ingredient, ParameterType.ChocolateType));

        if (existingChocolate is null)
            return false;

        existingIngredient = existingChocolate;
        return true;
    }

    public bool TryAddIngredient(IngredientParameters ingredient)
    {
        if (ingredient == null)
            return false;

        // The portion is trimmed before anything is stored, so every later step uses the reduced
        // PortionSize.
        if (CalculatePortionSize(ref ingredient) == false)
            return false;

        if (IngredientsParameters == null)
            IngredientsParameters = new ObservableList<IngredientParameters>();

        if (CheckIfNewIngredient(ingredient))
            return true;

        return TryToFindAndUpdateExistingIngredient(ref ingredient);
    }

    /// <summary>
    /// This mutates the caller's ingredient object. For example, Max 10, Value 8 and PortionSize 5
    /// make CanBeFilled false with spaceLeft 2, so PortionSize becomes 2. A refused type leaves
    /// spaceLeft at -1, so it returns false.
    /// </summary>
    private bool CalculatePortionSize(ref IngredientParameters ingredient)
    {
        if (CanBeFilled(ingredient, out var spaceLeft, ingredient.PortionSize))
            return true;

        if (spaceLeft <= 0)
            return false;

        ingredient.PortionSize = spaceLeft;
        return true;
    }

    private bool TryToFindAndUpdateExistingIngredient(ref IngredientParameters ingredient)
    {
        var ingredientType = ingredient.Type;
        var existingIngredient = IngredientsParameters.FirstOrDefault(parameters => parameters.Type == ingredientType);
        if (existingIngredient == null)
            return false;
        
        // A chocolate whose chocolate type matches no held chocolate is stored as a separate
        // entry, even though its Type is already present.
        if(existingIngredient.Type == IngredientType.Chocolate)
            if(false == TryToFindMatchingExistingChocolate(ingredient, ref existingIngredient))
            {
                AddNewIngredient(ingredient);
                return true;
            }

        // Inner ingredients are moved only when both sides have some. Otherwise the whole portion
        // is added to the existing entry's Amount.
        if(existingIngredient.IngredientsInside is { Count: > 0 } && ingredient.IngredientsInside is { Count: > 0 })
        {
            if (false == TryToMoveAmountsBetweenIngredients(ref ingredient, ref existingIngredient))
                return false; 
        }
        else
        {
            existingIngredient.Amount.Value += ingredient.PortionSize;
        }

        IngredientUtilities.CompareAndSetAccordingly(existingIngredient, ingredient);

        RefreshAmount();

        return true;
    }

    /// <summary>
    /// This takes PortionSize from one random inner ingredient of the incoming ingredient. It adds
    /// that portion to the inner entry of the same type on the existing ingredient, or creates such
    /// an entry. It returns false only when no random inner ingredient is obtained.
    /// </summary>
    private static bool TryToMoveAmountsBetweenIngredients(ref IngredientParameters ingredient, ref IngredientParameters existingIngredient)
    {
        IngredientUtilities.TryGetRandomIngredient(ingredient.IngredientsInside, out var randomIngredient);
        if (randomIngredient == null)
            return false;

        // This check runs before the subtraction, so PortionSize may already be clipped to what
        // the inner ingredient holds.
        CheckIfIngredientShouldBeRemoved(ingredient, randomIngredient);

        randomIngredient.Amount.Value -= ingredient.PortionSize;

        var ingredientInsideType = randomIngredient.Type;
        var existingIngredientInside = existingIngredient.IngredientsInside.FirstOrDefault(ingredientParameters => ingredientParameters.Type == ingredientInsideType);
        if (existingIngredientInside != null)
        {
            existingIngredientInside.Amount.Value += ingredient.PortionSize;
        }
        else
        {
            existingIngredient.IngredientsInside.Add(new IngredientParameters(ingredientInsideType, randomIngredient.UseType,
                randomIngredient.Quality, randomIngredient.Consistency, randomIngredient.PhysicalForm, ingredient.PortionSize, ingredient.PortionSize, randomIngredient.Temperature.Value, 200,
                randomIngredient.IngredientsInside, false, true, randomIngredient.Parameters));
        }
        
        existingIngredient.UpdateAmount(-1);
        return true;
    }

    public void RefreshAmount()
    {
        // A null or empty list leaves Amount unchanged. Otherwise entries of 3 and 4 give an
        // Amount of 7.
        if (IngredientsParameters is not { Count: > 0 }) return;
        Amount.Value = IngredientsParameters.Sum(parameters => parameters.Amount.Value);
    }

    public bool TryFillBy(IngredientParameters ingredient)
    {
        if (ingredient == null)
            return false;
        
        return TryAddIngredient(ingredient);
    }

    private void AddNewIngredient(IngredientParameters ingredient)
    {
        var newIngredient = new IngredientParameters(ingredient.Type, ingredient.UseType,
            ingredient.Quality, ingredient.Consistency, ingredient.PhysicalForm, ingredient.PortionSize, ingredient.PortionSize, ingredient.Temperature.Value, ingredient.Temperature.Max, 
            ingredient.IngredientsInside, false, true, ingredient.Parameters);

        if (ingredient.IngredientsInside is { Count: > 0 })
        {
            foreach (var ingredientInside in newIngredient.IngredientsInside)
            {
                // The inner amounts of the new entry are reset so that only the portion moved
                // below counts.
                ingredientInside.Amount.Value = 0;
            }
        
            IngredientUtilities.TryGetRandomIngredient(ingredient.IngredientsInside, out var randomIngredient);
                
            if (randomIngredient != null)
            {
                var existingIngredientInside = newIngredient.IngredientsInside
                    .FirstOrDefault(ingredientParameters => ingredientParameters.Type == randomIngredient.Type);

                if (existingIngredientInside != null)
                {
                    CheckIfIngredientShouldBeRemoved(ingredient, randomIngredient);
                
                    randomIngredient.Amount.Value -= ingredient.PortionSize;
                    existingIngredientInside.Amount.Value += ingredient.PortionSize;
                    
                    newIngredient.UpdateAmount(-1);
                }
            }
        }

        IngredientsParameters.Add(newIngredient);
        
        RefreshAmount();

        // The event fires after the entry is added and Amount is refreshed, so handlers see the
        // updated total.
        NewIngredientAdded?.Invoke(newIngredient);
    }

    /// <summary>
    /// Nothing changes while the inner ingredient holds more than the portion. For example, inner
    /// amount 2 and portion 5 clip PortionSize to 2. For chocolate, an additive inner ingredient is
    /// then removed from the incoming ingredient's list.
    /// </summary>
    private static void CheckIfIngredientShouldBeRemoved(IngredientParameters ingredient, IngredientParameters ingredientInside)
    {
        if (ingredientInside.Amount.Value - ingredient.PortionSize > 0)
            return;

        ingredient.PortionSize = ingredientInside.Amount.Value;

        if (ingredient.Type == IngredientType.Chocolate && ingredientInside.UseType == IngredientUseType.Additive)
            ingredient.IngredientsInside.Remove(ingredientInside);

    }
}
