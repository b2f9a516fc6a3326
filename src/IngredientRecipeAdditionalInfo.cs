/*
 * Inspector-set options for an ingredient object: whether its amount is constant, given as a range
 * or shown, plus its icon and unit type, all exposed read-only.
 */
using UnityEngine;

public class IngredientRecipeAdditionalInfo : MonoBehaviour
{
    [SerializeField] 
    private bool _isConstant;
    
    [SerializeField]
    private bool _isRange = true;
    
    [SerializeField]
    private bool _showAmount = true;

    [SerializeField] 
    private UIMipmap _icon;
    
    [SerializeField]
    private UnitType _unitType;
    
    public bool IsConstant => _isConstant;
    public bool IsRange => _isRange;
    public bool ShowAmount => _showAmount;
    
    public UIMipmap Icon => _icon;
    public UnitType UnitType => _unitType;
}
