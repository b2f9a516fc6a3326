/*
 * Shows a dispenser's current ingredient as a localized label and matching icon, and starts each
 * instance in the empty state from Awake. Callers pass a whole list, but only its first entry is
 * shown. An empty or null list, a null entry, or type None all fall back to the empty label and
 * default icon.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

public class DispenserNamePlate : MonoBehaviour
{
    [SerializeField] private IngredientsDatabase _database;
    [SerializeField] private TextMeshProUGUI _namePlateText;
    [SerializeField] private UIImageMipmap _icon;

    private void Awake() => SetDefaultNamePlateText();

    private void SetNamePlateText(IngredientParameters ingredientParameters)
    {
        // Without a text component the icon is left unchanged as well.
        if (_namePlateText == null)
        {
            return;
        }

        if (ingredientParameters == null || ingredientParameters.Type == IngredientType.None)
        {
            SetDefaultNamePlateText();
            return;
        }

        // The translation key is the ingredient prefix plus the enum member's name, so keys must
        // match the IngredientType names.
        _namePlateText.GetComponent<Localize>().SetTerm(TranslationKeys.IngredientsTypePrefix + ingredientParameters.Type.ToString());
        _icon.SetMipmap(_database.GetIngredientIcon(ingredientParameters.Type));
    }
    
    public void SetNamePlateText(List<IngredientParameters> ingredientsParameters)
    {
        if (_namePlateText == null)
        {
            return;
        }

        if (ingredientsParameters == null || ingredientsParameters.Count <= 0)
        {
            SetDefaultNamePlateText();
            return;
        }
        
        SetNamePlateText(ingredientsParameters[0]);
    }

    private void SetDefaultNamePlateText()
    {
        if (_namePlateText == null)
        {
            return;
        }

        _namePlateText.GetComponent<Localize>().SetTerm(TranslationKeys.Empty.mTerm);
        _icon.SetMipmap(_database.GetDefaultIngredientIcon(IngredientType.None));
    }
}
