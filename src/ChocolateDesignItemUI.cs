/*
 * List entry for one placeable chocolate shape. Initialization stores the shape and controller,
 * shows a blocker when the shape is locked, and fills in the icon and place cost. Clicking the
 * entry spawns the shape through the controller.
 */
using TMPro;
using UnityEngine;

public class ChocolateDesignItemUI : BaseDesignItemUI
{
    [SerializeField]
    private Blocker _blocker;
    [SerializeField]
    private TextMeshProUGUI _placeCostText;

    private DesignShapeInfo _shape;
    private ChocolateDesignController _chocolateDesignController;

    public void InitializeDesignItem(DesignShapeInfo shape, ChocolateDesignController designController, bool unlock)
    {
        _shape = shape;
        _chocolateDesignController = designController;
        
        if (!unlock)
        {
            Block();
        }

        if (_shape == null || _chocolateDesignController == null)
        {
            return;
        }

        _iconSprite.sprite = _shape.Icon;
        // Formatting with a single placeholder turns the integer cost into plain text, so a cost
        // of 3 shows as 3.
        _placeCostText.text = string.Format("{0}", _shape.PlaceCost);
    }
    
    private void Block()
    {
        _blocker.gameObject.SetActive(true);
        // The blocker is given the shape's reputation level.
        _blocker.Initialize(_shape.ReputationLevel, true, false);
    }

    public void SpawnShape()
    {
        SpawnShape(_shape);
    }

    private void SpawnShape(DesignShapeInfo shape)
    {
        if (shape == null)
        {
            return;
        }
        _chocolateDesignController.SpawnShape(shape);
    }
}
