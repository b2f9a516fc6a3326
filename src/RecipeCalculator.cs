/*
 * Drives the recipe calculator panel. For a chosen RecipeBook it spawns a row per ingredient and
 * per process step, shows chocolate tempering and crystallization ranges, and lets the player pick
 * a batch count and a mass on a slider. Every change to count or slider rescales each row to
 * slider value times count. It then nudges non-constant rows one unit at a time until their
 * amounts sum to that target. A sticky note with the current figures exists only while the toggle
 * is on; any change to count or mass deletes it and unchecks the toggle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Manufacture;

public class RecipeCalculator : MonoBehaviour, IServiceLocatorComponent
{
	[ServiceLocatorComponent(true, false)]
	private StickyNotesManager _stickyNotesManager;

	[ServiceLocatorComponent(true, false)]
	private CursorManager _cursorManager;

	[ServiceLocatorComponent(true, false)]
	private RecipeManager _recipeManager;

	[SerializeField]
	private Localize _name;

	[SerializeField]
	private Transform _recipeContent;

	[SerializeField]
	private Transform _recipeProcessContent;

	[SerializeField]
	private TextMeshProUGUI _amountText;

	[SerializeField]
	private TextMeshProUGUI _temperingTemperature;

	[SerializeField]
	private TextMeshProUGUI _crystalizedTemperature;

	[SerializeField]
	private RecipeBookStep _recipeBookStepPrefab;

	[SerializeField]
	private RecipeBookProcessStepUI _recipeBookProcessStepPrefab;

	[SerializeField]
	private GameObject _separatorPrefab;

	[SerializeField]
	private GameObject _temperaturesObject;

	[SerializeField]
	private Slider _chocolateMassSlider;

	[SerializeField]
	private Toggle _toggle;

	/// <summary>
	/// Upper bound for the batch count; the lower bound is 1.
	/// </summary>
	[SerializeField]
	private int _maxAmount = 8;

	private List<RecipeBookStep> _steps = new List<RecipeBookStep>();

	/// <summary>
	/// The process last spawned; showing the same one again skips rebuilding its list.
	/// </summary>
	private RecipeProcess _recipeProcess;

	private List<RecipeBookProcessStepUI> _process = new List<RecipeBookProcessStepUI>();

	private List<GameObject> _separators = new List<GameObject>();

	private int _amount;

	/// <summary>
	/// Lower tempering bound and upper crystallization bound, passed to the sticky note for
	/// chocolate recipes; both stay 0 when not found.
	/// </summary>
	private float _minTemperingTemperature;

	private float _maxCristalizeTemperature;

	private bool _isChocolate;

	public ServiceLocator MyServiceLocator { get; set; }

	/// <summary>
	/// The note and old rows are removed before the count resets to 1, so RefreshAmountText has no
	/// rows to rescale here. New rows are spawned after the slider is set to 100 and are then
	/// balanced once against 100 * 1.
	/// </summary>
	public void Initialize(RecipeBook recipeBook)
	{
		if (_recipeManager == null || recipeBook == null)
		{
			return;
		}
		List<RecipeBookStep> steps = recipeBook.Steps;
		if (steps == null || steps.Count <= 0)
		{
			return;
		}
		_minTemperingTemperature = 0f;
		_maxCristalizeTemperature = 0f;
		_isChocolate = recipeBook.IngredientType == IngredientType.Chocolate;
		OnToggleChange(toggle: false);
		ClearCalculator();
		_amount = 1;
		RefreshAmountText();
		_temperaturesObject.SetActive(value: false);
		_name.Term = recipeBook.Name.Term;
		// Chocolate recipes cannot go below 50 on the mass slider; others go down to 1.
		_chocolateMassSlider.minValue = (_isChocolate ? 50 : 1);
		_chocolateMassSlider.value = 100f;
		// Temperature ranges are shown only when the recipe parameters map to a chocolate known to
		// the recipe manager.
		if (_recipeManager.TryGetChocolate(recipeBook.Recipe.IngredientParameters, out var chocolate))
		{
			_temperaturesObject.SetActive(value: true);
			EnumValueList<TemperatureType, float> temperatures = chocolate.Temperatures;
			temperatures.TryGetMinMax(TemperatureType.Working, out (float, float) _);
			if (temperatures.TryGetMinMax(TemperatureType.Tempering, out var temperingRange))
			{
				_minTemperingTemperature = temperingRange.Item1;
				_temperingTemperature.text = TextFormater.FormatTemperature(temperingRange.Item1, _showDecimals: false) + " - " + TextFormater.FormatTemperature(temperingRange.Item2, _showDecimals: false);
			}
			if (temperatures.TryGetMinMax(TemperatureType.Crystallization, out var crystallizationRange))
			{
				_maxCristalizeTemperature = crystallizationRange.Item2;
				_crystalizedTemperature.text = TextFormater.FormatTemperature(crystallizationRange.Item1, _showDecimals: false) + " - " + TextFormater.FormatTemperature(crystallizationRange.Item2, _showDecimals: false);
			}
		}
		SpawnProcessSteps(recipeBook.RecipeProcess);
		foreach (RecipeBookStep step in recipeBook.Steps)
		{
			RecipeBookStep recipeBookStep = Object.Instantiate(_recipeBookStepPrefab, _recipeContent);
			// Each row copies a recipe-book row instead of reading an Ingredient, and renders at
			// mass 100.
			recipeBookStep.Initialize(step);
			_steps.Add(recipeBookStep);
		}
		CheckIfNeedToEqualizeWeight();
		// The coroutine defers the forced layout rebuild by one frame, for the panel and for its
		// content.
		if (base.gameObject.TryGetComponent<RectTransform>(out var rectTransform))
		{
			StartCoroutine(Rebuild(rectTransform));
		}
		if (_recipeContent.TryGetComponent<RectTransform>(out var contentRectTransform))
		{
			StartCoroutine(Rebuild(contentRectTransform));
		}
	}

	/// <summary>
	/// Keeps the existing UI when given the same process again. Separators go between consecutive
	/// steps, so n steps get n - 1 separators.
	/// </summary>
	private void SpawnProcessSteps(RecipeProcess recipeProcess)
	{
		if (recipeProcess == null || recipeProcess == _recipeProcess)
		{
			return;
		}
		_recipeProcess = recipeProcess;
		ClearCalculatorProcess();
		for (int i = 0; i < recipeProcess.Steps.Count; i++)
		{
			RecipeBookProcessStepUI recipeBookProcessStepUI = Object.Instantiate(_recipeBookProcessStepPrefab, _recipeProcessContent);
			recipeBookProcessStepUI.Initialize(recipeProcess.Steps[i]);
			_process.Add(recipeBookProcessStepUI);
			if (i != recipeProcess.Steps.Count - 1)
			{
				GameObject separator = Object.Instantiate(_separatorPrefab, _recipeProcessContent);
				_separators.Add(separator);
			}
		}
	}

	private void RebuildLayout(RectTransform rectTransform)
	{
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
	}

	private IEnumerator Rebuild(RectTransform rectTransform)
	{
		yield return null;
		RebuildLayout(rectTransform);
	}

	public void MaxAmount()
	{
		_amount = _maxAmount;
		RefreshAmountText();
	}

	public void MinAmount()
	{
		_amount = 1;
		RefreshAmountText();
	}

	/// <summary>
	/// Clamps at _maxAmount: with the default of 8, adding at 8 keeps 8.
	/// </summary>
	public void AddAmount()
	{
		if (_amount >= _maxAmount)
		{
			_amount = _maxAmount;
		}
		else
		{
			_amount++;
		}
		RefreshAmountText();
	}

	public void SubtractAmount()
	{
		if (_amount <= 1)
		{
			_amount = 1;
		}
		else
		{
			_amount--;
		}
		RefreshAmountText();
	}

	/// <summary>
	/// Rows get slider value times count, e.g. 100 and 3 give 300, so per-100 values triple. Any
	/// sticky note is deleted because its figures no longer match.
	/// </summary>
	public void OnChocolateSliderChange()
	{
		foreach (RecipeBookStep step in _steps)
		{
			step.CalculateValues(_chocolateMassSlider.value * _amount);
		}
		CheckIfNeedToEqualizeWeight();
		OnToggleChange(toggle: false);
	}

	/// <summary>
	/// The target is slider times count truncated to int. Only non-constant CalculatedAmount values
	/// are summed, since constant rows never set it. Example: target 300 and rows of 99, 99 and 100
	/// sum to 298, so 2 is passed on.
	/// </summary>
	private void CheckIfNeedToEqualizeWeight()
	{
		int targetAmount = (int)(_chocolateMassSlider.value * _amount);
		int stepsAmount = _steps.Where((RecipeBookStep step) => !step.IsConst).Sum((RecipeBookStep step) => step.CalculatedAmount);
		if (stepsAmount != targetAmount)
		{
			EqualizeWeight(targetAmount - stepsAmount);
		}
	}

	/// <summary>
	/// Walks rows from widest to narrowest range and skips constant ones, adding or removing one
	/// unit per visit and wrapping around until the difference is used up. Example: +5 over A
	/// (range 10) and B (range 4) gives A +3 and B +2. The All check ensures a non-constant row
	/// exists, so the loop ends.
	/// </summary>
	private void EqualizeWeight(int difference)
	{
		if (_steps == null || _steps.Count <= 0)
		{
			return;
		}
		if (_steps.All((RecipeBookStep step) => step.IsConst))
		{
			return;
		}
		List<RecipeBookStep> stepsByRange = _steps.OrderByDescending((RecipeBookStep step) => step.RangeAmount).ToList();
		int remaining = Mathf.Abs(difference);
		int index = 0;
		while (remaining > 0)
		{
			if (!stepsByRange[index].IsConst)
			{
				stepsByRange[index].CalculatedAmount += (int)Mathf.Sign(difference);
				remaining--;
			}
			index++;
			if (index >= stepsByRange.Count)
			{
				index = 0;
			}
		}
		// Only range, non-constant rows redraw from the adjusted amounts.
		foreach (RecipeBookStep step in _steps)
		{
			step.UpdateValues();
		}
	}

	/// <summary>
	/// Deletes the note first, updates the label, then rescales every row.
	/// </summary>
	private void RefreshAmountText()
	{
		OnToggleChange(toggle: false);
		_amountText.text = $"{_amount}";
		OnChocolateSliderChange();
	}

	/// <summary>
	/// With true, a note is built from the current rows, count and mass, and the tempering and
	/// crystallization limits are added for chocolate. With false, the toggle is unchecked and the
	/// note deleted. Both paths reactivate the cursor.
	/// </summary>
	public void OnToggleChange(bool toggle)
	{
		if (toggle)
		{
			if (_isChocolate)
			{
				_stickyNotesManager.SetNote(_steps, _amount, _chocolateMassSlider.value, _minTemperingTemperature, _maxCristalizeTemperature);
			}
			else
			{
				_stickyNotesManager.SetNote(_steps, _amount, _chocolateMassSlider.value);
			}
		}
		else
		{
			_toggle.isOn = false;
			_stickyNotesManager.DeleteNote();
		}
		_cursorManager.ActivateCursor();
	}

	/// <summary>
	/// Clearing the list as well keeps later balancing from seeing destroyed rows.
	/// </summary>
	private void ClearCalculator()
	{
		foreach (RecipeBookStep step in _steps)
		{
			Object.Destroy(step.gameObject);
		}
		_steps.Clear();
	}

	private void ClearCalculatorProcess()
	{
		foreach (RecipeBookProcessStepUI processStep in _process)
		{
			Object.Destroy(processStep.gameObject);
		}
		foreach (GameObject separator in _separators)
		{
			Object.Destroy(separator);
		}
		_separators.Clear();
		_process.Clear();
	}
}
