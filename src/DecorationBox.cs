/*
 * Box that spawns copies of one decoration prefab under a content transform, tracks the live
 * copies, and reports, saves and restores how many remain. Initialize must come before
 * CustomStart: it sets the spawn count from save data or the maximum, and CustomStart then
 * instantiates that many. Amount is the live list count, which drops as each spawned decoration is
 * destroyed and removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorationBox : MonoBehaviour, IServiceLocatorComponent, IHasInfo, IStartable
{
    [ServiceLocatorComponent(isLocal : true)] private WarehouseManager _warehouseManager;
    [SerializeField] private DecorationInBox _itemsToSpawn;
    [SerializeField] private int _maxAmount;
    [SerializeField] private Transform _content;

    /// <summary>
    /// Spawn count only; after spawning, Amount reads the list instead.
    /// </summary>
    private int _amount;
    private List<DecorationInBox> _itemsInBox = new();

    public ServiceLocator MyServiceLocator { get; set; }
    
    public int Amount => _itemsInBox.Count;
    public bool IsEmpty => Amount <= 0;
    public bool IsFull => Amount == _maxAmount;

    public void CustomStart()
    {
        SpawnObjects();
    }

    private void SpawnObjects()
    {
        if (_itemsToSpawn == null || _content == null)
        {
            return;
        }
        
        for (int i = 0; i < _amount; i++)
        {
            DecorationInBox spawnedDecoration = Instantiate(_itemsToSpawn, _content);
            spawnedDecoration.Initialize(this);
            _itemsInBox.Add(spawnedDecoration);
        }
    }

    public bool RemoveDecorationFromBox(DecorationInBox item)
    {
        if (IsEmpty)
        {
            return false;
        }
        
        // The result of Remove is ignored, so an item not in the list still returns true.
        _itemsInBox.Remove(item);
        return true;
    }

    public void OnPickUp()
    {
        // Deactivating the content also disables each spawned decoration, whose OnDisable removes
        // its item data from the warehouse inventory.
        _content.gameObject.SetActive(false);
    }

    public void OnDrop()
    {
        _content.gameObject.SetActive(true);
    }


    public List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> result = new();

        if (IsEmpty)
        {
            AdditionalInfoFieldContent empty = new(TranslationKeys.Empty, string.Empty);
            result.Add(empty);
            return result;
        }
        
        AdditionalInfoFieldContent fieldContentAmount = new(TranslationKeys.Amount, Amount.ToString());
        result.Add(fieldContentAmount);

        return result;
    }
    
    public DecorationBoxSaveData CollectData(DecorationBoxSaveData data)
    {
        data.Amount = Amount;
        return data;
    }

    public void Initialize(DecorationBoxSaveData save)
    {
        if (save == null)
        {
            // No save data means a fresh box, filled to _maxAmount.
            _amount = _maxAmount;
            return;
        }

        _amount = save.Amount;
    }
}
