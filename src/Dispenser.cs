/*
 * Keeps an ingredient container stocked from two sources. Refill with no amount tops it up to
 * Amount.Max and charges a fixed cost. Fill takes the ingredient held by a DispenserRefill: a
 * matching ingredient below max is topped up directly. Any other case zeroes the content and
 * switches to _refillingIntervalModifier; on the next OnStopUpdatingContentVisualization the new
 * ingredient is installed, and on the raise after that the modifier is restored.
 * _originalIngredient is captured in CustomStart and after each swap, and lets Refill rebuild an
 * emptied dispenser.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dispenser like chocolate, sugar
/// </summary>
public class Dispenser : IngredientContainer, IStartable
{
    [ServiceLocatorComponent]
    protected FundsManager _fundsManager;
    
    [SerializeField][Range(0.1f,10)]
    public float _refillingIntervalModifier = 5;
    
    [SerializeField]
    private DispenserNamePlate _dispenserNamePlate;

    /// <summary>
    /// Charged only for a full refill with a FundsManager present. CanBeInteractedWith also uses it
    /// as the threshold for LackOfFunds.
    /// </summary>
    private int _refillCost = 10;
    private float _originalContentUpdateIntervalModifier;
    private IngredientParameters _newIngredientParameters;
    private DispenserRefill _dispenserRefill;

    private IngredientParameters _originalIngredient;

    protected override void Start()
    {
        base.Start();
        // Captured after base.Start so ResetIntervalModifier can restore it after a swap.
        _originalContentUpdateIntervalModifier = ContentUpdateIntervalModifier;
    }
    public void CustomStart()
    {
        if (_dispenserNamePlate != null && IngredientsParameters != null)
        {
            // The subscription makes the name plate follow later list changes as well as the
            // current state.
            IngredientsParameters.OnListChanged += SetNamePlate;
            SetNamePlate();
        }
        
        
                
        if(IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            return;
        }
        
        
        // A zero-amount clone of the first ingredient. Refill uses it as the template to rebuild
        // an empty list.
        _originalIngredient = IngredientsParameters[0].Clone();
        _originalIngredient.Amount.Value = 0;
    }

    private void SetNamePlate()
    {
        if (_dispenserNamePlate == null)
        {
            return;
        }
        
        _dispenserNamePlate.SetNamePlateText(IngredientsParameters);
    }

    /// <summary>
    /// The default -1, or any amount of 0 or less, means a paid refill to Amount.Max. A positive
    /// amount adds from the pending refill item.
    /// </summary>
    public void Refill(int amount = -1)
    {
        int actualAmount;
        
        // An empty dispenser is rebuilt from _originalIngredient. With no template, Refill returns
        // without changing or charging anything.
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            if (_originalIngredient != null)
            {
                if (IngredientsParameters == null)
                {
                    IngredientsParameters = new ObservableList<IngredientParameters>();
                }
                IngredientsParameters.Clear();
                IngredientsParameters.Add(new IngredientParameters(_originalIngredient));
            }
            else
            {
                return;
            }
        }

        if (amount > 0)
        {
            // Example with Amount.Max 100 and a current amount of 80. Adding 30 sets the dispenser
            // to 100, and the refill item keeps 80+30-100 = 10. Adding 15 sets it to 95 and
            // subtracts 15 from the refill item.
            if (IngredientsParameters[0].Amount.Value + amount > Amount.Max)
            {
                actualAmount = Amount.Max;
                if (_newIngredientParameters != null)
                {
                    int difference = (IngredientsParameters[0].Amount.Value + amount) - Amount.Max;
                    _newIngredientParameters.Amount.Value = difference;
                }
            }
            else
            {
                actualAmount = (IngredientsParameters[0].Amount.Value + amount);
                if (_newIngredientParameters != null)
                {
                    _newIngredientParameters.Amount.Value -= amount;
                }
            }
        }
        else
        {
            actualAmount = Amount.Max;
        }

        IngredientsParameters[0].Amount.Value  = actualAmount;
        // The refill item's shown amount is refreshed as well, since the branch above may have
        // changed it.
        if(_dispenserRefill != null)((IPourable)_dispenserRefill)?.RefreshAmount();
        ((IPourable)this).RefreshAmount();
        
        if(_fundsManager == null)
        {
            return;
        }

        // A top-up from an item is free; only a refill with amount 0 or less is charged.
        if (amount > 0)
        {
            return;
        }
                
        _fundsManager.SubtractAmount(_refillCost);
    }

    public void Fill(DispenserRefill dispenserRefill)
    {
        if (dispenserRefill == null)
        {
            return;
        }
        _dispenserRefill = dispenserRefill;

        if(dispenserRefill.IngredientsParameters == null || dispenserRefill.IngredientsParameters.Count <= 0)
        {
            return;
        }

        IngredientParameters newIngredient = dispenserRefill.IngredientsParameters[0];
        if (newIngredient == null)
        {
            return;
        }

        if (newIngredient.Amount.Value <= 0)
        {
            return;
        }

        if (IngredientsParameters == null)
        {
            IngredientsParameters = new ObservableList<IngredientParameters>();
        }
        _newIngredientParameters = newIngredient;
        
        // The same ingredient below max is topped up with the refill's whole amount. A different
        // ingredient, an empty dispenser or a full one goes through ClearContent and a swap
        // instead.
        if(IngredientsParameters != null && IngredientsParameters.Count > 0 && IngredientUtilities.IsEqualTo(IngredientsParameters[0], newIngredient) && IngredientsParameters[0].Amount.Value < Amount.Max){
            Refill(_newIngredientParameters.Amount.Value);
            return;
        }
        ClearContent();
    }

    private void ClearContent()
    {
        // AddContent is subscribed first so it runs on the next raise of the event. With no
        // ingredients there is nothing to drain, so the event is raised at once.
        OnStopUpdatingContentVisualization += AddContent;
        if (IngredientsParameters == null)
        {
            IngredientsParameters = new ObservableList<IngredientParameters>();
        }
        if (IngredientsParameters != null && IngredientsParameters.Count > 0)
        {
            foreach (var item in IngredientsParameters)
            {
                item.Amount.Value = 0;
            }
        }
        else
        {
            OnStopUpdatingContentVisualization?.Invoke();
        }
        ContentUpdateIntervalModifier = _refillingIntervalModifier;
        ((IPourable)this).RefreshAmount();
    }
    
    private void AddContent()
    {
        if(_newIngredientParameters == null)
        {
            return;
        }
        // AddContent unsubscribes itself and arms ResetIntervalModifier for the following raise.
        // Each swap therefore installs once and restores the modifier once.
        OnStopUpdatingContentVisualization -= AddContent;
        OnStopUpdatingContentVisualization += ResetIntervalModifier;
        if(IngredientsParameters == null)
        {
            IngredientsParameters = new ObservableList<IngredientParameters>();
        }
        IngredientsParameters.Clear();
        IngredientsParameters.Add(_newIngredientParameters.Clone());
        // The refill item is emptied, and a clone becomes the new template. A later Refill on an
        // empty dispenser then rebuilds this ingredient.
        _newIngredientParameters.Amount.Value = 0;
        _originalIngredient = _newIngredientParameters.Clone();

        if (_dispenserRefill != null)
        {
            ((IPourable)_dispenserRefill).RefreshAmount();
        }
        
        _newIngredientParameters = null;
        ((IPourable)this).RefreshAmount();
    }

    private void ResetIntervalModifier()
    {
        ContentUpdateIntervalModifier = _originalContentUpdateIntervalModifier;
        OnStopUpdatingContentVisualization -= ResetIntervalModifier;
    }

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        if (itemInHand != null)
        {
            // A hand counts as empty when its ItemDataContainer holds EmptyHand data; that is the
            // case that would buy a paid refill.
            bool isEmptyHand = itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer) && itemDataContainer.ItemData is EmptyHand;
            if (isEmptyHand && _fundsManager != null && _fundsManager.AvailableFunds < _refillCost)
            {
                failureReasons.Add(FailureReason.LackOfFunds);
            }
            if (IsFull)
            {
                if(isEmptyHand)
                {
                    failureReasons.Add(FailureReason.IsFull);
                }
                // An EmptyHand component on the held item adds the same reasons. The HashSet keeps
                // each reason only once.
                if (itemInHand.TryGetServiceLocatorComponent(out EmptyHand emptyHand))
                {
                    failureReasons.Add(FailureReason.IsFull);
                    if (_fundsManager != null && _fundsManager.AvailableFunds < _refillCost)
                    {
                        failureReasons.Add(FailureReason.LackOfFunds);
                    }
                }
                // A refill of the same ingredient is refused when the dispenser is full. A
                // different ingredient is still allowed and leads to a swap in Fill.
                if(itemInHand.TryGetServiceLocatorComponent(out DispenserRefill dispenserRefill) && dispenserRefill.IngredientsParameters != null && dispenserRefill.IngredientsParameters.Count > 0 && IngredientUtilities.IsEqualTo(dispenserRefill.IngredientsParameters[0], IngredientsParameters[0]))
                {
                    failureReasons.Add(FailureReason.IsFull);
                }
            }
        }

        if (failureReasons.Count > 0)
        {
            foreach (var item in failureReasons)
            {
                Logger?.Log(LogType.Warning, "Ingredient Container", this, $"{transform.name} can't be interacted with because: {item}");
            }
        }
        
        return failureReasons.Count == 0;
    }

    /// <summary>
    /// Overridden with no body and no base call, so this dispenser registers nothing.
    /// </summary>
    public override void RegisterUsableItem()
    {
        
    }
}
