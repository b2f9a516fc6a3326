using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

public class ShopManager : MonoBehaviour, IServiceLocatorComponent, IStartable, ISaveable<SaveData>, IPlayAudio
{
   [ServiceLocatorComponent(true, false)] private FundsManager _fundsManager;
   [ServiceLocatorComponent(true, false)] private NotificationsSystem _notificationsSystem;
   [ServiceLocatorComponent(true, false)] private PlayerManager _playerManager;
   [ServiceLocatorComponent(true, false)] private ZeppelinManager _zeppelinManager;
   [ServiceLocatorComponent(true, false)] private ReputationManager _reputationManager;
   [ServiceLocatorComponent(true, false)] private StatsManager _statsManager;
   
   [Space(10)] [SerializeField] private ShopItem _shopItemPrefab;
   [SerializeField] private CartItem _cartItemPrefab;
   
   [SerializeField] private ItemDataDatabase _itemDataDatabase;
   
   [SerializeField] private ParcelFromShop _parcelFromShopPrefab;

   [SerializeField] private ActionStat _shopAction;

   [SerializeField] private AudioPlayer _audioPlayerPurchase;
   [SerializeField] private AudioSource _audioSourcePurchase;
   [SerializeField] private AudioStorage _audioStoragePurchase;
   private TextMeshProUGUI _finalPriceInfo;
   
   private Transform _shopContentParent;
   private Transform _cartContentParent;
   private ItemShopType _shopType;

   private List<ItemToBuy> _itemsToBuy = new List<ItemToBuy>();
   private List<CartItem> _cartItems = new List<CartItem>();
   
   private List<ShopOrder> _shopOrders = new List<ShopOrder>();
   private List<ShopItem> _spawnedFields = new List<ShopItem>();
   private List<ShopItem> _activeFields = new List<ShopItem>();
   
   public ServiceLocator MyServiceLocator { get; set; }
   public List<ItemToBuy> ItemsToBuy => _itemsToBuy;
   public List<ShopOrder> ShopOrders => _shopOrders;
   
   // Computed property instead of a stored field
   public int FinalPrice
   {
      get
      {
         var totalPrice = 0;
         // The total is recomputed on every read. An empty cart gives 0.
         foreach (var cartItem in _cartItems)
         {
            totalPrice += cartItem.FinalPrice;
         }
         return totalPrice;
      }
   }

   public void CustomStart()
   {
      InitializeShop(ItemShopType.All);
      
      RefreshFinalPriceInfo();
   }

   public void SetShopContentParent(Transform shopContentParent, Transform cartContentParent, TextMeshProUGUI finalPriceInfo)
   {
      _shopContentParent = shopContentParent;
      _cartContentParent = cartContentParent;
      _finalPriceInfo = finalPriceInfo;
   }

   /// <summary>
   /// Sort order: items within the current reputation all share key -1 and come first, and
   /// higher-level items follow by required level. After that, available items come before
   /// unavailable ones, then items sort by shop type, then by name. At reputation 2, items needing
   /// 1 and 2 share the top group, then an item needing 4 comes before one needing 6.
   /// </summary>
   public void InitializeShop(List<ItemToBuy> items, string nameFilter)
   {
      // Items must be sorted when shop initializes because each time they appear in the same order
      var sortedItems = items
          .OrderBy(item => item.ItemData.ReputationLevel <= _reputationManager.ReputationLevel ? -1 : item.ItemData.ReputationLevel)
          .ThenBy(item => !item.IsAvailable)
          .ThenBy(item => item.ItemData.ShopType)
          .ThenBy(item => item.ItemData.GetItemName())
          .ToList();
      
      // If user uses a filter, list will be modified here:
      if (!string.IsNullOrEmpty(nameFilter))
      {
         // The lowercased name is compared with nameFilter as given. OnTextChange lowercases the
         // filter, so other callers must pass lowercase text.
         sortedItems = sortedItems.Where(item => item.ItemData.GetItemName().ToLower().Contains(nameFilter)).ToList();
      }

      // Fields are repooled only when the visible count changes. Otherwise the existing active
      // fields are reinitialized in place.
      if (sortedItems.Count != _activeFields.Count)
      {
         PoolFields(sortedItems.Count);
      }

      for (var i = 0; i < sortedItems.Count; i++)
      {
         var isAvailable = sortedItems[i].IsAvailable;
         var willBeRevealed = sortedItems[i].ItemData.ReputationLevel <= _reputationManager.ReputationLevel;
         
         // It's necessary to change values inside object, because actually object spawns once.
         _activeFields[i].Initialize(sortedItems[i].ItemData, sortedItems[i].Price, isAvailable, willBeRevealed);
         _activeFields[i].gameObject.SetActive(true);
      }
   }
   
