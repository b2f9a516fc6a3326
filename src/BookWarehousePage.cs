/*
 * Shows the warehouse inventory in the book as a pooled list of item rows plus one details panel.
 * Each open reads the inventory again. An empty inventory hides all rows and the details panel;
 * otherwise the rows are refreshed and the panel shows the first stock entry. Rows get this page
 * so they can change the details view, check whether the AI upgrades are unlocked, and ask the AI
 * controller to fetch an item.
 */
using System.Collections.Generic;
using UnityEngine;

public class BookWarehousePage : BaseBookPage, IAwake
{
    [ServiceLocatorComponent] private WarehouseManager _warehouseManager;
    [ServiceLocatorComponent] private AIController _aiController;
    [ServiceLocatorComponent] private AIUpgradeManager _upgradeManager;

    [SerializeField] private Transform _warehouseContent;

    [SerializeField] private WarehouseItem _warehouseItemPrefab;
    /// <summary>
    /// A single scene instance that is reused for whichever stock is selected, not a pooled prefab.
    /// </summary>
    [SerializeField] private WarehouseItem _warehouseItemDetails;

    private List<WarehouseItem> _spawnedFields = new List<WarehouseItem>();
    /// <summary>
    /// Matches the first N entries of _spawnedFields, in order, so index i shows Inventory[i].
    /// </summary>
    private List<WarehouseItem> _activeFields = new List<WarehouseItem>();

    public void CustomAwake()
    {
    }

    public void OnDestroy()
    {
        // Destroys every child of the content container, pooled rows included.
        ClearWarehouseContent();
    }

    public override void OpenPage()
    {
        base.OpenPage();

        List<WarehouseStock> availableStock = _warehouseManager.Inventory;
        // With empty stock the rows and details of an earlier open are hidden.
        if (availableStock == null || availableStock.Count <= 0)
        {
            PoolFields(0);
            _warehouseItemDetails.gameObject.SetActive(false);
            return;
        }

        ShowInventory();
        _warehouseItemDetails.gameObject.SetActive(true);
        // After each open the details panel shows the first inventory entry, whatever was selected
        // before.
        SetItemDetails(_warehouseManager.Inventory[0]);
    }

    private void ShowInventory()
    {
        // OpenPage has already handled an empty inventory; this guard keeps a direct call from
        // resizing the pool to zero.
        if (_warehouseManager.Inventory.Count <= 0)
        {
            return;
        }

        if (_warehouseManager.Inventory.Count != _activeFields.Count)
        {
            PoolFields(_warehouseManager.Inventory.Count);
        }

        for (int i = 0; i < _warehouseManager.Inventory.Count; i++)
        {
            // Passing this page lets each row call SetItemDetails and the AI-related methods
            // below.
            _activeFields[i].Initialize(_warehouseManager.Inventory[i], this);
            _activeFields[i].gameObject.SetActive(true);
        }
    }

    private void PoolFields(int count)
    {
        // Grows the pool when needed, activates rows 0..count-1, and hides the rest walking
        // backwards; count 0 hides every row.
        if (count > _spawnedFields.Count)
        {
            SpawnFields(count);
        }

        for (int i = 0; i < count; i++)
        {
            if (!_activeFields.Contains(_spawnedFields[i]))
            {
                _activeFields.Add(_spawnedFields[i]);
                _spawnedFields[i].gameObject.SetActive(true);
            }
        }

        for (int i = _spawnedFields.Count - 1; i >= count; i--)
        {
            if (_activeFields.Contains(_spawnedFields[i]))
            {
                _activeFields.Remove(_spawnedFields[i]);
            }

            _spawnedFields[i].gameObject.SetActive(false);
        }
    }

    private void SpawnFields(int count)
    {
        // Instantiates under the content container until the pool holds exactly count rows.
        while (_spawnedFields.Count != count)
        {
            WarehouseItem eventPrefab =
                Instantiate(_warehouseItemPrefab, _warehouseContent);
            _spawnedFields.Add(eventPrefab);
        }
    }

    public void SetItemDetails(WarehouseStock warehouseStock)
    {
        _warehouseItemDetails.Initialize(warehouseStock, this);
    }

    private void ClearWarehouseContent()
    {
        foreach (Transform child in _warehouseContent)
        {
            Destroy(child.gameObject);
        }
    }

    public bool CheckAIUpgradesIsUnlocked()
    {
        // Returns false when no upgrade manager was injected; otherwise both the Movement and the
        // ItemInteraction functions must be unlocked.
        return _upgradeManager != null &&
               _upgradeManager.AreFunctionsUnlocked(false, AIFunctionType.Movement, AIFunctionType.ItemInteraction);
    }

    public void FetchItemFromWarehouse(ItemData itemData, bool fetchToPlayer = false)
    {
        _aiController.Actions.FetchItemFromWarehouse(itemData, fetchToPlayer);
    }
}
