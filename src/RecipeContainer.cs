/*
 * Describes one recipe: its result ingredient, required ingredients, allowed power levels and
 * per-level result quality, plus flags for availability, book visibility and temperature checks.
 * CheckForIngredientsInRecipe compares available ingredient parameters against these requirements
 * and sends a notification for each failure found after the availability checks. Unavailability,
 * missing ingredients and a wrong power level end the check at once. Temperature, consistency and
 * proportion problems are all gathered before returning. GetQualityForPowerLevel picks the quality
 * of the resulting ingredient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Manufacture;

public class RecipeContainer : MonoBehaviour, IServiceLocatorComponent
{
	[ServiceLocatorComponent(true, false)]
	private NotificationsSystem _notificationsSystem;

	[Space(10f)]
	public Ingredient Result;

	[SerializeField]
	private RecipeCategory _recipeCategory;

	/// <summary>
	/// When false, neither temperature check runs.
	/// </summary>
	[SerializeField]
	private bool _needsTemperature = true;

	/// <summary>
	/// Switches from one temperature checked against the result's range to each available
	/// ingredient checked against its required ingredient's range.
	/// </summary>
	[Space(10f)]
	[SerializeField]
	private bool _checkIndividualTemperatures;

	[SerializeField]
	private bool _isVisibleInBook = true;

	[SerializeField]
	private bool _isAvailable = true;

	public List<Ingredient> RequiredIngredients;

	[Space(10f)]
	public List<PowerLevelStatus> RequiredPowerLevels;

	/// <summary>
	/// Maps a power level to the result quality; when empty, the result's own quality is used.
	/// </summary>
	public EnumEnumList<PowerLevelStatus, IngredientQuality> PowerLevelQualities;

	[Tooltip("If the box is checked, the ingredients needed for the recipe will be added to the Ingredients Inside of the new Ingredient after the transformation.")]
	[SerializeField]
	private bool _transferToIngredientsInside = true;

	public RecipeProcess RecipeProcess;

	[SerializeField]
	private ActionStat _recipeStat;

	public ServiceLocator MyServiceLocator { get; set; }

	public bool IsAvailable => _isAvailable;

	public bool NeedsTemperature => _needsTemperature;

	public bool IsVisibleInBook => _isVisibleInBook;

	public RecipeCategory RecipeCategory => _recipeCategory;

	/// <summary>
	/// Returns true only when no failure reason was collected; each check whose flag is off is
	/// skipped. transferToIngredientsInside is set before any early return.
	/// </summary>
	public bool CheckForIngredientsInRecipe(List<IngredientParameters> availableIngredients, out HashSet<FailureReason> failureReasons, out bool transferToIngredientsInside, PowerLevelStatus powerLevel, bool checkConsistency = true, bool checkOnlyBaseIngredients = true, bool checkTemperature = true, bool checkPowerLevel = true, bool checkOnlyAvailableRecipes = true, bool checkOnlyVisibleInBook = true, Consistency consistency = Consistency.None, float temperature = -1f)
	{
		transferToIngredientsInside = _transferToIngredientsInside;
		if (checkOnlyAvailableRecipes && !_isAvailable)
		{
			failureReasons = new HashSet<FailureReason> { FailureReason.Unavailable };
			return false;
		}
		if (checkOnlyVisibleInBook && !_isVisibleInBook)
		{
			failureReasons = new HashSet<FailureReason> { FailureReason.Unavailable };
			return false;
		}
		failureReasons = new HashSet<FailureReason>();
		List<IngredientParameters> requiredIngredients = new List<IngredientParameters>();
		foreach (Ingredient requiredIngredient in RequiredIngredients)
		{
			requiredIngredients.Add(requiredIngredient.IngredientParameters);
		}
		// With checkOnlyBaseIngredients, both the required types and the available list keep only
		// basic ingredients; otherwise the full required parameters are compared.
		List<IngredientType> requiredTypes = ((!checkOnlyBaseIngredients) ? requiredIngredients.Select((IngredientParameters ingredient) => ingredient.Type).ToList() : (from ingredient in requiredIngredients
			where ingredient.UseType == IngredientUseType.BasicIngredient
			select ingredient.Type).ToList());
		if (checkOnlyBaseIngredients)
		{
			availableIngredients = availableIngredients.Where((IngredientParameters ingredient) => ingredient.UseType == IngredientUseType.BasicIngredient).ToList();
		}
		if (checkOnlyBaseIngredients)
		{
			if (!IngredientUtilities.CheckForIngredientTypes(availableIngredients, requiredTypes, checkForAll: true))
			{
				failureReasons.Add(FailureReason.IncorrectIngredients);
				_notificationsSystem.SendNotificationFailureReasons(FailureReason.IncorrectIngredients);
				return false;
			}
		}
		else if (!IngredientUtilities.CheckForIngredientTypes(availableIngredients, requiredIngredients, checkForAll: true))
		{
			failureReasons.Add(FailureReason.IncorrectIngredients);
			_notificationsSystem.SendNotificationFailureReasons(FailureReason.IncorrectIngredients);
			return false;
		}
		// A null or empty RequiredPowerLevels accepts any level; otherwise the given level must be
		// in the list.
		if (checkPowerLevel && RequiredPowerLevels?.Count > 0 && RequiredPowerLevels.All((PowerLevelStatus power) => power != powerLevel))
		{
			failureReasons.Add(FailureReason.IncorrectPowerLevel);
			_notificationsSystem.SendNotificationFailureReasons(FailureReason.IncorrectPowerLevel);
			return false;
		}
		// Sum of the available amounts after filtering; the proportion bands below are measured
		// against it.
		int totalAmount = availableIngredients.Sum((IngredientParameters ingredient) => ingredient.Amount.Value);
		if (checkTemperature && _needsTemperature && !_checkIndividualTemperatures)
		{
			// A temperature argument at or below 0, including the default -1, falls back to the
			// average temperature of the available ingredients.
			float temperatureToCheck = ((temperature > 0f) ? temperature : IngredientUtilities.GetAverageTemperature(availableIngredients));
			if (temperatureToCheck > Result.IngredientParameters.Temperature.Max)
			{
				failureReasons.Add(FailureReason.TemperatureTooHigh);
				_notificationsSystem.SendNotificationFailureReasons(FailureReason.TemperatureTooHigh);
			}
			if (temperatureToCheck < Result.IngredientParameters.Temperature.Min)
			{
				failureReasons.Add(FailureReason.TemperatureTooLow);
				_notificationsSystem.SendNotificationFailureReasons(FailureReason.TemperatureTooLow);
			}
		}
		// A missing required type stops at once. Other problems are added and the loop continues,
		// so one call can report several reasons; the set holds each reason once, though
		// notifications can repeat.
		foreach (IngredientParameters item in requiredIngredients)
		{
			if (checkOnlyBaseIngredients && item.UseType != IngredientUseType.BasicIngredient)
			{
				continue;
			}
			if (!IngredientUtilities.TryGetIngredientParameterForType(availableIngredients, item.Type, out var ingredientParameters))
			{
				failureReasons.Add(FailureReason.IncorrectIngredients);
				_notificationsSystem.SendNotificationFailureReasons(FailureReason.IncorrectIngredients);
				return false;
			}
			if (checkConsistency)
			{
				// With no consistency given, each required ingredient's own consistency is
				// expected. With one given, the later of it and the required consistency in enum
				// order is expected.
				Consistency expectedConsistency = ((consistency != Consistency.None && item.Consistency > consistency) ? item.Consistency : consistency);
				if (((expectedConsistency == Consistency.None) ? item.Consistency : expectedConsistency) != ingredientParameters.Consistency)
				{
					failureReasons.Add(FailureReason.IncorrectConsistency);
					_notificationsSystem.SendNotificationFailureReasons(FailureReason.IncorrectConsistency);
				}
			}
			// The required Min and Max become a band of the total amount; the matching available
			// amount must lie inside it, bounds included.
			int minPercentage = Utilities.GetPercentageOf(item.Amount.Min, 100);
			int maxPercentage = Utilities.GetPercentageOf(item.Amount.Max, 100);
			int minAmount = Utilities.GetValueFromPercentage(totalAmount, minPercentage);
			int maxAmount = Utilities.GetValueFromPercentage(totalAmount, maxPercentage);
			if (ingredientParameters.Amount.Value < minAmount || ingredientParameters.Amount.Value > maxAmount)
			{
				failureReasons.Add(FailureReason.IncorrectProportions);
				_notificationsSystem.SendNotificationFailureReasons(FailureReason.IncorrectProportions);
			}
			// This per-ingredient check does not depend on the checkTemperature argument.
			if (_needsTemperature && _checkIndividualTemperatures)
			{
				if (ingredientParameters.Temperature.Value > item.Temperature.Max)
				{
					failureReasons.Add(FailureReason.TemperatureTooHigh);
					_notificationsSystem.SendNotificationFailureReasons(FailureReason.TemperatureTooHigh);
				}
				if (ingredientParameters.Temperature.Value < item.Temperature.Min)
				{
					failureReasons.Add(FailureReason.TemperatureTooLow);
					_notificationsSystem.SendNotificationFailureReasons(FailureReason.TemperatureTooLow);
				}
			}
		}
		return failureReasons.Count == 0;
	}

	/// <summary>
	/// Returns Basic when there is no result to read, the power-level table entry when the table
	/// has entries, and otherwise the result's own quality.
	/// </summary>
	public IngredientQuality GetQualityForPowerLevel(PowerLevelStatus powerLevel)
	{
		if (Result?.IngredientParameters == null)
		{
			return IngredientQuality.Basic;
		}
		if (PowerLevelQualities != null && PowerLevelQualities.Count > 0)
		{
			return PowerLevelQualities.GetValue(powerLevel);
		}
		return Result.IngredientParameters.Quality;
	}
}
