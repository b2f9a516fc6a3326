/*
 * Chooses a world position where the AI can drop an item. It prefers ItemDropPointForAI points,
 * tried from nearest to farthest from the AI controller's Nougat, and otherwise falls back to a
 * default transform. After a point yields a position, all points are reset. Padding and precision
 * come from this component's fields, unless a field is at or below its threshold; then the
 * controller's value or a fixed fallback is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDropPointsManager : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent] private AIController _aiController;
    [SerializeField, Space(10)] private List<ItemDropPointForAI> _itemDropPointsForAI = new List<ItemDropPointForAI>();
    [SerializeField] private Transform _defaultItemDropPoint;
    [SerializeField, Range(0.01f, 1f)] private float _searchPrecision = 0.01f;
    [SerializeField, Range(0f, 1f)] private float _itemPadding;
    public ServiceLocator MyServiceLocator { get; set; }
    
    public bool HasDropPoints => _itemDropPointsForAI.Count > 0;
    public bool HasDefaultDropPoint => _defaultItemDropPoint != null;
    public bool IsDropPointAvailable => HasDropPoints || HasDefaultDropPoint;
    public Transform DefaultDropPoint => _defaultItemDropPoint;
    public Vector3 DefaultDropPointPosition => _defaultItemDropPoint != null ? _defaultItemDropPoint.position : Vector3.zero;
    public bool GetAvailableDropPoint(GameObject item, out Vector3? dropPoint)
    {
        // dropPoint starts as the default position, or null, so every early return still leaves
        // the fallback in place.
        if(HasDefaultDropPoint) 
            dropPoint = _defaultItemDropPoint.position;
        else
            dropPoint = null;
        
        if (_aiController == null) return false;
        
        // Sorting reorders the serialized list itself, so the nearest point is tried first on each
        // call.
        SortDropPointsByDistance(_aiController.Nougat.transform.position);
        
        if (_itemDropPointsForAI is not { Count: > 0 }) return HasDefaultDropPoint;
        
        foreach (var dropPointForAI in _itemDropPointsForAI)
        {
            if (!dropPointForAI.GetDropPoint(item, out var itemDropPoint, GetPrecisionValue(), GetPaddingValue())) continue;
            
            dropPoint = itemDropPoint;
            ResetDropPoints();
            // A point found at exactly Vector3.zero counts as failure and returns false, even
            // though dropPoint is set to it.
            return dropPoint is { } value && value != Vector3.zero;
        }

        // When no point yields a position, success depends only on whether a default drop point
        // exists.
        return HasDefaultDropPoint; 
    }
    private void SortDropPointsByDistance(Vector3 itemPosition)
    {
        if (_itemDropPointsForAI is not { Count: > 1 }) return;
        
        _itemDropPointsForAI.Sort((point1, point2) =>
        {
            var distance1 = Vector3.Distance(point1.transform.position, itemPosition);
            var distance2 = Vector3.Distance(point2.transform.position, itemPosition);
            return distance1.CompareTo(distance2);
        });
    }
    private void ResetDropPoints()
    {
        if (_itemDropPointsForAI is not { Count: > 0 }) return;
        
        foreach (var point in _itemDropPointsForAI)
        {
            point.ResetDropPoint();
        }
    }
    private float GetPaddingValue()
    {
        // Example: _itemPadding 0 with a controller gives DropPointItemPadding, 0 with no
        // controller gives 0.01, and 0.2 is used as is.
        return _itemPadding <= 0f ? _aiController != null? _aiController.DropPointItemPadding : 0.01f : _itemPadding;
    }

    private float GetPrecisionValue()
    {
        // The field's range minimum is 0.01, so at that lowest value it defers to the controller's
        // DropPointSearchPrecision, or to 0.5 with no controller.
        return _searchPrecision <= 0.01f ? _aiController != null? _aiController.DropPointSearchPrecision : 0.5f : _searchPrecision; 
    }
}
