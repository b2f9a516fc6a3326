/*
 * A chocolate decoration that sits on the base chocolate: Initialize binds it to a
 * ChocolateDesignController, it can be placed only while every raycast point is over the base, and
 * it snaps to the base's grid. It reports selection, placement and cloning to the controller and
 * hands back its space cost when destroyed.
 */
using UnityEngine;

public class ChocolateDesignShape : BaseDesignElement
{
    private DesignShapeInfo _designShapeInfo;
    public DesignShapeInfo DesignShapeInfo => _designShapeInfo;
    //Reference to the controller
    private ChocolateDesignController _chocolateDesignController;

    //Function to initialize references and other
    public void Initialize(DesignShapeInfo designShapeInfo, ChocolateDesignController chocolateDesignController = null)
    {
        _designShapeInfo = designShapeInfo;
        _chocolateDesignController = chocolateDesignController;
        // The base class stays inert without _designController, since StartUse, SelectElement and
        // SetHighlight return early on null.
        _designController = chocolateDesignController;
        _angle = transform.rotation.eulerAngles.y;
    }

    public override void PlaceElement()
    {
        base.PlaceElement();
        //Send information to the controller to reset
        if (_chocolateDesignController != null)
        {
            // Lets the controller drop this as its current element so another can be spawned or
            // picked.
            _chocolateDesignController.ClearCurrentElement();
        }
    }

    public override bool CanBePlaced()
    {
        return OverChocolate();
    }

    //Method to snap the design element to the closest grid point
    protected override void SnapToGrid()
    {
        if (_cantSnap) return;

        // Moves to the base's closest grid point, re-centers the cursor, then tries to place, so
        // snapping also ends the drag when the spot is valid.
        transform.position = _chocolateDesignController.SpawnedDesignObject.GetClosedGridPoint(transform);
        base.SnapToGrid();
        PlaceElementAction();
    }

    /// <summary>
    /// Each point casts 0.1 units down against _layerMask; any miss, or a hit without
    /// DesignBaseItem, gives false, and an empty point array also gives false.
    /// </summary>
    protected bool OverChocolate()
    {
        bool hasHit = false;

        foreach (Transform raycastPoint in _raycastPoints)
        {
            Physics.Raycast(raycastPoint.position, Vector3.down ,out RaycastHit hit,0.1f, _layerMask);

            if (hit.collider == null) return false;

            hasHit = hit.collider.GetComponent<DesignBaseItem>();

            if (!hasHit) break;
        }
        return hasHit;
    }

    protected override void OnDestroy()
    {
        if (_chocolateDesignController != null)
        {
            // A negative amount returns this shape's place cost to the controller's budget.
            _chocolateDesignController.CalculateSpace(-DesignShapeInfo.PlaceCost);
        }

        base.OnDestroy();
    }

    protected override void CloneElement()
    {
        base.CloneElement();
        _chocolateDesignController.CloneElement(this);
    }

    public override void SelectThisElement()
    {
        if (_chocolateDesignController == null) return;
        // Selects only when the controller already marks this as its selected element and it is
        // not yet in use.
        if (_chocolateDesignController.SelectedElement != this || _inUse) return;

        SelectElement();
    }

    protected override void SelectElement(bool setOffset = true)
    {
        base.SelectElement(setOffset);
        _chocolateDesignController.SetCurrentElement(this);
        // Set after the base has swapped the handlers, which lets Update start moving the element.
        _inUse = true;
    }
}
