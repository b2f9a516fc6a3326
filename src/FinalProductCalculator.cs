/*
 * Extension methods that turn an order or a finished product into a float score. The Order and
 * FinalProduct overloads each reduce their input to a list of ingredient parameters and pass it,
 * with decorations, to the list overload. That overload scores the chocolate of the first entry:
 * additives and fillings by weight or count, icing by count, then the chocolate type and
 * decorations, and finally scales by quality and by how many entries the list holds. Each overload
 * returns false with a score of zero when its input cannot be scored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public static class FinalProductCalculator
{
    public static bool CalculateScore(this FinalProductCalculatorValues calculatorValues, Order order, out float score)
    {
        score = 0;
        if (order == null) return false;
        if (calculatorValues == null) return false;
        List<IngredientParameters> orderProducts = new();
        // One entry is added per unit of Quantity; a non-chocolate order contributes its inner
        // chocolate, and units where none is found add nothing, so a Quantity of 0 or a missing
        // chocolate ends in false from the list overload.
        for (int i = 0; i < order.Quantity; i++)
        {
            if (order.OrderParameters.Type == IngredientType.Chocolate)
            {
                orderProducts.Add(order.OrderParameters);
            }
            else if (IngredientUtilities.TryGetIngredientParameterForType(order.OrderParameters, IngredientType.Chocolate, out IngredientParameters chocolateIngredientParameters))
            {
                orderProducts.Add(new IngredientParameters(chocolateIngredientParameters, calculateQuality: false));
            }
        }

        return CalculateScore(calculatorValues, orderProducts, out score, order.Decorations);
    }

    public static bool CalculateScore(this FinalProductCalculatorValues calculatorValues, FinalProduct finalProduct, out float score)
    {
        score = 0;
        if (finalProduct == null) return false;
        if (calculatorValues == null) return false;
        List<IngredientParameters> finalProducts = finalProduct.IngredientParameters.GetAllIngredientParameters(true);
        // Fails when the flattened ingredients contain no chocolate.
        if (!IngredientUtilities.TryGetIngredientParameterForType(finalProducts, IngredientType.Chocolate, out IngredientParameters chocolateIngredientParameters)) return false;
        if (finalProducts == null || finalProducts.Count <= 0) return false;

        return CalculateScore(calculatorValues, finalProducts, out score, finalProduct.Decorations);
    }

    public static bool CalculateScore(this FinalProductCalculatorValues calculatorValues, List<IngredientParameters> finalProducts, out float score, List<FinalProductDecoration> decorations = null)
    {
        score = 0;
        if (finalProducts == null || finalProducts.Count <= 0) return false;
        if (calculatorValues == null) return false;
        // Only the first entry is inspected for ingredients; the list's length feeds only the
        // quantity multiplier.
        IngredientParameters testParameters = finalProducts[0];
        if (testParameters == null) return false;
        IngredientParameters finalProduct = testParameters;
        if (testParameters.Type != IngredientType.Chocolate && !IngredientUtilities.TryGetIngredientParameterForType(testParameters, IngredientType.Chocolate, out finalProduct)) return false;
        // Starts at the chocolate's full amount; weight-based additive and filling passes subtract
        // their weight, so the chocolate-type score counts only what remains.
        int weightOfChocolate = finalProduct.Amount.Value;
        CalculateScoreForUseType(IngredientUseType.Additive, calculatorValues, finalProduct, ref score, ref weightOfChocolate, true);
        CalculateScoreForUseType(IngredientUseType.Filling, calculatorValues, finalProduct, ref score, ref weightOfChocolate, true);
        // Icing is forced to count-based scoring, so its weight is never subtracted.
        CalculateScoreForUseType(IngredientUseType.Icing, calculatorValues, finalProduct, ref score, ref weightOfChocolate, false, true);
        CalculateChocolateTypeScore(calculatorValues, finalProduct, ref score, weightOfChocolate);
        if (decorations != null && decorations.Count > 0)
        {
            CalculateScoreForDecorations(calculatorValues, decorations, ref score);
        }

        score *= CreateMultiplier((int)finalProduct.Quality);
        // Example: 3 entries with a QuantitiyMultiplier of 2 give 6, a factor of 1.6; a quality of
        // 2 on the line before gives 1.2.
        score *= CreateMultiplier(finalProducts.Count * calculatorValues.QuantitiyMultiplier);
        return true;
    }

    private static void CalculateScoreForUseType(IngredientUseType useType, FinalProductCalculatorValues calculatorValues, IngredientParameters finalProduct, ref float score, ref int weightOfChocolate, bool changeWeight = true, bool forceTypeBased = false)
    {
        if (finalProduct == null) return;
        if (calculatorValues == null) return;
        calculatorValues.ValueForUseType.TryGetValue(useType, out var valueForUseType);
        List<IngredientParameters> ingredientParametersList = finalProduct.GetAllIngredientParameters(true);
        // When no ingredient has this use type, score and weight stay untouched.
        if (ingredientParametersList.All(ingredient => ingredient.UseType != useType)) return;
        List<IngredientParameters> ingredientsWithProperUseType = ingredientParametersList.Where(ingredient => ingredient.UseType == useType).ToList();
        if (calculatorValues.IsWeightBased && !forceTypeBased)
        {
            int weight = ingredientsWithProperUseType.Sum(ingredient => ingredient.Amount.Value);
            weightOfChocolate -= weight;
            // Example: fillings of 20 and 30 with a value of 2 give 50 * 2 * 1.2 = 120 and remove
            // 50 from the chocolate weight.
            score += weight * valueForUseType * CreateMultiplier(ingredientsWithProperUseType.Count);
        }
        else
        {
            // Example: a value of 4 and two icings give 4 * 2 * 1.2 = 9.6.
            score += valueForUseType * ingredientsWithProperUseType.Count * CreateMultiplier(ingredientsWithProperUseType.Count);
        }
    }

    private static void CalculateScoreForDecorations(FinalProductCalculatorValues calculatorValues, List<FinalProductDecoration> decorations, ref float score)
    {
        if (decorations == null || decorations.Count <= 0) return;
        if (calculatorValues == null) return;
        calculatorValues.ValueForUseType.TryGetValue(IngredientUseType.Decoration, out var valueForUseType);
        score += valueForUseType * decorations.Count * CreateMultiplier(decorations.Count);
    }

    private static void CalculateChocolateTypeScore(FinalProductCalculatorValues calculatorValues, IngredientParameters finalProduct, ref float score, int weightOfChocolate)
    {
        if (finalProduct == null) return;
        if (finalProduct.Type != IngredientType.Chocolate) return;
        calculatorValues.ValueForChocolateType.TryGetValue(IngredientUtilities.GetChocolateType(finalProduct), out var valueForChocolateType);
        // Weight-based mode multiplies by the chocolate weight left after the additive and filling
        // passes; otherwise the value is added once.
        score += calculatorValues.IsWeightBased ? weightOfChocolate * valueForChocolateType : valueForChocolateType;
    }

    private static float CreateMultiplier(int decimalPart, int integerPart = 1)
    {
        // Returns integerPart plus one tenth of decimalPart, so 3 gives 1.3 and 0 gives 1.
        return integerPart + decimalPart / 10f;
    }
}
