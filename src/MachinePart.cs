/*
 * Marks a part of a machine and exposes it to interaction and AI interfaces. CustomAwake looks up
 * its ItemDataContainer and registers with the AI usable items manager, and enable and disable
 * register and unregister it again. Name comes from the item data or the GameObject name. Perform
 * and Use do nothing here, and CanBeInteractedWith always allows interaction with no reasons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MachinePart : MonoBehaviour, IServiceLocatorComponent, IAwake, IInteractable, IUsableByAI<float>, IUsableByAI, IControllableByAI, IInteractableByAI, IAIUsable, IUnlockable
{
    [ServiceLocatorComponent(true, false)]
    protected AIUsableItemsManager _aiUsableItemsManager;

    private ItemDataContainer _itemDataContainer;
    private string _machinePartName;

    //Properties
    public ServiceLocator MyServiceLocator { get; set; }
    /// <summary>
    /// Reads the item data without a null check, so this requires CustomAwake to have found a
    /// container.
    /// </summary>
    public string ID => _itemDataContainer.ItemData.Id;
    public bool IsInUse { get; set; }
    public bool IsUnlocked { get; set; }
    [field: SerializeField]
    public bool IsControllableByAI { get; set; }
    [field: SerializeField]
    public bool IsUsableByAI { get; set; }
    [field: SerializeField]
    public bool IsInteractableByAI { get; set; }
    [field: SerializeField]
    public bool HasAdditionalOperations { get; set; }
    [field: SerializeField]
    public bool ClampRangeToCurrentValue { get; set; }
    [field: SerializeField]
    public List<AdditionalOperation> AdditionalOperations { get; set; }
    public ReferenceValue ValueForAI { get; set; }
    public Action OnDisconnectValue { get; set; }
    [field: SerializeField]
    public List<FailureReason> IgnoreReasons { get; set; }

    public void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, float valueToPass)
    {
        
    }

    public ItemDataContainer ItemDataContainer => _itemDataContainer;

    public string Name
    {
        get
        {
            // The first non-empty name is cached. If it is read before CustomAwake, the GameObject
            // name is kept even after item data appears.
            if (string.IsNullOrEmpty(_machinePartName))
                _machinePartName = GetName();
            return _machinePartName;
        }
    }

    //Methods
    public virtual void CustomAwake()
    {
        MyServiceLocator.TryGetServiceLocatorComponent(out _itemDataContainer, true, false);
        RegisterUsableItem();
    }

    private void OnEnable()
    {
        RegisterUsableItem();
    }

    private void OnDisable()
    {
        UnregisterUsableItem();
    }

    private void OnDestroy()
    {
        UnregisterUsableItem();
    }


    private string GetName()
    {
        if (_itemDataContainer != null)
            return _itemDataContainer.ItemData.GetItemName();
        return gameObject.name;
    }

    public void RegisterUsableItem()
    {
        if (_aiUsableItemsManager == null)
            return;
        // Registers only when the manager is present and the part is usable or controllable by AI.
        if (!IsUsableByAI && !IsControllableByAI)
            return;
        _aiUsableItemsManager.RegisterItem(this);
    }

    public void UnregisterUsableItem()
    {
        // Unregisters whenever the manager is present, whatever the AI flags.
        if (_aiUsableItemsManager == null)
            return;
        _aiUsableItemsManager.UnregisterItem(this);
    }
    
    public virtual void Use(float valueToPass)
    {
        
    }

    public virtual bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        // Always returns true with an empty reason set, so nothing blocks interaction at this
        // level.
        failureReasons = new HashSet<FailureReason>();
        return true;
    }
}
