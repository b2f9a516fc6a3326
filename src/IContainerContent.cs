/*
 * Drives how a container's contents look. A blend shape and the renderer's scale follow the fill
 * percentage of Amount against Amount.Max, either set at once or eased frame by frame in a
 * coroutine. Mesh indexes and color come from the ingredients through VisualsManager. Callers
 * store the running coroutine in ContentValueCoroutine; a new run exits at once while one is
 * stored, and the coroutine clears the slot when it ends. The start and stop events bracket the
 * eased update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface IContainerContent
{
    ObservableList<IngredientParameters> IngredientsParameters { get; set; }
    ContentVisualizer ContentVisualizer { get; set; }
    ReferenceValue<int> Amount { get; set; }
    Coroutine ContentValueCoroutine { get; set; }
    float ContentUpdateIntervalModifier { get; set; }
    AnimationCurve ContentScaleCurve { get; set; }
    VisualsManager VisualsManager { get; set; }
    float MaxContentScale { get; set; }
    float MinContentScale { get; set; }
    float MinSizeDifference { get; set; }
    bool UpdateContentShape { get; set; }
    Action OnStartUpdatingContentVisualization { get; set; }
    Action OnStopUpdatingContentVisualization { get; set; }

    public void UpdateContentValue()
    {
        if(ContentVisualizer == null) return;
        if(ContentVisualizer.SkinnedMeshRenderer == null) return;
        // Blend shape index 0 is written below, so meshes without blend shapes are left alone.
        if(ContentVisualizer.SkinnedMeshRenderer.sharedMesh.blendShapeCount == 0) return;

        // The same percentage drives the blend weight and, through GetValueFromPercentage with a
        // base of 1, the input of the scale curve.
        float fillPercentage = Utilities.GetPercentageOf(Amount.Value, Amount.Max);
        // The instant path clamps scale to the range 0 to 1, while the coroutine caps it at
        // MaxContentScale.
        float scale = Mathf.Clamp(ContentScaleCurve.Evaluate(Utilities.GetValueFromPercentage(fillPercentage, 1f)), min: 0, max: 1);
        ContentVisualizer.SkinnedMeshRenderer.transform.localScale = Vector3.one * scale;
        ContentVisualizer.SkinnedMeshRenderer.SetBlendShapeWeight(index: 0, fillPercentage);
    }

    public IEnumerator UpdateContentValueCoroutine()
    {
        // Another run is already stored, so this one ends before firing any event.
        if(ContentValueCoroutine != null) yield break;
        if(ContentVisualizer == null) yield break;
        if(ContentVisualizer.SkinnedMeshRenderer == null) yield break;
        if(ContentVisualizer.SkinnedMeshRenderer.sharedMesh.blendShapeCount == 0) yield break;

        float blenshapeWeight = ContentVisualizer.SkinnedMeshRenderer.GetBlendShapeWeight(index: 0);
        float fillPercentage = Utilities.GetPercentageOf((float)Amount.Value, (float)Amount.Max);

        OnStartUpdatingContentVisualization?.Invoke();
        // The loop runs until the weight is within MinSizeDifference of the target. Amount is
        // re-read every frame, so a change mid-animation redirects the easing.
        while(Math.Abs(blenshapeWeight - fillPercentage) > MinSizeDifference)
        {
            blenshapeWeight = ContentVisualizer.SkinnedMeshRenderer.GetBlendShapeWeight(index: 0);
            fillPercentage = Utilities.GetPercentageOf((float)Amount.Value, (float)Amount.Max);
            float scale = Mathf.Clamp(ContentScaleCurve.Evaluate(Utilities.GetValueFromPercentage(fillPercentage, 1f)), 0f, MaxContentScale);
            // Lerp with t equal to deltaTime times the modifier closes a fixed fraction of the gap
            // each frame. For example, t of 0.1 from weight 0 toward 50 gives 5, then 9.5, so the
            // gap shrinks geometrically until MinSizeDifference ends the loop.
            float current = Mathf.Lerp(blenshapeWeight, fillPercentage, Time.deltaTime * ContentUpdateIntervalModifier);
            ContentVisualizer.SkinnedMeshRenderer.SetBlendShapeWeight(index: 0, current);

            // This scales the renderer's transform, the same one the instant path and the reset use.
            ContentVisualizer.SkinnedMeshRenderer.transform.localScale = Vector3.Lerp(ContentVisualizer.SkinnedMeshRenderer.transform.localScale, Vector3.one * scale, Time.deltaTime * ContentUpdateIntervalModifier);
            yield return null;
        }

        // If the eased scale ends below MinContentScale on any axis, the content is hidden fully
        // instead of staying at a tiny size.
        if(ContentVisualizer.SkinnedMeshRenderer.transform.localScale.x < MinContentScale || ContentVisualizer.SkinnedMeshRenderer.transform.localScale.y < MinContentScale || ContentVisualizer.SkinnedMeshRenderer.transform.localScale.z < MinContentScale) ResetContentVisuals();
        // Clearing the slot lets the next call start a new run.
        ContentValueCoroutine = null;
        OnStopUpdatingContentVisualization?.Invoke();
    }

    public void UpdateContentVisuals()
    {
        if(VisualsManager == null) return;
        if(ContentVisualizer == null) return;

        // Empty contents hide the mesh only when UpdateContentShape is set; otherwise the old look
        // stays.
        if(IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            if(UpdateContentShape) ResetContentVisuals();
            return;
        }

        // Clears earlier assignments before the ingredients are mapped again.
        ContentVisualizer.ResetAll();

        if(IngredientsParameters.Count == 1)
        {
            TrySetIndexAndColor(IngredientsParameters[0], index: 0);
            return;
        }

        // Largest amounts come first, so slot 0 gets the biggest ingredient; ingredients beyond
        // the count of ContentVisualizer.Indexes get no slot.
        List<IngredientParameters> _ingredients = IngredientsParameters.OrderByDescending(ingredient => ingredient.Amount.Value).ToList();
        for(int i = 0; i < _ingredients.Count; i++)
        {
            if(i >= ContentVisualizer.Indexes.Count) break;
            TrySetIndexAndColor(_ingredients[i], i);
        }
    }

    /// <summary>
    /// Chocolate that carries a ChocolateType parameter uses chocolate-specific index and color
    /// lookups. Other ingredients look up by type, but they set no color while the list holds any
    /// chocolate, so the chocolate color is kept. The result is false only for null inputs, and
    /// true even when a lookup fails.
    /// </summary>
    private bool TrySetIndexAndColor(IngredientParameters ingredientParameters, int index)
    {
        if(ingredientParameters == null) return false;

        if(VisualsManager == null) return false;
        if(ContentVisualizer == null) return false;

        if(ingredientParameters.Type == IngredientType.Chocolate && ingredientParameters.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType))
        {
            if(VisualsManager.TryGetIndex(chocolateType, out int chIndex, ingredientParameters.Consistency, ingredientParameters.PhysicalForm)) ContentVisualizer.SetIndex(index, chIndex);
            if(VisualsManager.TryGetColor(chocolateType, out Color chColor, ingredientParameters.Consistency, ingredientParameters.PhysicalForm)) ContentVisualizer.SetColor(chColor);

            return true;
        }

        if(VisualsManager.TryGetIndex(ingredientParameters.Type, out int index2, ingredientParameters.Consistency, ingredientParameters.PhysicalForm)) ContentVisualizer.SetIndex(index, index2);
        if(IngredientsParameters.Any(ingredient => ingredient.Type == IngredientType.Chocolate)) return true;

        if(VisualsManager.TryGetColor(ingredientParameters.Type, out Color color, ingredientParameters.Consistency, ingredientParameters.PhysicalForm)) ContentVisualizer.SetColor(color);
        return true;
    }

    /// <summary>
    /// Zero scale and zero blend weight hide the contents; meshes without blend shapes are left
    /// unchanged.
    /// </summary>
    private void ResetContentVisuals()
    {
        if(ContentVisualizer == null) return;
        if(ContentVisualizer.SkinnedMeshRenderer == null) return;
        if(ContentVisualizer.SkinnedMeshRenderer.sharedMesh.blendShapeCount == 0) return;

        ContentVisualizer.SkinnedMeshRenderer.transform.localScale = Vector3.zero;
        ContentVisualizer.SkinnedMeshRenderer.SetBlendShapeWeight(0, 0f);
    }
}
