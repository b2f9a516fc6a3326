/*
 * Shows one ingredient row of a recipe: icon, localized name, an optional consistency label, a
 * tooltip and an amount text. A row is set up either from an Ingredient, whose
 * IngredientRecipeAdditionalInfo component and parameters supply the icon and localization terms,
 * or by copying another row. CalculateValues turns the stored reference value and a mass into the
 * amount text, and for scaled steps into CalculatedAmount. A mass of 100 leaves values unscaled. A
 * caller may then change CalculatedAmount and call UpdateValues to redraw it.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecipeBookStep : MonoBehaviour, IServiceLocatorComponent
{
	[ServiceLocatorComponent(true, false)]
	private VisualsManager _visualsManager;

	[SerializeField]
	private Localize _forceDescryption;

	[SerializeField]
	private Localize _forceConsistency;

	[SerializeField]
	private UIImageMipmap _icon;

	[SerializeField]
	private TextMeshProUGUI _amount;

	[SerializeField]
	private UITooltipTrigger _description;

	/// <summary>
	/// Display settings read from the ingredient: whether to show an amount, whether it is a range,
	/// whether it is constant, the unit type and the icon. While it is null, CalculateValues does
	/// nothing.
	/// </summary>
	private IngredientRecipeAdditionalInfo _ingredientRecipeAdditionalInfo;

	/// <summary>
	/// The row's own amount; Min and Max bound the range and feed RangeAmount.
	/// </summary>
	private ReferenceValue<int> _value;

	private LocalizedString _localizedString;

	private LocalizedString _localizedConsistency;

	public ServiceLocator MyServiceLocator { get; set; }

	public ReferenceValue<int> Value => _value;

	public IngredientRecipeAdditionalInfo IngredientRecipeAdditionalInfo => _ingredientRecipeAdditionalInfo;

	public LocalizedString LocalizedString => _localizedString;

	public LocalizedString LocalizedConsistency => _localizedConsistency;

	/// <summary>
	/// Set by CalculateValues for scaled, non-constant steps and adjusted by callers before
	/// UpdateValues; the constant branches never write it.
	/// </summary>
	public int CalculatedAmount { get; set; }

	public int MinAmount => _value.Min;

	public int MaxAmount => _value.Max;

	/// <summary>
	/// Width of the allowed range, e.g. Min 20 and Max 35 give 15; RecipeCalculator orders rows by
	/// it when spreading weight corrections.
	/// </summary>
	public int RangeAmount => MaxAmount - MinAmount;

	public bool IsConst => _ingredientRecipeAdditionalInfo.IsConstant;

	/// <summary>
	/// Each guard returns without touching the UI. A failed TryGetComponent leaves the info field
	/// null, so later CalculateValues calls also do nothing. This path renders at mass 100.
	/// </summary>
	public void Initialize(Ingredient ingredient, ReferenceValue<int> value, bool showRange = false)
	{
		if (ingredient == null)
		{
			return;
		}
		if (!ingredient.TryGetComponent<IngredientRecipeAdditionalInfo>(out _ingredientRecipeAdditionalInfo))
		{
			return;
		}
		if (value == null)
		{
			return;
		}
		// The row holds a new ReferenceValue built from the argument's fields rather than the
		// caller's instance.
		_value = new ReferenceValue<int>(value.Value, value.IsClamped, value.Min, value.Max);
		_icon.SetMipmap(_ingredientRecipeAdditionalInfo.Icon);
		CalculateValues(100f, showRange);
		if (_forceDescryption != null)
		{
			// GetLocalizedString also writes the name and consistency terms into fields, which
			// SetForceConsistency and the tooltip below read.
			_forceDescryption.Term = GetLocalizedString(ingredient).mTerm;
		}
		SetForceConsistency();
		if (_description != null)
		{
			// The tooltip uses I2 terms, with the ingredient name as title and the consistency
			// term as description.
			_description.SetTooltipContent(new UITooltipContent
			{
				UseI2 = true,
				TitleI2 = GetLocalizedString(ingredient).mTerm,
				DescriptionI2 = _localizedConsistency.mTerm
			});
		}
	}

	/// <summary>
	/// Copies amount, display info and both localization terms from an already initialized row, so
	/// no Ingredient is needed; the display info object is shared with that row.
	/// </summary>
	public void Initialize(RecipeBookStep recipeBookStep, bool showRange = false)
	{
		if (recipeBookStep == null)
		{
			return;
		}
		if (recipeBookStep.IngredientRecipeAdditionalInfo == null)
		{
			return;
		}
		_value = new ReferenceValue<int>(recipeBookStep.Value.Value, recipeBookStep.Value.IsClamped, recipeBookStep.Value.Min, recipeBookStep.Value.Max);
		_ingredientRecipeAdditionalInfo = recipeBookStep.IngredientRecipeAdditionalInfo;
		_icon.SetMipmap(recipeBookStep.IngredientRecipeAdditionalInfo.Icon);
		CalculateValues(100f, showRange);
		_localizedString = recipeBookStep.LocalizedString;
		_localizedConsistency = recipeBookStep.LocalizedConsistency;
		if (_forceDescryption != null)
		{
			_forceDescryption.Term = _localizedString.mTerm;
		}
		SetForceConsistency();
		if (_description != null)
		{
			_description.SetTooltipContent(new UITooltipContent
			{
				UseI2 = true,
				TitleI2 = _localizedString.mTerm,
				DescriptionI2 = _localizedConsistency.mTerm
			});
		}
	}

	/// <summary>
	/// Tints the consistency label with the Parameter color when a text component, the visuals
	/// manager and that color are all available. It then hides the label when the consistency term
	/// is empty and sets its term.
	/// </summary>
	private void SetForceConsistency()
	{
		if (!(_forceConsistency == null))
		{
			if (_forceConsistency.TryGetComponent<TextMeshProUGUI>(out var forceConsistencyText) && _visualsManager != null && _visualsManager.TryGetColor(ColorType.Parameter, out var color))
			{
				forceConsistencyText.color = color;
			}
			_forceConsistency.gameObject.SetActive(!string.IsNullOrEmpty(_localizedConsistency));
			_forceConsistency.Term = _localizedConsistency.mTerm;
		}
	}

	private LocalizedString GetLocalizedString(Ingredient ingredient)
	{
		if (ingredient == null)
		{
			return null;
		}
		IngredientType type = ingredient.IngredientParameters.Type;
		// Chocolate names use the chocolate-type prefix and the chocolate type derived from the
		// full parameters; every other type uses the ingredient-type prefix with the enum name. A
		// null prefix becomes an empty string.
		_localizedString = ((type != IngredientType.Chocolate) ? TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix ?? "", type.ToString()) : TranslationKeys.GetTranslation(TranslationKeys.ParametersChocolateTypePrefix ?? "", IngredientUtilities.GetChocolateType(ingredient.IngredientParameters).ToString()));
		// Temperature steps get the default value instead of a consistency term.
		if (type != IngredientType.Temperature)
		{
			_localizedConsistency = TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix ?? "", ingredient.IngredientParameters.Consistency.ToString());
		}
		else
		{
			_localizedConsistency = default(LocalizedString);
		}
		return _localizedString;
	}

	/// <summary>
	/// mass scales non-constant amounts as a percentage, e.g. value 40 at mass 250 gives 40 * 250 /
	/// 100 = 100. Unit types other than Weight and Temperature leave the text unchanged.
	/// </summary>
	public void CalculateValues(float mass, bool showRange = false)
	{
		if (_ingredientRecipeAdditionalInfo == null)
		{
			return;
		}
		if (_value == null)
		{
			return;
		}
		if (_ingredientRecipeAdditionalInfo.ShowAmount)
		{
			if (_ingredientRecipeAdditionalInfo.IsRange)
			{
				// Constant ranges show the raw Min and Max and ignore mass.
				if (_ingredientRecipeAdditionalInfo.IsConstant)
				{
					int min = _value.Min;
					int max = _value.Max;
					switch (_ingredientRecipeAdditionalInfo.UnitType)
					{
					case UnitType.Weight:
						_amount.text = $"{TextFormater.FormatWeight(min)} - {TextFormater.FormatWeight(max)}";
						break;
					case UnitType.Temperature:
						_amount.text = $"{TextFormater.FormatTemperature(min, _showDecimals: false)} - {TextFormater.FormatTemperature(max, _showDecimals: false)}";
						break;
					}
					return;
				}
				// Without showRange, the midpoint of the range is scaled by mass and rounded into
				// CalculatedAmount, the figure the calculator sums and adjusts.
				if (!showRange)
				{
					float midpoint = ((float)_value.Min + (float)_value.Max) / 2f;
					float massPercentage = Utilities.GetPercentageOf(mass, 100f);
					CalculatedAmount = Mathf.RoundToInt(Utilities.GetValueFromPercentage(midpoint, massPercentage));
					switch (_ingredientRecipeAdditionalInfo.UnitType)
					{
					case UnitType.Weight:
						_amount.text = TextFormater.FormatWeight(CalculatedAmount) ?? "";
						break;
					case UnitType.Temperature:
						_amount.text = TextFormater.FormatTemperature(CalculatedAmount, _showDecimals: false) ?? "";
						break;
					}
					return;
				}
				// Each bound is rounded or floored before integer division: mass 150, Min 20 and
				// Max 30 give 3000 / 100 = 30 and 4500 / 100 = 45.
				int rangeMin = Mathf.RoundToInt(mass * (float)_value.Min) / 100;
				int rangeMax = Mathf.FloorToInt(mass * (float)_value.Max) / 100;
				switch (_ingredientRecipeAdditionalInfo.UnitType)
				{
				case UnitType.Weight:
					_amount.text = TextFormater.FormatWeight(rangeMin) + " - " + TextFormater.FormatWeight(rangeMax);
					break;
				case UnitType.Temperature:
					_amount.text = TextFormater.FormatTemperature(rangeMin, _showDecimals: false) + " - " + TextFormater.FormatTemperature(rangeMax, _showDecimals: false);
					break;
				}
				return;
			}
			// Constant single values are shown unscaled.
			if (_ingredientRecipeAdditionalInfo.IsConstant)
			{
				_amount.text = $"{_value.Value}";
				switch (_ingredientRecipeAdditionalInfo.UnitType)
				{
				case UnitType.Weight:
					_amount.text = TextFormater.FormatWeight(_value.Value) ?? "";
					break;
				case UnitType.Temperature:
					_amount.text = TextFormater.FormatTemperature(_value.Value, _showDecimals: false) ?? "";
					break;
				}
				return;
			}
			// For example, value 40 at mass 250 gives CalculatedAmount 100; the text below is
			// formatted from the unrounded product.
			CalculatedAmount = Mathf.RoundToInt((float)_value.Value * mass / 100f);
			switch (_ingredientRecipeAdditionalInfo.UnitType)
			{
			case UnitType.Weight:
				_amount.text = $"{TextFormater.FormatWeight((float)_value.Value * mass / 100f):0}";
				break;
			case UnitType.Temperature:
				_amount.text = $"{TextFormater.FormatTemperature((float)_value.Value * mass / 100f, _showDecimals: false):0}";
				break;
			}
		}
		else
		{
			// With ShowAmount off, any earlier text is cleared.
			_amount.text = string.Empty;
		}
	}

	/// <summary>
	/// Redraws only range, non-constant steps from CalculatedAmount, which keeps adjustments made
	/// after CalculateValues; other steps keep their text. It reads the display info directly, so
	/// Initialize must have succeeded.
	/// </summary>
	public void UpdateValues()
	{
		if (_ingredientRecipeAdditionalInfo.IsRange && !_ingredientRecipeAdditionalInfo.IsConstant)
		{
			switch (_ingredientRecipeAdditionalInfo.UnitType)
			{
			case UnitType.Weight:
				_amount.text = TextFormater.FormatWeight(CalculatedAmount) ?? "";
				break;
			case UnitType.Temperature:
				_amount.text = TextFormater.FormatTemperature(CalculatedAmount, _showDecimals: false) ?? "";
				break;
			}
		}
	}
}
