/*
 * Holds crystals for the tempering machine. Work checks whether a set percentage of the bowl's
 * amount is present and, if so, pours it away to shorten the run.
 */
using UnityEngine;

public class TemperingMachineFunnel : IngredientContainer
{
    [SerializeField]
    [Range(0, 100)]
    private int _percentOfCrystalsNeeded;

    public bool AreThereEnoughCrystals(int amount)
    {
        return Amount.Value >= Utilities.GetValueFromPercentage(_percentOfCrystalsNeeded, amount);
    }

    public void UseCrystals(int amount)
    {
        ((IPourable)this).Pour(null, Utilities.GetValueFromPercentage(_percentOfCrystalsNeeded, amount));
    }
}
