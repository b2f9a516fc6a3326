/*
 * Spawns a final product at the local player's position from a debug button generated for
 * CreateRandomFinalProduct. When an orders manager is present, it generates a new order with
 * difficulty None and uses that order's parameters. Without one, it falls back to a fixed
 * bitter-chocolate final product. In both cases the first saved shape layout, if any, becomes the
 * layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomFinalProductVisualDebugger : VisualDebugger
{
    [ServiceLocatorComponent] PlayerManager _playerManager;
    [ServiceLocatorComponent] OrdersManager _ordersManager;
    [ServiceLocatorComponent] DesignerManager _designerManager;

    [SerializeField] FinalProduct _finalProductPrefab;
    Order _order;

    ServiceLocator _player;

    public override void CustomStart()
    {
        base.CustomStart();

        _player = _playerManager.LocalPlayer;

        AddButtonForMethod(this, nameof(CreateRandomFinalProduct));
    }

    public void CreateRandomFinalProduct()
    {
        ShapeLayoutSaveInfo layout = null;
        if (_designerManager.ShapeLayouts is not null && _designerManager.ShapeLayouts.Count > 0)
            layout = _designerManager.ShapeLayouts[0];

        // The fallback builds basic, whole, solid final-product parameters with a single
        // ChocolateType parameter set to Bitter, spawns the product and returns.
        if (_ordersManager == null)
        {
            IngredientParameters parameters = new IngredientParameters(IngredientType.FinalProduct, IngredientUseType.FinalProduct, IngredientQuality.Basic,
                                                                        Consistency.Whole, PhysicalForm.Solid,
                                                                        parameters: new Parameter<ChocolateType>(ParameterType.ChocolateType, ChocolateType.Bitter));
            FinalProduct finalProduct1 = Instantiate(_finalProductPrefab, _player.transform.position, Quaternion.identity);
            finalProduct1.Initialize(parameters, layout);

            return;
        }

        _order = _ordersManager.GenerateNewOrder(difficultyLevel: DifficultyLevel.None);

        // A null order spawns nothing.
        if (_order == null)
            return;

        FinalProduct finalProduct = Instantiate(_finalProductPrefab, _player.transform.position, Quaternion.identity);
        finalProduct.Initialize(_order.OrderParameters, layout);
    }
}