   /// <summary>
   /// This method initializes shop with the field of passed type. Is being initialized at the start with Dictionary and changes during 
   /// </summary>
   /// <param name="itemType">Type of sorting filter</param>
   public void InitializeShop(ItemShopType itemType, string nameFilter = "")
   {
      _shopType = itemType;
      
      // When type equals to all, we don't need to filter anything
      if (itemType == ItemShopType.All)
      {
         InitializeShop(_itemsToBuy, nameFilter);
         return;
      }
      
      // Filtering of current list:
      var itemsToBuy = _itemsToBuy
          .Where(item => item.ItemData.ShopType == itemType)
          .ToList();
      
      InitializeShop(itemsToBuy, nameFilter);
   }
   
   /// <summary>
   /// This method sets given filter in place and calls InitializeShop by current shop type. Is being called by text field on shop.
   /// </summary>
   public void OnTextChange(string nameFilter)
   {
      InitializeShop(_shopType, nameFilter.ToLower());
   }

   /// <summary>
   /// Implementation of pooling.
   /// </summary>
   private void PoolFields(int count)
   {
      // We need to spawn additional fields in case that we don't have enough
      if (count > _spawnedFields.Count) SpawnFields(count);
      
      for (var i = 0; i < count; i++)
      {
         if (!_activeFields.Contains(_spawnedFields[i]))
         {
            _activeFields.Add(_spawnedFields[i]);
            _spawnedFields[i].gameObject.SetActive(true);
         }
      }
         
      for (var i = _spawnedFields.Count - 1; i >= count; i--)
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
      // This is only called when count exceeds the spawned total, so the loop grows the pool to
      // exactly count and ends.
      while (_spawnedFields.Count != count)
      {
         var spawnedFields = Instantiate(_shopItemPrefab, _shopContentParent);
         MyServiceLocator.ConnectObject(spawnedFields.transform);
         
         _spawnedFields.Add(spawnedFields);
      }
   }

   private void ClearShop()
   {
      foreach (var item in _shopContentParent.GetComponentsInChildren<ShopItem>())
      {
         Destroy(item.gameObject);
      }
   }

   /// <summary>
   /// Adds items to cart. Checks passed itemData to already existing in a cart, to increase amount of it instead of spawning new one. IMPORTANT! CartItem is need for items that are previous parameters (item and has a price
   /// to buy) and new parameters (itemData and amount). So the amount of items can be calculated by CarItem.Amount, but the current price, when it's increased by the amount of the items, can be calculated too because CartItem contains the base price
   /// of the item, that is passed in the concrete moment from the shop.
   /// </summary>
   public void AddToCart(ItemData itemData, int price)
   {
      // A repeat ItemData only raises the amount. The price passed on later calls is ignored, and
      // the first price stays.
      var cartItem = _cartItems.FirstOrDefault(item => item.ItemData == itemData);

      if (cartItem != null)
      {
         cartItem.AddAmount();
         return;
      }
      // This case we need to create a new cartItem field
      else
      {
         // Instantiate and initialize the cart item
         cartItem = Instantiate(_cartItemPrefab, _cartContentParent);
         MyServiceLocator.ConnectObject(cartItem.transform);
         cartItem.Initialize(itemData, price);
         
         // Add it to the cart
         _cartItems.Add(cartItem);
      }

      RefreshFinalPriceInfo();
   }

   public void RemoveFromCart(CartItem cartItemToRemove)
   {
      var cartItem = _cartItems.FirstOrDefault(item => item == cartItemToRemove);

      // In case if somehow method caller doesn't exist
      if (cartItem == null) return;

      _cartItems.Remove(cartItem);
      Destroy(cartItem.gameObject);
      
      RefreshFinalPriceInfo();
   }

   public void RefreshFinalPriceInfo()
   {
      // Display the total price
      _finalPriceInfo.text = $"{FinalPrice} {_fundsManager.Currency}";
   }

   /// <summary>
   /// This method can be called by button. If player has enough money for purchase, all items from current cart will be taken out, and zeppelin parcel will be spawned
   /// </summary>
   public void CompleteTransaction()
   {
      // An empty cart or insufficient funds does nothing, and the cart is kept.
      if (_cartItems.Count <= 0) return;
      if (!_fundsManager.CanBePurchased(FinalPrice)) return;
      
      // Order items are built before ClearCartContent destroys the cart items they read from.
      var orderItems = new List<OrderItem>();
      
      // Creation of transfer packet:
      foreach (var cartItem in _cartItems)
      {
         var orderItem = new OrderItem();
         orderItem.Initialize(cartItem.ItemData, cartItem.Amount);
         orderItems.Add(orderItem);
      }

      // Subtracting funds
      _fundsManager.SubtractAmount(FinalPrice);

      // Funds are subtracted before clearing, because clearing makes FinalPrice 0.
      ClearCartContent();

      AddShopStat(orderItems);
      
      CompleteTransaction(orderItems);
      
      _notificationsSystem.SendSideNotification(TranslationKeys.ZeppelinIsOnWay);
   }
   
