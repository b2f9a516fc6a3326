/*
 * Shows one recipe as a list of step rows built from a RecipeContainer, and hands itself to a
 * RecipeCalculator when clicked. Initialize stores the result ingredient, its localized name term
 * and its process. It then resizes a reusable pool of RecipeBookStep rows to one per required
 * ingredient, plus one temperature row when the recipe needs temperature. New rows are
 * instantiated only when the pool is too small, and surplus rows are hidden rather than destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Manufacture;

public class RecipeBook : MonoBehaviour
{
	public IngredientsDatabase IngredientsDatabase;
	[SerializeField] private I2.Loc.Localize _name;
	[SerializeField] private Transform _recipeContent;
	[SerializeField] private RecipeBookStep _recipeBookStepPrefab;
	[SerializeField] private GameObject _plusBookStepPrefab;
	
	private List<RecipeBookStep> _spawnedFields = new List<RecipeBookStep>();
	private List<RecipeBookStep> _activeFields = new List<RecipeBookStep>();
	private RecipeCalculator _recipeCalculator;
	private RecipeProcess     _recipeProcess;
	private IngredientType _ingredientType;
	private UIMipmap _icon;
	private Ingredient _recipe;
	
	public I2.Loc.Localize Name => _name;
	public List<RecipeBookStep> Steps => _activeFields;
	public RecipeProcess RecipeProcess => _recipeProcess;
	public IngredientType IngredientType => _ingredientType;
	public Ingredient Recipe => _recipe;

	public void Initialize(RecipeContainer recipeContainer, RecipeCalculator recipeCalculator)
	{
		// A null argument or an empty ingredient list returns early and leaves the book's previous
		// state untouched.
		if (recipeCalculator == null)
		{
			return;
		}

		if (recipeContainer == null)
		{
			return;
		}

		var requiredIngredients = recipeContainer.RequiredIngredients;

		if (requiredIngredients == null || requiredIngredients.Count <= 0)
		{
			return;
		}

		_recipeCalculator = recipeCalculator;

		_ingredientType = recipeContainer.Result.IngredientParameters.Type;
		_recipe         = recipeContainer.Result;

		// Chocolate results are named by their chocolate type, and every other result by its
		// ingredient type.
		_name.Term = _ingredientType == IngredientType.Chocolate ? 
			          TranslationKeys.GetTranslation(TranslationKeys.ParametersChocolateTypePrefix ?? "", IngredientUtilities.GetChocolateType(recipeContainer.Result.IngredientParameters).ToString()).mTerm :
			          TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix ?? "", _ingredientType.ToString()).mTerm;

		_recipeProcess = recipeContainer.RecipeProcess;

		if (recipeContainer. NeedsTemperature == false)
		{
			if (recipeContainer.RequiredIngredients.Count != _activeFields.Count)
			{
				PoolFields(recipeContainer.RequiredIngredients.Count);
			}
		}
		else
		{
			// The extra slot becomes the last active row, which is filled with the temperature
			// range further down.
			if (recipeContainer.RequiredIngredients.Count + 1 != _activeFields.Count)
			{
				PoolFields(recipeContainer.RequiredIngredients.Count + 1);
			}
		}

		for (int i = 0; i < recipeContainer.RequiredIngredients.Count; i++)
		{

			if (_ingredientType != IngredientType.Chocolate)
			{
				IngredientsDatabase.GetIngredientIcon(recipeContainer.RequiredIngredients[i].IngredientParameters.Type);
			}
			else
			{
				IngredientsDatabase.GetIngredientIcon(IngredientUtilities.GetChocolateType(recipeContainer.RequiredIngredients[i].IngredientParameters));
			}

			// Rows are filled in ingredient order, so the trailing temperature row is left for the
			// step below.
			_activeFields[i].Initialize(recipeContainer.RequiredIngredients[i],  recipeContainer.RequiredIngredients[i].IngredientParameters.Amount, true);
			_activeFields[i].gameObject.SetActive(true);
		}

		if (recipeContainer.NeedsTemperature == false)
		{
			return;
		}

		var ingredient         =  IngredientsDatabase.GetIngredient(IngredientType.Temperature); 
		// The row shows the result's Min to Max range cast to int, which truncates; for example,
		// 31.8 to 32.5 becomes 31 to 32.
		var referenceTemperature = new ReferenceValue<int>(0,
			false, (int)recipeContainer.Result.IngredientParameters.Temperature.Min,
			(int)recipeContainer.Result.IngredientParameters.Temperature.Max);
		_activeFields[_activeFields.Count - 1].Initialize(ingredient, referenceTemperature, true);
	}

	/// <summary>
	/// _recipeCalculator is set only by a successful Initialize, so this must run after one.
	/// </summary>
	public void OnRecipeClick()
	{
		_recipeCalculator.Initialize(this);
	}

	/// <summary>
	/// Leaves exactly the first count spawned rows active, in spawn order, and hides every row
	/// after them.
	/// </summary>
	private void PoolFields(int count)
	{
		if (count > _spawnedFields.Count)
		{
			SpawnFields(count);
		}

		for (int i = 0; i < count; i++)
		{
			if (!_activeFields.Contains(_spawnedFields[i]))
			{
				_activeFields.Add(_spawnedFields[i]);
				_spawnedFields[i].gameObject.SetActive(true);
			}
		}

		// Walks back from the end, removing each row past count from the active list and hiding
		// it.
		for (int i = _spawnedFields.Count - 1; i >= count; i--)
		{
			if (_activeFields.Contains(_spawnedFields[i]))
			{
				_activeFields.Remove(_spawnedFields[i]);
			}
			_spawnedFields[i].gameObject.SetActive(false);
		}
	}

	private void SpawnFields(int count)
	{
		// Grows the pool until it holds count rows; PoolFields calls this only when count exceeds
		// the current size, so the loop ends.
		while (_spawnedFields.Count != count)
		{
			var field = Instantiate(_recipeBookStepPrefab, _recipeContent);
			_spawnedFields.Add(field);
		}
	}

}
