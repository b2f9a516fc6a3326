/*
 * Base behaviour for ingredient objects. On Awake it finds a DropAction if none is assigned, then
 * runs the overridable SetIngredientParameters hook so subclasses can write their values into
 * IngredientParameters; Initialize runs that hook again later. TryDestroyIngredient performs the
 * drop action and then destroys the GameObject. GetInfo turns the parameters into info fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Manufacture;

public class Ingredient : MonoBehaviour, IServiceLocatorComponent, IHasInfo
{
    public ServiceLocator MyServiceLocator { get; set; }
    [ServiceLocatorComponent] private RecipeManager _recipeManager;
    [ServiceLocatorComponent] protected NotificationsSystem _notificationsSystem;


    [SerializeField] protected bool _isOneTimeUse;
    [SerializeField] protected DropAction _dropAction;
    [SerializeField] protected IngredientStats _ingredientStats;
    [field: SerializeField] public IngredientParameters IngredientParameters { get; protected set; }


    public bool IsOneTimeUse => _isOneTimeUse;

    protected virtual void Awake()
    {
        // GetComponentInChildren also searches this object itself, and a reference assigned in the
        // inspector takes precedence over it.
        if (_dropAction == null)
            _dropAction = GetComponentInChildren<DropAction>();

        if (IngredientParameters != null)
            SetIngredientParameters(IngredientParameters);
    }

    public void Initialize()
    {
        if (IngredientParameters == null)
            return;

        SetIngredientParameters(IngredientParameters);
    }

    public void TryDestroyIngredient(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator)
    {
        // Without a drop action nothing happens, and the object is not destroyed either.
        if (_dropAction == null)
            return;

        _dropAction.Perform(playerServiceLocator, itemInInteractionServiceLocator, MyServiceLocator);

        // The drop action runs first, while this object and its service locator still exist.
        Destroy();
    }


    public virtual IngredientStats GetIngredientStats()
    {
        return _ingredientStats;
    }

    /// <summary>
    /// The base ingredient always returns false here; subclasses may override it.
    /// </summary>
    public virtual bool UseIngredientOnIngredient(Ingredient ingredient)
    {
        return false;
    }

    protected virtual void SetIngredientParameters(IngredientParameters parameters)
    {

    }

    private void Destroy()
    {
        Destroy(gameObject);
    }

    public virtual List<AdditionalInfoFieldContent> GetInfo()
    {
        var values = new List<AdditionalInfoFieldContent>();

        // Without parameters, a single empty entry is returned, so the list is never empty.
        if (IngredientParameters == null)
        {
            AdditionalInfoFieldContent emptyInfo = new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty);
            values.Add(emptyInfo);
        }

        if (IngredientParameters != null)
            values.AddRange(IngredientParameters.ToContent(false));

        return values;
    }
}
