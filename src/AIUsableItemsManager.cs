/*
 * Keeps a registry of scene components that implement IAIUsable, each wrapped in an AIUsableItem,
 * so AI code can look them up by exact runtime type or by distance to a transform. Awake empties
 * the list. GetAllAIUsableItems rebuilds it from a scene scan, RegisterItem adds entries one at a
 * time, and UnregisterItem removes one entry. Re-registering an instance that is already present
 * is not added again; CheckForMissingReferenceException may swap in the new wrapper instead.
 * TryGetClosestItemOfType falls back to the AI controller's Nougat transform when no target is
 * given. In OnDestroy, each wrapper releases its object.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AIUsableItemsManager : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent] private AIController _aIController;
    /// <summary>
    /// Lookups scan this list in insertion order, so where only one result is returned, the first
    /// registered match wins.
    /// </summary>
    private List<AIUsableItem> _usableItems = new List<AIUsableItem>();
    [SerializeField] private bool _debug = false;

    public ServiceLocator MyServiceLocator { get; set; }

    public void Awake()
    {
        if(_debug)
            Debug.Log($"AIUsableItemsManager Awake. || Items count: {_usableItems.Count}. Clearing list.");
        // The debug logs around this call show the count before and after clearing.
        _usableItems.Clear();
        if (_debug)
            Debug.Log($"AIUsableItemsManager Awake. || Items count: {_usableItems.Count}. List cleared.");
    }

    /// <summary>
    /// Clears the registry and collects every MonoBehaviour found in the scene, unsorted. It keeps
    /// those that implement IAIUsable and sends each through RegisterItem, so duplicate handling
    /// stays in one place.
    /// </summary>
    public void GetAllAIUsableItems()
    {
        if(_usableItems == null)
            _usableItems = new List<AIUsableItem>();

        _usableItems.Clear();

        if (_debug)
            Debug.Log($"AIUsableItemsManager GetAllAIUsableItems. || Items count: {_usableItems.Count}. Clearing list.");

        var monoBehaviours = FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None);

        var aiUsables = monoBehaviours.OfType<IAIUsable>().ToList();
        if (_debug)
            Debug.Log($"AIUsableItemsManager GetAllAIUsableItems. || Found {aiUsables.Count} AIUsable items.");
        foreach (var item in aiUsables)
        {
            RegisterItem(item);
        }
    }

    public void RegisterItem(IAIUsable aiUsable)
    {
        if (aiUsable == null)
            return;

        if (_usableItems == null)
            _usableItems = new List<AIUsableItem>();

        // A duplicate means the same instance with the same runtime type. Two different objects of
        // one type are both kept.
        var existingItem = _usableItems.FirstOrDefault(item => item.Type == aiUsable.GetType() && item.AIUsable == aiUsable);

        if (existingItem != null)
        {
            // An existing entry is never added twice; its reference is checked and may be replaced
            // in place.
            CheckForMissingReferenceException(existingItem, aiUsable);
            return;
        }

        _usableItems.Add(new AIUsableItem(aiUsable));
        if(_debug)
            Debug.Log($"AIUsableItem of type {aiUsable.GetType()} registered. || Items count: {_usableItems.Count}");
    }

    public void OnDestroy()
    {
        if (_usableItems == null || _usableItems.Count <= 0)
            return;

        foreach (var item in _usableItems)
        {
            item.Destroy();
        }
    }

    /// <summary>
    /// Returns the wrapped object of the first entry whose runtime type equals type exactly; a
    /// subclass or interface type does not match. Returns null when the list is empty or nothing
    /// matches.
    /// </summary>
    public IAIUsable GetItemOfType(Type type)
    {
        if (_usableItems == null || _usableItems.Count <= 0)
            return null;

        foreach (var item in _usableItems)
        {
            if (item != null && item.Type == type)
                return item.AIUsable;
        }

        return null;
    }

    public bool TryGetItemOfType(Type type, out IAIUsable usableItem)
    {
        usableItem = GetItemOfType(type);
        return usableItem != null;
    }

    public List<AIUsableItem> GetUsableItemsOfType(Type type)
    {
        // A new list is always returned, empty rather than null, so callers can read Count
        // directly.
        List<AIUsableItem> items = new List<AIUsableItem>();

        if (_usableItems == null || _usableItems.Count <= 0)
            return items;

        foreach (var item in _usableItems)
        {
            if(item.Type == type)
                items.Add(item);
        }

        return items;
    }

    /// <summary>
    /// Picks the entry nearest to targetTransform by straight-line distance. Entries whose
    /// Transform is null are skipped, and if every entry is skipped, items[0] is still returned
    /// because it seeds closestItem.
    /// </summary>
    private IAIUsable GetClosestItemOfType(Type type, Transform targetTransform)
    {
        if (targetTransform == null) 
            return null;

        if (_usableItems == null || _usableItems.Count <= 0)
            return null;

        List<AIUsableItem> items = GetUsableItemsOfType(type);

        if (items.Count == 0)
            return null;

        AIUsableItem closestItem = items[0];
        // Starting at float.MaxValue means the first entry that has a transform always wins the
        // first comparison. For example, distances of 5 and then 3 leave the 3-unit entry.
        float closestDistance = float.MaxValue;

        foreach (var item in items)
        {
            var itemTransform = item.Transform;
            if (itemTransform == null) continue;

            var distance = Vector3.Distance(itemTransform.position, targetTransform.position);

            if (distance < closestDistance)
            {
                closestItem = item;
                closestDistance = distance;
            }
        }

        return closestItem.AIUsable;
    }

    /// <summary>
    /// Probes both references by calling GetTransform and catching MissingReferenceException, which
    /// Unity raises when a destroyed object is accessed. The list slot is overwritten, keeping its
    /// position, only when the stored reference throws and the new one does not.
    /// </summary>
    private void CheckForMissingReferenceException(AIUsableItem existingItem, IAIUsable newMatchingItem)
    {
        if (_usableItems == null || _usableItems.Count <= 0)
            return;

        bool existingItemHasReferenceError = false;
        bool matchingItemHasReferenceError = false;

        try
        {
            _ = existingItem.AIUsable.GetTransform();
        }
        catch (MissingReferenceException)
        {
            existingItemHasReferenceError = true;
        }

        try
        {
            _ = newMatchingItem.GetTransform();
        }
        catch (MissingReferenceException)
        {
            matchingItemHasReferenceError = true;
        }

        if (existingItemHasReferenceError && !matchingItemHasReferenceError)
        {
            if (_debug)
                Debug.LogWarning($"Existing AIUsableItem of type {existingItem.Type} has missing reference and will be replaced.");

            int index = _usableItems.IndexOf(existingItem);
            if (index >= 0)
            {
                _usableItems[index] = new AIUsableItem(newMatchingItem);
            }
        }
        else if (existingItemHasReferenceError)
        {
            if (_debug)
                Debug.LogWarning($"Both AIUsableItems of type {existingItem.Type} have missing references.");
        }
        else
        {
            if (_debug)
                Debug.LogWarning($"Both AIUsableItems of type {existingItem.Type} have valid references - no changes made.");
        }
    }

    public bool TryGetClosestItemOfType(Type type, out IAIUsable closestItem, [CanBeNull] Transform targetTransform = null)
    {
        // The out value is cleared first so every false return leaves it defined.
        closestItem = null;
        //self can be missing
        if (targetTransform == null && _aIController == null)
            return false;

        // With no target given, the controller's Nougat transform is used. If Nougat is missing,
        // targetTransform stays null, GetClosestItemOfType returns null and the result is false.
        if (targetTransform == null)
        {
            if (_aIController?.Nougat != null)
                targetTransform = _aIController.Nougat.transform;
        }
            

        closestItem = GetClosestItemOfType(type, targetTransform);
        return closestItem != null;
    }

    public void UnregisterItem(IAIUsable usable)
    {
        if (_usableItems == null || _usableItems.Count <= 0)
            return;

        // Matches by instance only, whatever the type; only the first matching entry is removed.
        var itemToRemove = _usableItems.FirstOrDefault(item => item.AIUsable == usable);

        if (itemToRemove == null)
            return;

        _usableItems.Remove(itemToRemove);

        if (_debug)
            Debug.Log($"AIUsableItem of type {itemToRemove.GetType()} removed. || Items count: {_usableItems.Count}");
    }
}

/// <summary>
/// Type and Transform are computed from the wrapped object on every access rather than stored.
/// </summary>
public class AIUsableItem
{
    public IAIUsable AIUsable { get; private set; }
    public Type Type => AIUsable.GetType();
    public Transform Transform => AIUsable.GetTransform();

    public AIUsableItem(IAIUsable aiUsable)
    {
        AIUsable = aiUsable;
    }

    /// <summary>
    /// Releases the wrapped object; the manager's OnDestroy calls this for every entry.
    /// </summary>
    public void Destroy()
    {
        AIUsable = null;
    }
}