   private void AddShopStat(List<OrderItem> orderItems)
   {
      if (_shopAction == null) return;
      
      OrderItemsActionStatData data = new(orderItems);
      _statsManager.AddStat(_shopAction, data);
   }

   public void CompleteTransaction(List<OrderItem> orderItems)
   {
      // Transactions with the same delivery time can be not precise in DeliveryTime aspect (if this one becomes actual)
      ShopOrder shopOrder = new ShopOrder();
      shopOrder.SetOrder(orderItems);
      
      // Add order to the list and wait for zeppelin to take it
      _shopOrders.Add(shopOrder);

      ((IPlayAudio)this).PlayAudio(_audioPlayerPurchase, _audioSourcePurchase, _audioStoragePurchase);
      
      // If zeppelin is busy, it will start delivery when it is free
      if (_zeppelinManager.ShopZeppelinIsBusy) return;
      // A busy zeppelin is not sent again. Orders queued in _shopOrders wait for a later trip.
      _zeppelinManager.ShopZeppelinGoToManufacture();
   }
   
   /// <summary>
   /// Event method that must be call when zeppelin reaches target spawn point.
   /// </summary>
   public void SpawnParcel(bool tryPickup = true)
   {
      // Orders are delivered first in, first out, and each call delivers only the oldest one.
      if (_shopOrders.Count > 0)
      {
         SpawnParcel(_shopOrders[0].OrderItems, tryPickup);
      }
   }
   
   private void SpawnParcel(List<OrderItem> orderItems, bool tryPickup)
   {
      // Can't spawn earlier than zeppelin does
      if (!_zeppelinManager.ParcelIsReadyToTake) return;
      
      _zeppelinManager.StopParcelCount();

      // Default logic: Parent to null and no rotation
      ParcelFromShop parcel =
          Instantiate(_parcelFromShopPrefab, _zeppelinManager.ShopDropPoint.position, Quaternion.identity);
      SceneServiceLocator.Instance.ConnectObject(parcel.transform);

      // Initialize parcel for the items
      parcel.InitializeParcel(orderItems);

      // It's better to hold the parcel in case of empty inventory space
      if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent<PickingUpItemControllerForPlayer>(out var playerPickingUpItemController)
          && tryPickup
          && playerPickingUpItemController.QuickAccessItemBar.IsAnySlotEmpty() 
          && parcel.MyServiceLocator.TryGetServiceLocatorComponent<PickupAction>(out var action))
      {
         // The parcel is picked up only when requested and a quick-access slot is empty. Otherwise
         // it stays at the drop point.
         action.Perform(_playerManager.LocalPlayer, parcel.MyServiceLocator, MyServiceLocator);
      }
      
      // These flags are cleared before the zeppelin returns, so the same parcel cannot be spawned
      // twice.
      _zeppelinManager.ParcelIsReadyToTake = false;
      _zeppelinManager.ParcelIsTaken = true;
      
      // The oldest order is removed only after its parcel exists.
      _shopOrders.Remove(_shopOrders[0]);

      _zeppelinManager.ShopZeppelinGoBack();
   }
   
   public void ClearCartContent()
   {
      // Every child under the cart parent is destroyed, not only tracked cart items.
      foreach (Transform element in _cartContentParent) Destroy(element.gameObject);
         
      _cartItems.Clear();
      RefreshFinalPriceInfo();
   }

   public SaveData CollectData(SaveData data)
   {
      // The live list is stored, not a copy.
      data.ShopOrders = _shopOrders;

      return data;
   }

   public void Initialize(SaveData save)
   {
      // Only entries flagged AbleToBuy enter the shop, and each one starts at its base price.
      var itemData = _itemDataDatabase.Entries.Values.Where(item => item.AbleToBuy).ToArray();
      
      // With no buyable items, the method returns before the zeppelin manager is initialized or
      // saved orders are loaded.
      if (itemData.Length == 0) return;

      foreach (var entryData in itemData)
      {
         if (entryData == null) continue;

         var itemToBuy = new ItemToBuy();

         itemToBuy.ItemData = entryData;
         itemToBuy.Price = entryData.BasePrice;

         _itemsToBuy.Add(itemToBuy);
      }
      
      // Initialize save data with no value
      if (save is null)
      {
         _shopOrders = new List<ShopOrder>();
         _zeppelinManager.Initialize();
         return;
      }
      
      _shopOrders = save.ShopOrders;
      _zeppelinManager.Initialize();
      
      // Orders pending in the save restart the delivery trip on load.
      if (_shopOrders.Count > 0)
      {
         _zeppelinManager.ShopZeppelinGoToManufacture();
      }
   }
}
