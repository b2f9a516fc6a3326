/*
 * A placeable decal on the package that takes its material and cost from a PackagingElementInfo.
 * It counts as placeable only while a raycast point is over a package, and it snaps to the package
 * grid. It reports selection, placement and destruction to the PackagingDesignController, which
 * keeps the UI panels and the space budget in step.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class PackagingDesignElement : BaseDesignElement
{
    [SerializeField]
    private DecalProjector _decalProjector;
    
    private PackagingElementInfo _elementInfo;
    public PackagingElementInfo ElementInfo => _elementInfo;

    private PackagingDesignController _packagingDesignController;

    /// <summary>
    /// With a null controller, OnDestroy refunds nothing and PlaceElement leaves the controller's
    /// selection alone.
    /// </summary>
    public void Initialize(PackagingElementInfo elementInfo, PackagingDesignController packagingDesignController = null)
    {
        _elementInfo = elementInfo;
        _packagingDesignController = packagingDesignController;
        _designController = packagingDesignController;
        _decalProjector.material = elementInfo.DecalMaterial;
        _angle = transform.rotation.eulerAngles.y;
    }

    public override void PlaceElement()
    {
        base.PlaceElement();
        if (_packagingDesignController != null)
        {
            _packagingDesignController.ClearCurrentElement();
        }
    }
    

    public override bool CanBePlaced()
    {
        return OverPackage();
    }
    
    /// <summary>
    /// Casts 0.1 units down from each raycast point on _layerMask and stops at the first hit
    /// collider carrying a DesignBaseItem, so one point over the package is enough.
    /// </summary>
    protected bool OverPackage()
    {
        var overPackage = false;
        foreach (var point in _raycastPoints)
        {
            RaycastHit hit;
            Physics.Raycast(point.position, Vector3.down, out hit, 0.1f, _layerMask);

            if (hit.collider == null)
            {
                continue;
            }

            overPackage = hit.collider.GetComponent<DesignBaseItem>();
            if(overPackage)
            {
                break;
            }
        }

        return overPackage;
    }

    protected override void SnapToGrid()
    {
        if (_cantSnap) return;

        transform.position = _packagingDesignController.SpawnedDesignObject.GetClosedGridPoint(transform);
        base.SnapToGrid();

        PlaceElementAction();
    }

    protected override void CloneElement()
    {
        base.CloneElement();

        _packagingDesignController.CloneElement(this);
    }

    protected override void OnDestroy()
    {
        if (_packagingDesignController != null)
        {
            // The negative amount returns this element's cost, pairing with the additions made
            // when it was spawned, cloned or loaded.
            _packagingDesignController.CalculateSpace(-ElementInfo.PlaceCost);
        }
        
        base.OnDestroy();
    }
    
    /// <summary>
    /// Proceeds only if the controller already holds this element as selected and it is not yet in
    /// use.
    /// </summary>
    public override void SelectThisElement()
    {
        if(_packagingDesignController.SelectedElement != this || _inUse ){
            return;
        }

        SelectElement();
    }

    protected override void SelectElement(bool setOffset = true)
    {
        base.SelectElement(setOffset);
        _packagingDesignController.SetCurrentElement(this);
        _inUse = true;
    }
}
