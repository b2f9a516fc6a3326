/*
 * Data and behaviour for decorations. DecoratingElementInfo describes a warehouse item with its
 * interchangeable prefab variants and place cost, DecoratingElementSaveInfo records one placed
 * decoration by item GUID, variant GUID, local position and world rotation, and
 * DecoratingLayoutSaveInfo groups those records under a name. DecoratingDesignElement is the
 * placed object: it can be placed only when every raycast point finds a DesignBaseItem just below,
 * it reports selection and placement to its controller, and it hands its place cost back to the
 * controller's space calculation when destroyed.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

[Serializable]
public class DecoratingElementInfo
{
    public ItemData ItemData;
    public DecoratingDesignElement[] DesignElements;
    
    public UIMipmap Icon => ItemData.Icon;
    public LocalizedString Name => ItemData.GetItemName();

    /// <summary>
    /// The inspector limits the cost to 1 through 10, and it is what spawning and cloning charge
    /// against the space budget.
    /// </summary>
    [Range(1,10)]
    public int PlaceCost = 1;
}

[Serializable]
public class DecoratingElementSaveInfo
{
    public string ItemDataGuid;
    public string ElementGuid;
    public SaveVector3 Position;
    public SaveQuaternion Rotation;

    public DecoratingElementSaveInfo(DecoratingDesignElement designElement)
    {
        ItemDataGuid = designElement.ElementInfo.ItemData.Guid;
        ElementGuid = designElement.Guid;
        // Position is local to the parent while rotation is world rotation, and LoadElements
        // restores them the same way.
        Position = new SaveVector3(designElement.transform.localPosition);
        Rotation = new SaveQuaternion(designElement.transform.rotation);
    }
}

[Serializable]
public class DecoratingLayoutSaveInfo
{
    public LocalizedString LocalizedName;
    public string DecoratingName;
    public bool IsDefault;
    public List<DecoratingElementSaveInfo> Elements = new List<DecoratingElementSaveInfo>();
    
    public void SetNameByLocalized()
    {
        // An empty localized value leaves the current name unchanged; otherwise the localized text
        // replaces it.
        if (string.IsNullOrEmpty(LocalizedName))
        {
            return;
        }
        DecoratingName = LocalizedName;
    }
    
    public void AddElement(DecoratingElementSaveInfo packaging)
    {
        Elements.Add(packaging);
    }
    
    public void RemoveElement(DecoratingElementSaveInfo packaging)
    {
        Elements.Remove(packaging);
    }

    public void ClearElements()
    {
        Elements.Clear();
    }
}

public class DecoratingDesignElement : BaseDesignElement
{
    private DecoratingElementInfo _elementInfo;
    private DecoratingDesignController _decoratingDesignController;

    [SerializeField] 
    public string Guid;
    
    public DecoratingElementInfo ElementInfo => _elementInfo;
    
    /// <summary>
    /// A GUID is assigned only when none is set, so a variant keeps the identity that saved layouts
    /// use to find it again.
    /// </summary>
    public void SetGuid()
    {
        if (!string.IsNullOrEmpty(Guid))
        {
            return;
        }

        Guid = System.Guid.NewGuid().ToString();
    }
    
    private bool _guidIsEmpty => string.IsNullOrEmpty(Guid);
    
    /// <summary>
    /// Stores the controller as both the decorating controller and the base class's controller,
    /// takes the current yaw as the starting angle and moves the element onto the design layer.
    /// </summary>
    public void Initialize(DecoratingElementInfo elementInfo, DecoratingDesignController decoratingDesignController = null)
    {
        _elementInfo = elementInfo;
        _decoratingDesignController = decoratingDesignController;
        _designController = decoratingDesignController;
        _angle = transform.rotation.eulerAngles.y;
        gameObject.layer = LayerMask.NameToLayer("Design Layer");
    }

    public override void PlaceElement()
    {
        base.PlaceElement();
        
        if (_decoratingDesignController != null)
        {
            _decoratingDesignController.ClearCurrentElement();   
        }
    }

    protected override void CloneElement()
    {
        base.CloneElement();
        _designController.CloneElement(this);
    }

    public override bool CanBePlaced()
    {
        return OverPackage();
    }
    
    /// <summary>
    /// Casts 0.1 units down from each raycast point. A miss at any point refuses placement, and the
    /// result is true only when every point hits a collider carrying DesignBaseItem, so one point
    /// over the table edge fails the whole check. With no raycast points the result is false.
    /// </summary>
    protected bool OverPackage()
    {
        var canBePlaced = false;

        foreach (var raycastPoint in _raycastPoints)
        {
            Physics.Raycast(raycastPoint.position, Vector3.down, out var hit, 0.1f, _layerMask);

            if (hit.collider == null)
            {
                return false;
            }

            canBePlaced = (bool)hit.collider.GetComponent<DesignBaseItem>();

            if (!canBePlaced)
            {
                break;
            }
        }

        return canBePlaced;
    }
    
    public override void SelectThisElement()
    {
        // Selection from the scene goes ahead only when the controller already marks this as its
        // selected element and the element is not in use yet.
        if (_decoratingDesignController.SelectedElement != this || _inUse)
        {
            return;
        }

        SelectElement();
    }

    /// <summary>
    /// Selecting makes this the controller's current element and marks it in use, which blocks
    /// repeated selection through SelectThisElement.
    /// </summary>
    protected override void SelectElement(bool setOffset = true)
    {
        base.SelectElement(setOffset);
        _decoratingDesignController.SetCurrentElement(this);
        _inUse = true;
    }

    protected override void OnDestroy()
    {
        // When a controller is set, it receives minus the place cost, for example -2 for a cost-2
        // decoration, before the base teardown runs.
        if (_decoratingDesignController != null)
        {
            _decoratingDesignController.CalculateSpace(-ElementInfo.PlaceCost);   
        }
        base.OnDestroy();
    }
}
