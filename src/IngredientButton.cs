/*
 * Shows one ingredient as a clickable icon with a localized tooltip. SetIcon chooses the icon and
 * the tooltip title the same way: chocolates by their chocolate type, other ingredients by their
 * ingredient type.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class IngredientButton : MonoBehaviour
{
	[SerializeField] private IngredientsDatabase _ingredientsDatabase;
		
	[SerializeField] private UIImageMipmap _icon;

	[SerializeField] private Button _button;

	[SerializeField] private UITooltipTrigger _tooltip;
	
	public bool IsIngredientInside;
	public Button Button => _button;

	public void SetButtonListener(UnityEngine.Events.UnityAction action)
	{
		// AddListener keeps earlier listeners, so each call adds one more action to the click.
		_button.onClick.AddListener(action);
	}

	public void SetIcon(IngredientParameters ingredient)
	{
		UIMipmap mipmap = null;

		if (ingredient.Type == IngredientType.Chocolate)
		{
			mipmap = _ingredientsDatabase.GetIngredientIcon(ingredient.GetChocolateType());
		}
		else
		{
			mipmap = _ingredientsDatabase.GetIngredientIcon(ingredient.Type);
		}
		
		// When the database returns no icon, the icon already shown stays in place.
		if (mipmap != null)
		{
			_icon.SetMipmap(mipmap);
		}

		UITooltipContent toolTipContent = new()
		{
			Title = GetLocalizedString(ingredient)
		};
		
		_tooltip.SetTooltipContent(toolTipContent);
	}
	
	/// <summary>
	/// Return the localized string of an ingredient
	/// </summary>
	private LocalizedString GetLocalizedString(IngredientParameters ingredient)
	{
		if (ingredient == null)
			return (string)null;

		// The translation key is a prefix plus the enum value's name, with an empty prefix when
		// the prefix is null.
		return ingredient.Type switch
		{
			IngredientType.Chocolate => TranslationKeys.GetTranslation(TranslationKeys.ParametersChocolateTypePrefix ?? "", ingredient.GetChocolateType().ToString()),
			_ => TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix ?? "", ingredient.Type.ToString())
		};
	}
}
