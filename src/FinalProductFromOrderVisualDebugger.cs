/*
 * Spawns a final product at the local player's position from a clone of the current order, with a
 * second button that strips the icing first. The local player is read once in CustomStart, and
 * later presses use that reference. The first saved shape layout is passed as the layout when one
 * exists, and null is passed otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalProductFromOrderVisualDebugger : VisualDebugger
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

        AddButton(this, (Button _) => CreateFinalProduct(), buttonText: "Final Product");
        AddButton(this, (Button _) => CreateFinalProduct(removeIcing: true), buttonText: "Final Product Without Icing");
    }

    void CreateFinalProduct(bool removeIcing = false)
    {  
        ShapeLayoutSaveInfo layout = null;
        if (_designerManager.ShapeLayouts is not null && _designerManager.ShapeLayouts.Count > 0)
            layout = _designerManager.ShapeLayouts[0];

        if (_ordersManager == null || _ordersManager.CurrentOrder == null)
        {
            Debug.LogError("There is no current order to create final product from!");
            return;
        }

        // The clone is stored in _order and replaces any earlier one. If cloning fails, nothing is
        // spawned.
        if (!_ordersManager.TryCloneCurrentOrder(_ordersManager.CurrentOrder, out _order))
        {
            Debug.LogError("Failed to clone order!");
            return;
        }

        if (removeIcing)
        {
            // Icing parameters are removed and the order's icing is reset before spawning, so the
            // product is initialized from parameters without icing.
            IngredientUtilities.TryRemoveIngredientParametersForUseType(_order.OrderParameters, IngredientUseType.Icing);
            _order.ResetIcing();
        }

        FinalProduct finalProduct = Instantiate(_finalProductPrefab, _player.transform.position, Quaternion.identity);
        finalProduct.Initialize(_order.OrderParameters, layout, _order.Decorations);
    }
}
