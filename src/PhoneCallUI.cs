/*
 * Phone call window that lists waiting customers as buttons and shows the selected order's caller,
 * dialogue line and order details. InitializeWindow must run first: it stores the orders manager
 * and phone station, builds the customer buttons and selects the first generated order. While the
 * window is open it is subscribed to OnOrdersUpdate so the buttons are rebuilt when orders change,
 * and OnDeleteWindow removes that subscription. Accept, reject and back actions are passed on to
 * the PhoneStation, which changes the orders and closes the window.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhoneCallUI : MonoBehaviour, IWindow
{
    [SerializeField] 
    private TextMeshProUGUI _orderText;
    [SerializeField] 
    private TextMeshProUGUI _dialogueText;
    [SerializeField] 
    private TextMeshProUGUI _npcNameText;
    [SerializeField] 
    private Image _npcAvatar;
    [SerializeField] 
    private RectTransform _layoutTransform;
    [SerializeField] 
    private RectTransform _npsSpawnPoint;
    [SerializeField] 
    private Animator _animator;
    [SerializeField] 
    private AdditionalInfoField _additionalInfoFieldPrefab;
    [SerializeField] 
    private CustomerButton _customerButtonPrefab;

    /// <summary>
    /// Detail fields of the order currently shown. They are destroyed before the next order's
    /// fields are created, so fields never pile up.
    /// </summary>
    private List<GameObject> _spawnedObjects = new();
    /// <summary>
    /// Pairs each order with its button so that rejecting an order can destroy the matching button.
    /// </summary>
    private List<CustomerOrder> _customers = new();
    
    private Order _order;
    
    private PhoneStation _phoneStation;
    private OrdersManager _ordersManager;
    
    public WindowManager Manager { get; set; }
    public GameObject MyObject { get => gameObject; }
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; } = true;
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;
    
    public Order Order => _order;

    public void FixLayout()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutTransform);
    }

    public void InitializeWindow(OrdersManager ordersManager, PhoneStation phoneStation)
    {
        // Clears the previous call first, so a reopened window never shows stale text. When no
        // orders manager is given, the window stays blank.
        _orderText.text = string.Empty;
        _npcNameText.text = string.Empty;
        _dialogueText.text = string.Empty;
        _npcAvatar.sprite = null;
        _order = null;
        _customers.Clear();

        if (ordersManager == null) return;

        _phoneStation = phoneStation;
        
        _ordersManager = ordersManager;
        _ordersManager.OnOrdersUpdate += Refresh;
        
        GenerateCustomers();

        // Expects at least one generated order; indexing an empty list throws here.
        SetOrder(_ordersManager.GeneratedOrders[0]);
    }

    public void SetOrder(Order order)
    {
        _order = order;

        NPCInfo npcInfo = _order.NPCInfo;

        if (npcInfo == null) Debug.LogError("NPC Info for " + _order.NPCInfoName + " is null in PhoneCallUI!");
        
        _npcAvatar.sprite = npcInfo.Avatar;
        _npcNameText.text = npcInfo.Name;
        // The caller's dialogue is picked by the order's OrderDialogueID. The text stays empty
        // when the caller has no order dialogues.
        if (npcInfo.OrderDialogues is { Count: > 0 })
            _dialogueText.text = npcInfo.OrderDialogues[_order.OrderDialogueID];

        SetOrderText(_order.GetInfo(true));
    }

    public void SetOrderText(List<AdditionalInfoFieldContent> contents)
    {
        DestroySpawnedObjects();

        foreach (AdditionalInfoFieldContent content in contents)
        {
            AdditionalInfoField infoField = Instantiate(_additionalInfoFieldPrefab, _layoutTransform);
            
            infoField.Initialize(content);
            
            _spawnedObjects.Add(infoField.gameObject);
        }
        
        // The info fields are toggled on with zero duration, so they appear at once while the
        // window's Open animation plays.
        _animator.SetTrigger("Open");

        FadeActiveFields(true, 0);
        
        // Forces the layout group to resize for the newly created fields now rather than on a
        // later layout pass.
        FixLayout();
    }

    /// <summary>
    /// Rebuilds only the customer buttons; the selected order and its fields are left as they are.
    /// </summary>
    private void Refresh()
    {
        ClearCustomers();
        
        GenerateCustomers();
    }

    private void FadeActiveFields(bool toggle, float duration, float waitBefore = 0f)
    {
        foreach (GameObject obj in _spawnedObjects)
        {
            // Objects without an AdditionalInfoField component are skipped.
            if (obj.TryGetComponent(out AdditionalInfoField field))
            {
                field.Toggle(toggle, duration, waitBefore);
            }
        }
    }

    private void ClearCustomers()
    {
        foreach (CustomerOrder customer in _customers)
        {
            Destroy(customer.CustomerButton.gameObject);
        }
        _customers.Clear();
    }
    
    private void GenerateCustomers()
    {
        foreach (Order order in _ordersManager.GeneratedOrders)
        {
            CustomerButton customer = Instantiate(_customerButtonPrefab, _npsSpawnPoint);
            
            customer.Initialize(order, this);
            
            CustomerOrder customerOrder = new (order, customer);
            
            _customers.Add(customerOrder);
        }
    }

    public void DestroySpawnedObjects()
    {
        foreach (GameObject spawnedObject in _spawnedObjects)
        {
            Destroy(spawnedObject);
        }
        
        _spawnedObjects.Clear();
    }

    public void OnApplyOrder()
    {
        _phoneStation.ApplyOrder(_order);
    }
    
    public void OnDeleteWindow()
    {
        _ordersManager.OnOrdersUpdate -= Refresh;
        OnBack();
    }

    public void OnBack()
    {
        _phoneStation.StopUse();
    }

    public void OnRejectOrder()
    {
        // During the tutorial the station shows a warning and refuses. Otherwise the order's
        // button is removed, the station rejects the order, and the next generated order is shown
        // if one remains.
        if (_phoneStation.CheckIsTutorial()) return;
        
        CustomerOrder customer = _customers.FirstOrDefault(customer => customer.Order == _order);

        if (customer != null)
        {
            _customers.Remove(customer);
            Destroy(customer.CustomerButton.gameObject);
        }
        
        _phoneStation.RejectOrder(_order);
        
        if (_ordersManager.GeneratedOrders.Count > 0)
            SetOrder(_ordersManager.GeneratedOrders[0]);
    }
}

/// <summary>
/// Links an order to the button created for it in the phone window.
/// </summary>
public class CustomerOrder
{
    public Order Order;
    public CustomerButton CustomerButton;

    public CustomerOrder(Order order, CustomerButton customerButton)
    {
        Order = order;
        CustomerButton = customerButton;
    }
}
