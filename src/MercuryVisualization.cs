using System;
using UnityEngine;

public class MercuryVisualization : MonoBehaviour, IContainerContent
{
    #region ContentVisualizer
    
    [field: ServiceLocatorComponent]
    public VisualsManager VisualsManager { get; set; }

    [field: SerializeField]
    public AnimationsContainer AnimationsContainer { get; set; }

    [field: SerializeField]
    public ContentVisualizer ContentVisualizer { get; set; }

    public ObservableList<IngredientParameters> IngredientsParameters { get; set; }

    public ReferenceValue<int> Amount { get; set; }

    public Coroutine ContentValueCoroutine { get; set; }

    /// <summary>
    /// True if visuals should be updated because settings amount has changed.
    /// </summary>
    public bool UpdateContentShape { get; set; }

    /// <summary>
    /// Action invoked when ingredient should be visualized on shape.
    /// This can happen even if shape has not been changed; e.g. amoun changes 
    /// so height of ingredients on shape will change, and so will visualizations on shape.
    /// </summary>
    public Action OnStartUpdatingContentVisualization { get; set; }

    /// <summary>
    /// Action invoked when ingredient should no longer be visualized on shape (e.g. ingredient amount changes to 0).
    /// </summary>
    public Action OnStopUpdatingContentVisualization { get; set; }

    [field: SerializeField]
    [field: Range(.01f, 10)]
    public float ContentUpdateIntervalModifier { get; set; } = 1;

    [field: SerializeField]
    [field: Range(.01f, 1)]
    public float MinContentScale { get; set; } = .05f;

    [field: SerializeField]
    [field: Range(.01f, 1)]
    public float MaxContentScale { get; set; } = 1;
    [field: SerializeField]
    [field: Range(.01f, 1)]
    public float MinSizeDifference { get; set; } = .04f;

    [field: SerializeField]
    public AnimationCurve ContentScaleCurve { get; set; } = new AnimationCurve(new Keyframe[]
    {
        new Keyframe(0f, 0f),
        new Keyframe(1f, 1f)
    });
    #endregion
    private void Start()
    {
        // Without an injected amount a default from 0 to 100 is made, matching the mercury scale
        // the thermometer writes.
        if(Amount == null) Amount = new ReferenceValue<int>(0, true, 0, 100);
        // Handlers are subscribed only when a skinned mesh exists, because the content coroutine
        // needs one.
        if(ContentVisualizer != null && ContentVisualizer.SkinnedMeshRenderer != null)
        {
            // The value handler is added before the first direct update so later changes follow
            // the same path.
            Amount.OnValueChanged += UpdateContentValue;
            ((IContainerContent)this).UpdateContentValue();
            Amount.OnValueChanged += _ => ((IContainerContent)this).UpdateContentVisuals();
        }
    }


    private void UpdateContentValue(int amount)
    {
        if(ContentVisualizer == null)
        {
            return;
        }

        if(ContentVisualizer.SkinnedMeshRenderer == null)
        {
            return;
        }

        // A running coroutine is stopped first so only one animation drives the content at a time.
        if(ContentValueCoroutine != null)
        {
            StopCoroutine(ContentValueCoroutine);
            ContentValueCoroutine = null;
        }

        ContentValueCoroutine = StartCoroutine(((IContainerContent)this).UpdateContentValueCoroutine());
    }
}
