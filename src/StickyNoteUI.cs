/*
 * A window that shows a recipe as a sticky note. SetNote rebuilds one step row per source step
 * and, through its temperature overload, also fills and shows the chocolate temperature section.
 * Calculate then scales every row to slider value times amount and nudges the non-constant rows
 * one unit at a time until their amounts add up to that whole-number target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

public class StickyNoteUI : MonoBehaviour, IWindow
{
    [SerializeField] private Transform _recipeContent;
    [SerializeField] private RecipeBookStep _recipeBookStepPrefab;
    [SerializeField] private TextMeshProUGUI _temperingTemperature;
    [SerializeField] private TextMeshProUGUI _crystalizedTemperature;
    [SerializeField] private GameObject _chocolateContent;
    
    private StickyNotesManager _stickyNotesManager;
    
    private List<RecipeBookStep> _steps = new List<RecipeBookStep>();
    
    private int _amount;
    private float _sliderValue;

    private bool _isChocolate;

    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public bool CanBeClosedByManager { get; set; }
    public int Priority { get; set; } = 5;
    public bool IsOnTop { get; set; }
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; }
    
    public void SetNote(StickyNotesManager stickyNotesManager, List<RecipeBookStep> steps, int amountValue, float sliderValue, float temperingTemperature, float cristalizeTemperature)
    {
        // The shared overload reads this flag and resets it after use, so only this overload shows
        // the chocolate section.
        _isChocolate = true;
        _temperingTemperature.text = TextFormater.FormatTemperature(temperingTemperature, false) ?? "";
        _crystalizedTemperature.text = TextFormater.FormatTemperature(cristalizeTemperature, false) ?? "";
        
        SetNote(stickyNotesManager, steps, amountValue, sliderValue);
    }

    public void SetNote(StickyNotesManager stickyNotesManager, List<RecipeBookStep> steps, int amountValue, float sliderValue)
    {
        // A null or empty list leaves the current note untouched, and the chocolate flag set by
        // the other overload stays true.
        if (steps is not { Count: > 0 })
        {
            return;
        }

        ClearNote();
        _stickyNotesManager = stickyNotesManager;
        _amount = amountValue;
        _sliderValue = sliderValue;
        _chocolateContent.SetActive(_isChocolate);
        
        foreach (RecipeBookStep step in steps)
        {
            // Each source step becomes a fresh prefab instance under the content container; the
            // passed list is not kept.
            RecipeBookStep newStep = Instantiate(_recipeBookStepPrefab, _recipeContent);
            newStep.Initialize(step, false);
            _steps.Add(newStep);
        }

        if (_recipeContent.TryGetComponent(out RectTransform rect))
        {
            _stickyNotesManager.Rebuild(rect);
        }

        _isChocolate = false;
        Calculate();
    }


    public void Calculate()
    {
        foreach (RecipeBookStep step in _steps)
        {
            // Every row, constant ones included, gets the same target, for example 0.5 × 400 =
            // 200.
            step.CalculateValues(_sliderValue * _amount, false);
        }

        CheckIfNeedToEqualizeWeight();
    }
    private void CheckIfNeedToEqualizeWeight()
    {
        // The cast truncates, so 0.333 × 100 gives 33; constant steps are left out of the sum.
        int expectedSum = (int)(_sliderValue * _amount);
        int actualSum = _steps.Where(step => !step.IsConst).Sum(step => step.CalculatedAmount);
        if (actualSum != expectedSum)
        {
            // For example, a target of 200 against a sum of 198 passes +2, and a sum of 203 passes
            // -3.
            EqualizeWeight(expectedSum - actualSum);
        }
    }

    private void EqualizeWeight(int difference)
    {
        if (_steps is not { Count: > 0 } || _steps.All(step => step.IsConst))
        {
            return;
        }

        // Largest RangeAmount first, so leftover units go to the widest ranges; constant steps
        // stay in the list but are skipped.
        List<RecipeBookStep> orderedSteps = _steps.OrderByDescending(step => step.RangeAmount).ToList();
        int remaining = Mathf.Abs(difference);
        int index = 0;

        // Round-robin, one unit per non-constant step in turn: +2 over rows A, B, C gives A +1, B
        // +1. The guard above ensures a non-constant step exists, so the loop ends.
        while (remaining > 0)
        {
            if (!orderedSteps[index].IsConst)
            {
                orderedSteps[index].CalculatedAmount += (int) Mathf.Sign(difference);
                remaining--;
            }
            
            index++;
            if (index >= orderedSteps.Count)
            {
                index = 0;
            }
        }

        foreach (RecipeBookStep step in _steps)
        {
            // Amounts were changed directly, so each row refreshes once all adjustments are done.
            step.UpdateValues();
        }
    }

    private void ClearNote()
    {
        foreach (RecipeBookStep step in _steps)
        {
            Destroy(step.gameObject);
        }
        _steps.Clear();
    }
}
