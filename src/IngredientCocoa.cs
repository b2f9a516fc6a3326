/// <summary>
/// Cocoa ingredient that stores a cocoa type and adds it to the ingredient parameters after the
/// base setup has run.
/// </summary>
public class IngredientCocoa : Ingredient
{
    [UnityEngine.SerializeField] private CocoaType _cocoaType;

    public CocoaType CocoaType => _cocoaType;

    protected override void SetIngredientParameters(IngredientParameters parameters)
    {
        base.SetIngredientParameters(parameters);

        parameters.AddParameter<CocoaType>(ParameterType.CocoaType, _cocoaType);
    }
}
