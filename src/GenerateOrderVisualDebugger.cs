/*
 * Offers three colour-coded buttons (green easy, yellow medium, red hard). Each asks the orders
 * manager to generate an order of that difficulty with force set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenerateOrderVisualDebugger : VisualDebugger
{
    [ServiceLocatorComponent] OrdersManager _ordersManager;

    public override void CustomStart()
    {
        base.CustomStart();

        AddButton(this, (Button button) => GenerateNewOrder(DifficultyLevel.Easy), buttonText: "Level Easy", buttonColor: Color.green);
        AddButton(this, (Button button) => GenerateNewOrder(DifficultyLevel.Medium), buttonText: "Level Medium", buttonColor: Color.yellow);
        AddButton(this, (Button button) => GenerateNewOrder(DifficultyLevel.Hard), buttonText: "Level Hard", buttonColor: Color.red);
    }

    void GenerateNewOrder(DifficultyLevel difficultyLevel = DifficultyLevel.Easy)
    {
        // Without an injected orders manager, the buttons do nothing.
        if (_ordersManager == null) return;

        _ordersManager.GenerateOrder(difficultyLevel, force: true);
    }
}
