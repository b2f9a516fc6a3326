/*
 * Ingredient container whose full-visuals object is resized between its full scale and an empty
 * scale by the share of its starting amount used up. CustomStart subscribes to amount changes.
 * Each change animates the resize over half a second while the object is active, or applies it at
 * once otherwise. The starting amount is saved and restored, and interaction fails while the
 * container is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class DispenserRefill : IngredientContainer, IStartable
{
    [SerializeField] private Vector3 _emptyVisualsScale = new Vector3(0.2f, 0.8f, 0.8f);
    [SerializeField] private GameObject _fullVisuals;
    private Coroutine _scaleVisualsCoroutine;
    private bool _isScalingVisuals = false;
    private int _originalAmount;
    /// <summary>
    /// Read once on first need, so later scale targets ignore any resizing already applied.
    /// </summary>
    private Vector3? _fullVisualsScale;

    public void CustomStart()
    {
        Amount.OnValueChanged += TransformContainer;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        // Coroutines halt when disabled, so a running resize is stopped here and its final scale
        // applied at once rather than left mid-way.
        if (_scaleVisualsCoroutine == null)
        {
            return;
        }
        
        StopCoroutine(_scaleVisualsCoroutine);
        _scaleVisualsCoroutine = null;
        ScaleVisualsCompletely();
    }

    private void TransformContainer(int amount)
    {
        if (_fullVisuals == null)
        {
            return;
        }
        
        GameObject objectToCheck = gameObject;
        // StartCoroutine can't run on an inactive object, so that case sets the scale directly.
        if (objectToCheck != null && objectToCheck.activeSelf && objectToCheck.activeInHierarchy)
        {
            if (_scaleVisualsCoroutine != null)
            {
                StopCoroutine(_scaleVisualsCoroutine);
            }
            // The new resize starts from the current scale, so an interrupted one continues
            // without a jump.
            _scaleVisualsCoroutine = StartCoroutine(ScaleVisuals());
        }
        else
        {
            ScaleVisualsCompletely();
        }
    }

    private System.Collections.IEnumerator ScaleVisuals()
    {
        Vector3 originalScale = _fullVisuals.transform.localScale;
        Vector3 fullScale = GetFullVisualsScale();
        Vector3 targetScale = new Vector3(CalculateScale(fullScale.x, _emptyVisualsScale.x),
            CalculateScale(fullScale.y, _emptyVisualsScale.y),
            CalculateScale(fullScale.z, _emptyVisualsScale.z));
        
        float elapsedTime = 0f;
        float duration = 0.5f;

        while (elapsedTime < duration)
        {
            _fullVisuals.transform.localScale = Vector3.Lerp(originalScale, targetScale, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        _scaleVisualsCoroutine = null;
        // The loop ends before t reaches 1, so the exact target is set here.
        _fullVisuals.transform.localScale = targetScale;
    }

    private float CalculateScale(float originalScale, float targetScale)
    {
        // Takes the used share of the gap between full and empty off the full scale. With
        // _originalAmount 10 and Amount 4, 60% is used, so full 1 and empty 0.2 give 1 - 0.6 × 0.8
        // = 0.52, if the Utilities helpers convert plainly to and from percentages.
        float percent = Utilities.GetPercentageOf(_originalAmount - Amount.Value, _originalAmount);
        float diff = Mathf.Abs(targetScale - originalScale);
        return Mathf.Abs(originalScale - Utilities.GetValueFromPercentage(percent, diff));
    }

    private void ScaleVisualsCompletely()
    {
        Vector3 originalScale = GetFullVisualsScale();
        Vector3 targetScale = new Vector3(CalculateScale(originalScale.x, _emptyVisualsScale.x),
            CalculateScale(originalScale.y, _emptyVisualsScale.y),
            CalculateScale(originalScale.z, _emptyVisualsScale.z));
        _fullVisuals.transform.localScale = targetScale;
    }

    private Vector3 GetFullVisualsScale() => _fullVisualsScale ??= _fullVisuals.transform.localScale;

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    { 
        // Only the reasons the base adds count; its return value is not used.
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);
        
        if (IsEmpty)
        {
            failureReasons.Add(FailureReason.IsEmpty);
        }

        return failureReasons.Count == 0;
    }
    
    public override IngredientContainerSaveData CollectData(IngredientContainerSaveData data)
    {
        base.CollectData(data);

        data.OriginalAmount = _originalAmount;
        return data;
    }
    
    public override void Initialize(IngredientContainerSaveData save)
    {
        base.Initialize(save);
        
        // Without save data the current amount is taken as full, so nothing is resized at load.
        _originalAmount = save == null ? Amount.Value : save.OriginalAmount;

        if (save != null && Amount.Value != _originalAmount)
        {
            TransformContainer(Amount.Value);
        }
    }
}
