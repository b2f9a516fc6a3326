/*
 * Serializable rule for changing an ingredient against a temperature threshold. Transformation
 * holds the threshold, a comparison type, target type, use type, quality, consistency and physical
 * form, extra parameters, and an OnTransformation UnityEvent. TransformationSettings carries six
 * Change flags matching those targets and the parameters. All values are set in the inspector and
 * read through read-only properties, except Settings and the event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

[System.Serializable]
public class Transformation
{
    /// <summary>
    /// The threshold is an int, so fractional temperatures cannot be entered.
    /// </summary>
    [SerializeField] 
    private int _temperature;
    
    [SerializeField]
    private ComparisonType _comparisonType;
    
    [SerializeField]
    private IngredientType _ingredientType;
    
    [SerializeField]
    private IngredientUseType _ingredientUseType;
    
    [SerializeField]
    private IngredientQuality _ingredientQuality;
    
    [SerializeField]
    private Consistency _consistency;
    
    [SerializeField]
    private PhysicalForm _physicalForm;
    
    [SerializeField]
    private List<AdditionalParameter> _additionalParameters;
    
    /// <summary>
    /// Public and serialized, so listeners can be wired in the inspector or added from code.
    /// </summary>
    [SerializeField]
    public UnityEvent OnTransformation;

    public int Temperature => _temperature;
    public ComparisonType Comparison => _comparisonType;

    public IngredientType TargetType => _ingredientType;
    public IngredientUseType TargetUseType => _ingredientUseType;
    public IngredientQuality TargetQuality => _ingredientQuality;
    public Consistency TargetConsistency => _consistency;
    public PhysicalForm TargetPhysicalForm => _physicalForm;
    public List<AdditionalParameter> AdditionalParameters => _additionalParameters;
    /// <summary>
    /// The field: target serializes the auto-property's backing field; unlike the other members,
    /// Settings can also be replaced from code.
    /// </summary>
    [field: SerializeField] public TransformationSettings Settings { get; set; }
}

[System.Serializable]
public class TransformationSettings
{
    [SerializeField] 
    private bool _changeType;
    
    [SerializeField]
    private bool _changeUseType;
    
    [SerializeField]
    private bool _changeQuality;
    
    [SerializeField]
    private bool _changeConsistency;
    
    [SerializeField]
    private bool _changePhysicalForm;
    
    [SerializeField]
    private bool _changeParameters;

    public bool ChangeType => _changeType;
    public bool ChangeUseType => _changeUseType;
    public bool ChangeQuality => _changeQuality;
    public bool ChangeConsistency => _changeConsistency;
    public bool ChangePhysicalForm => _changePhysicalForm;
    public bool ChangeParameters => _changeParameters;
}
