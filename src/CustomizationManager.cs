/*
 * Runs the room customization session. UI selection strings are stored, parsed into Room,
 * CustomizableObjectType, MaterialType or ShapeType values, and sent out again as change events,
 * while query methods list the rooms, objects, colors, shapes and parts the UI may offer. Each
 * chosen change goes into a shop list. The summed price of that list drives warnings and an accept
 * blocker on the registered machine view, and EndCustomization charges that sum when changes are
 * kept and then empties the list. Customizable state is saved and restored per object by GUID.
 * ShowAvailableColorsForObject must run before the shape and part queries, because it sets the
 * flags and object they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using ConsoleDebugging;
using ObbeRelLogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;
using LogType = ObbeRelLogger.LogType;

public class CustomizationManager : MonoBehaviour, IServiceLocatorComponent, ISaveable<SaveData>, IPlayAudio, ILogger
{
    #region locatorComponents

    /// <summary>
    /// Resolved by the service locator rather than assigned here; EndCustomization logs through
    /// null-conditional access, so logging is skipped when it is unset.
    /// </summary>
    [field: ServiceLocatorComponent]
    public ObbeRelLogger.Logger Logger { get; set; }
    [ServiceLocatorComponent] protected StatsManager _statsManager;

    [ServiceLocatorComponent] protected FundsManager _fundsManager;

    [ServiceLocatorComponent] protected ReputationManager _reputationManager;

    #endregion

    public ServiceLocator MyServiceLocator { get; set; }
    
    public event Action<Room, CustomizableObjectType, ShapeType> OnChangeShapeType;
    public event Action<Room, CustomizableObjectType, MaterialType> OnChangeColor;
    /// <summary>
    /// The two string arguments of the part events are the selected part id and then the chosen
    /// shape name; the color variant passes a MaterialType in second place.
    /// </summary>
    public event Action<Room, CustomizableObjectType, string, string> OnChangePartShape;
    public event Action<Room, CustomizableObjectType, string, MaterialType> OnChangePartColor;
    public event Action<bool> OnEndCustomization;
    public event Action OnStartCustomization;
    
    /// <summary>
    /// These four events are raised by the GetIndexForViewed methods just before they return
    /// _index, so a subscriber can report the current index back through a SetIndex method during
    /// the call.
    /// </summary>
    public event Action<Room, CustomizableObjectType> OnUpdateCustomizationMaterialInfo;

    public event Action<Room, CustomizableObjectType> OnUpdateCustomizationShapeInfo;

    public event Action<Room, CustomizableObjectType, string> OnUpdateCustomizationMaterialInfoForParts;

    public event Action<Room, CustomizableObjectType, string> OnUpdateCustomizationShapeInfoForParts;

    /// <summary>
    /// Rooms leave this list only through UnlockRoom; the list itself is exposed through
    /// BlockedRooms.
    /// </summary>
    [SerializeField] private List<Room> _blockedRooms;
    
    /// <summary>
    /// Fallback price table, searched by object type when AssignMeToShopList receives a price of
    /// zero or less; the first matching entry wins.
    /// </summary>
    [SerializeField] private List<CustomObjectPrice> _objectPrices;

    [HorizontalGroup("Left", 0.63f)]
    [VerticalGroup("Left/Upper")]
    [HeaderAttribute("Cameras")]
    [SerializeField] private CustomizationBrainsController _customizationBrainsController;

    [VerticalGroup("Left/Bottom")]
    [HeaderAttribute("Rooms Containers")]
    [SerializeField] private List<RoomsDatabase> _roomsDatabase;
    

    [VerticalGroup("Acheivements")]
    [SerializeField] private ActionStat _wasChangedStat;

    [SerializeField] private AudioPlayer _audioPlayerPurchase;
    [SerializeField] private AudioSource _audioSourcePurchase;
    [SerializeField] private AudioStorage _audioStoragePurchase;

    /// <summary>
    /// Selection state is kept as enum member names, and the defaults target all rooms and the Wall
    /// type. Each method that runs Enum.Parse on these throws if the stored string is null or not a
    /// member name.
    /// </summary>
    private string _currentRoom = Room.AllRooms.ToString();
    private string _currentObject = CustomizableObjectType.Wall.ToString();
    private string _currentColorObject;
    private string _currentShapeObject;
    /// <summary>
    /// Part id chosen through SwitchType.PartOfObject; the part color and shape switches and the
    /// part queries match against it, and it stays null until that case runs.
    /// </summary>
    private string _currentPartOfObject;
    private string _currentColorOfPartOfObject;
    private string _currentShapeOfPartOfObject;

    /// <summary>
    /// Set only as a side effect of ShowAvailableColorsForObject, to the last matching
    /// customizable; the part queries read its Parts.
    /// </summary>
    private Customizable _customizableObject;

    /// <summary>
    /// Also written only by ShowAvailableColorsForObject; until it runs both stay false, so
    /// SetAvailableShapes and the part queries return null.
    /// </summary>
    private bool _isCurrentObjectShapeShifter;
    private bool _hasCurrentObjectPartsToShift;

    /// <summary>
    /// Shared by all four SetIndex methods and all four GetIndexForViewed methods, so every getter
    /// returns whichever index was set last; -1 until one is set.
    /// </summary>
    private int _index = -1;

    /// <summary>
    /// Pending purchases, with at most one entry per room and object type pair as kept by
    /// AssignMeToShopList; its summed price is the session cost.
    /// </summary>
    [SerializeField] private List<CustomShopObject> _itemsToBuy = new List<CustomShopObject>();

    private CustomizationMachineView _customizationMachineView;

    /// <summary>
    /// Read by RefreshInfo to decide the reputation announcement; reset when a session ends.
    /// </summary>
    private CustomShopObject _lastAddedShopObject;
    

    /// <summary>
    /// Built afresh on each access by concatenating every database's ObjectsToCustomize in list
    /// order, so it is never null and each read repeats the work.
    /// </summary>
    private List<Customizable> _allCustomizables
    {
        get
        {
            List<Customizable> customizables = new List<Customizable>();
            foreach (var database in _roomsDatabase)
            {
                customizables.AddRange(database.ObjectsToCustomize);
            }

            return customizables;
        }
    }

    /// <summary>
    /// The cast is needed to reach the registration method defined on the ILogger interface.
    /// </summary>
    private void Start()
    {
        ((ILogger)this).TryRegisterLogger();
    }

    public void ChangeShapeObject(Room room,CustomizableObjectType objectType, ShapeType shapeType)
    {
        OnChangeShapeType?.Invoke(room, objectType, shapeType);
    }

    public void ChangeColorOfObject(Room room, CustomizableObjectType objectType, MaterialType color)
    {
        OnChangeColor?.Invoke(room, objectType, color);
    }

    /// <summary>
    /// Room and object come from the stored selection strings, not from parameters, so they must
    /// hold valid enum names.
    /// </summary>
    public void ChangePartShape(string data, string index)
    {
        OnChangePartShape?.Invoke((Room)Enum.Parse(typeof(Room), _currentRoom),(CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject), data, index);
    }

    public void ChangePartsColor(string data, MaterialType index)
    {
        OnChangePartColor?.Invoke((Room)Enum.Parse(typeof(Room), _currentRoom),(CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject), data ,index);
    }

    #region Customization Work

    /// <summary>
    /// Does nothing without a camera controller. OnStartCustomization fires only after every
    /// customizable has had SetCurrentMaterial called.
    /// </summary>
    public void StartCustomization()
    {
        if (_customizationBrainsController == null)
            return;

        if (!_customizationBrainsController.isCameraTurnOn())
            _customizationBrainsController.TurnOnCameras();

        if (_allCustomizables != null && _allCustomizables.Count > 0)
        {
            foreach (var customizable in _allCustomizables)
            {
                customizable.SetCurrentMaterial();
            }
        }

        OnStartCustomization?.Invoke();
    }

    /// <summary>
    /// Order matters: the charge and the sound are decided while _itemsToBuy still holds the
    /// session's items, and only then is the list cleared. The sound depends only on a positive
    /// total, not on saveChanges. Each UpdatePrice call here may also switch on the view's blocker
    /// and warning when the total exceeds funds.
    /// </summary>
    public void EndCustomization(bool saveChanges)
    {
        if(_customizationBrainsController == null)
        return;
        
        if (_customizationBrainsController.isCameraTurnOn())
            _customizationBrainsController.TurnOffCameras();

        // Awards the stat once per session if at least one customizable reports WasChanged.
        if(_allCustomizables?.Any(customizable => customizable.WasChanged) == true)
            _statsManager.AddStat(_wasChangedStat);
        
        if(saveChanges)
            _fundsManager.SubtractAmount(UpdatePrice());

        if (UpdatePrice() > 0)
        {
            ((IPlayAudio)this).PlayAudio(_audioPlayerPurchase, _audioSourcePurchase, _audioStoragePurchase);    
        }
        
        _itemsToBuy.Clear();

        _lastAddedShopObject = null;

        Logger?.Log(LogType.Log, "Customization Manager",this, $"The customization is ended with changes: {saveChanges}");

        OnEndCustomization?.Invoke(saveChanges);
    }

    #endregion

    #region NavControl

    /// <summary>
    /// Stores the choice for the given switch. The room and object switches move the camera, and
    /// the color and shape switches at once raise change events for the stored room and object;
    /// with the defaults unchanged a color choice targets AllRooms and Wall. Choosing a part only
    /// records it for later part color and shape switches.
    /// </summary>
    public void UpdateSelectionSwitchInfo(SwitchType switchType, string choice)
    {
        switch (switchType)
        {
            case SwitchType.Room:
            {
                _currentRoom = choice;
                _customizationBrainsController.SetCameraViewTo((Room)Enum.Parse(typeof(Room), choice));
            }
                break;
            case SwitchType.Object:
            {
                _currentObject = choice;
                _customizationBrainsController.SetCameraViewTo((CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), choice));
            }
                break;
            case SwitchType.ColorObject:
            {
                _currentColorObject = choice;
                ChangeColorOfObject((Room)Enum.Parse(typeof(Room), _currentRoom),(CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject), (MaterialType)Enum.Parse(typeof(MaterialType), _currentColorObject));
            }
                break;
            case SwitchType.ShapeObject:
            {
                _currentShapeObject = choice;
                ChangeShapeObject((Room)Enum.Parse(typeof(Room), _currentRoom),(CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject), (ShapeType)Enum.Parse(typeof(ShapeType), _currentShapeObject));
            }
                break;
            case SwitchType.PartOfObject:
            {
                _currentPartOfObject = choice;
            }
                break;
            case SwitchType.ColorOfPartOfObject:
            {
                _currentColorOfPartOfObject = choice;
                ChangePartsColor(_currentPartOfObject, (MaterialType)Enum.Parse(typeof(MaterialType), _currentColorOfPartOfObject));
            }
                break;
            case SwitchType.ShapeOfPartOfObject:
            {
                _currentShapeOfPartOfObject = choice;
                ChangePartShape(_currentPartOfObject, _currentShapeOfPartOfObject);
            }
                break;
        }
    }
    
    /// <summary>
    /// AllRooms is always the first entry; after it, each database adds its room only if it offers
    /// at least one object type, so an empty database hides its room.
    /// </summary>
    public List<string> SetAvailableRooms()
    {
        List<string> rooms = new List<string>();
        rooms.Add(Room.AllRooms.ToString());
        foreach (var database in _roomsDatabase)
        {
            if(database.GetDistinctListOfAvailableTypesObjects().Count > 0)
                rooms.Add(database.Room.ToString());
        }

        return rooms;
    }

    /// <summary>
    /// Returns null when no database's room name equals the current room; this includes the default
    /// AllRooms unless some database is assigned that room.
    /// </summary>
    public List<string> SetAvailableObjectsForRoom()
    {
        foreach (var database in _roomsDatabase)
        {
            if (database.Room.ToString() == _currentRoom)
            {
                return database.GetDistinctListOfAvailableTypesObjects()
                    .Select(o => o.ToString()).ToList();
            }
        }

        return null;
    }

    /// <summary>
    /// For each matching object this overwrites the shape-shifter flag, the parts flag and
    /// _customizableObject, so afterwards they describe the last match. The materials list is also
    /// reassigned for each object, so the result is the last object's types minus one occurrence of
    /// its current type. Any object with a null or empty container makes the whole call return
    /// null, as do a missing room or an empty match.
    /// </summary>
    public List<string> ShowAvailableColorsForObject()
    {
        List<Customizable> customizable = new List<Customizable>();

        foreach (var database in _roomsDatabase)
        {
            if (database.Room.ToString() == _currentRoom)
            {
                customizable = database.GetListOfAvailableTypesObjects(_currentObject);
                break;
            }
        }

        if (customizable.Count == 0)
            return null;

        var materials = new List<MaterialType>();

        foreach (var customizableObject in customizable)
        {
            _isCurrentObjectShapeShifter = customizableObject.Shapeshifter;
            _hasCurrentObjectPartsToShift = customizableObject.HasCustomParts;
            _customizableObject = customizableObject.GetComponent<Customizable>();

            materials = customizableObject.MaterialContainer?.GetMaterialType();

            if (materials == null || materials.Count <= 0)
            {
                return null;
                
            }

            if (materials.Contains(customizableObject.CurrentMaterialType))
            {
                materials.Remove(customizableObject.CurrentMaterialType);
            }
        }

        return materials.Select(o => o.ToString()).ToList();
    }

    /// <summary>
    /// Needs ShowAvailableColorsForObject to have flagged the current object as a shape shifter.
    /// Each shape-shifting match replaces the list, so only the last one's shapes, with duplicates
    /// removed, are returned; null when none are found.
    /// </summary>
    public List<string> SetAvailableShapes()
    {
        if (!_isCurrentObjectShapeShifter)
            return null;

        if (_currentObject == null)
            return null;

        List<Customizable> customizable = new List<Customizable>();

        foreach (var database in _roomsDatabase)
        {
            if (database.Room.ToString() == _currentRoom)
            {
               customizable = database.GetListOfAvailableTypesObjects(_currentObject);
               break;
            }
        }

        if (customizable.Count == 0)
            return null;
        
        List<ShapeType> shapes = new List<ShapeType>();
        
        foreach (var customizableObject in customizable)
        {
            if (customizableObject.Shapeshifter)
            {
                shapes = customizableObject.ModelsContainer.GetShapesType();
                    
                shapes = shapes.Distinct().ToList();
            }
        }
        
        if (shapes.Count == 0)
            return null;
        
        return shapes.Select(o => o.ToString()).ToList();
    }

    /// <summary>
    /// Lists the part ids of the object remembered by ShowAvailableColorsForObject; null unless
    /// that object had custom parts.
    /// </summary>
    public List<string> SetAvailableParts()
    {
        if (!_hasCurrentObjectPartsToShift)
            return null;

        List<string> parts = new List<string>();
        foreach (var part in _customizableObject.Parts)
        {
            parts.Add(part.ItemData.Id);
        }

        return parts;
    }

    /// <summary>
    /// Takes the material types of the part whose id equals the selected part, and a later
    /// duplicate id overrides an earlier one. Returns null if no part matches or if its storage is
    /// missing or empty.
    /// </summary>
    public List<string> SetAvailablePartsColor()
    {
        if (!_hasCurrentObjectPartsToShift)
            return null;

        List<MaterialType> materials = new List<MaterialType>();
        
        foreach (var part in _customizableObject.Parts)
        {
            if (part.ItemData.Id == _currentPartOfObject)
            {
                materials = part.MaterialStorage?.GetListOfMaterialType();
            }
        }

        if (materials == null || materials.Count <= 0)
        {
            return null;
        }

        return materials.Select(o => o.ToString()).ToList();
    }

    /// <summary>
    /// Unlike the color query, this collects names from every part with the selected id; null when
    /// none are found.
    /// </summary>
    public List<string> SetAvailablePartsShape()
    {
        if (!_hasCurrentObjectPartsToShift)
            return null;

        List<string> parts = new List<string>();
        
        foreach (var part in _customizableObject.Parts)
        {
            if (part.ItemData.Id == _currentPartOfObject)
            {
                for (int i = 0; i < part.Parts.Count; i++)
                {
                    parts.Add(part.Parts[i].name);
                }
            }
        }

        if (parts.Count == 0)
            return null;

        return parts;
    }

    #endregion

    /// <summary>
    /// List.Remove drops only the first occurrence and ignores rooms that are not blocked.
    /// </summary>
    public void UnlockRoom(Room room)
    {
        _blockedRooms.Remove(room);
    }

    /// <summary>
    /// All four SetIndex methods write the same field and differ only in name.
    /// </summary>
    public void SetIndexForMaterialType(int index)
    {
        _index = index;
    }
    
    public void SetIndexForShapeType(int index)
    {
        _index = index;
    }

    public void SetIndexForMaterialTypeForParts(int index)
    {
        _index = index;
    }

    public void SetIndexForShapeTypeForParts(int index)
    {
        _index = index;
    }

    /// <summary>
    /// Raises the update event with the current room and object first and then returns _index, so a
    /// subscriber that calls a SetIndex method during the event decides the result. The next three
    /// methods follow the same pattern, and the part variants also pass the selected part id.
    /// </summary>
    public int GetIndexForViewedMaterial()
    {
        OnUpdateCustomizationMaterialInfo?.Invoke((Room)Enum.Parse(typeof(Room), _currentRoom), (CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject));
        return _index;
    }

    public int GetIndexForViewedShape()
    {
        OnUpdateCustomizationShapeInfo?.Invoke((Room)Enum.Parse(typeof(Room), _currentRoom),(CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject));
        return _index;
    }

    public int GetIndexForViewedMaterialForParts()
    {
        OnUpdateCustomizationMaterialInfoForParts?.Invoke((Room)Enum.Parse(typeof(Room), _currentRoom), (CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject) , _currentPartOfObject);
        return _index;
    }
    
    public int GetIndexForViewedShapeForParts()
    {
        OnUpdateCustomizationShapeInfoForParts?.Invoke((Room)Enum.Parse(typeof(Room), _currentRoom), (CustomizableObjectType)Enum.Parse(typeof(CustomizableObjectType), _currentObject), _currentPartOfObject);
        return _index;
    }

    /// <summary>
    /// The view is optional: the price and reputation updates below are skipped or limited when
    /// none is registered.
    /// </summary>
    public void RegisterCustomizationMachineView(CustomizationMachineView customizationMachineView)
    {
        _customizationMachineView = customizationMachineView;
    }

    /// <summary>
    /// Builds the purchase entry for one room and object type. A non-positive price falls back to
    /// the price table, and a current style or an item already bought is always free. Example:
    /// price 0 for Wall with a table entry of 150 gives 150, or 0 if currentStyle is true. An
    /// existing entry for the same pair is updated in place, so no duplicate is added.
    /// </summary>
    public void AssignMeToShopList(Room room, CustomizableObjectType obj, int price, int reputationLevel, bool currentStyle = false, bool bought = false)
    {
        if (price <= 0)
        {
            // FirstOrDefault over ints yields 0 when the table has no entry for the type.
            price = (from customObjectPrice in _objectPrices where customObjectPrice.ObjectType == obj select customObjectPrice.Price).FirstOrDefault();
        }

        if (currentStyle || bought)
        {
            price = 0;
        }

        var addingObject = new CustomShopObject(room, obj , price , reputationLevel);

        if (_itemsToBuy != null && _itemsToBuy.Count > 0)
        {
            bool hasCustomizable = false;
            foreach (var shopObject in _itemsToBuy)
            {
                if (shopObject.ObjectType == obj && shopObject.Room == room)
                {
                    shopObject.Price = price;
                    shopObject.ReputationLevel = reputationLevel;
                    hasCustomizable = true;
                }
            }

            if (!hasCustomizable)
            {
                _itemsToBuy.Add(addingObject);
            }
        }
        else
        {
            _itemsToBuy.Add(addingObject);
        }

        // When an existing entry was updated, this refers to the new object, which was not added;
        // RefreshInfo reads only its ReputationLevel, and that matches the updated entry.
        _lastAddedShopObject = addingObject;

        // A requirement above the player's level shows the announcement and blocks accepting;
        // otherwise an announcement already on screen is hidden.
        if (_reputationManager.ReputationLevel < reputationLevel && _customizationMachineView != null)
        {
            _customizationMachineView.ShowReputationAnnouncement(true, reputationLevel);
            _customizationMachineView.ActivateAcceptBlocker(true);
            _customizationMachineView.ShowWarningPanel(true);
        }
        else if (_customizationMachineView != null && _reputationManager.ReputationLevel >= reputationLevel && _customizationMachineView.IsReputationAnnouncementShowed)
        {
            _customizationMachineView.ShowReputationAnnouncement(false, 0);
        }

        if (_customizationMachineView != null)
        {
            // Showing the total also runs UpdatePrice's funds check, and then RefreshInfo
            // reconciles the panels.
            _customizationMachineView.SetPriceText(UpdatePrice());
            RefreshInfo();
        }
    }

    /// <summary>
    /// Reconciles the view with the whole list: the warning, announcement and blocker are cleared
    /// only when the total is affordable and every item's reputation requirement is met. That first
    /// step runs even with no last item. The announcement is then set again from the last added
    /// item, and a zero total always unblocks accepting.
    /// </summary>
    public void RefreshInfo()
    {
        if (_customizationMachineView == null)
        {
            return;
        }

        if (UpdatePrice() <= _fundsManager.AvailableFunds && CheckIsCorrectReputationForAll())
        {
            if (_customizationMachineView.IsWarningShowed)
            {
                _customizationMachineView.ShowWarningPanel(false);
            }

            if (_customizationMachineView.IsReputationAnnouncementShowed)
            {
                _customizationMachineView.ShowReputationAnnouncement(false, 0);
            }

            _customizationMachineView.ActivateAcceptBlocker(false);
        }

        if (_lastAddedShopObject == null)
        {
            return;
        }

        if (_lastAddedShopObject.ReputationLevel > _reputationManager.ReputationLevel)
        {
            _customizationMachineView.ShowReputationAnnouncement(true, _lastAddedShopObject.ReputationLevel);
        }
        else
        {
            _customizationMachineView.ShowReputationAnnouncement(false, 0);
        }
        
        if(UpdatePrice() == 0)
            _customizationMachineView.ActivateAcceptBlocker(false);
    }

    /// <summary>
    /// Sums all entry prices and returns 0 for an empty list. If the sum exceeds available funds,
    /// the view's blocker and warning are switched on, so even reading CurrentObjectPrice can
    /// change the UI. Example: entries of 100 and 250 with 300 funds give 350 and block accepting.
    /// </summary>
    private int UpdatePrice()
    {
        if (_itemsToBuy == null || _itemsToBuy.Count <= 0)
            return 0;
        
        var price = 0;
        foreach (var customObj in _itemsToBuy)
        {
            price += customObj.Price;
        }

        if (price > _fundsManager.AvailableFunds && _customizationMachineView != null)
        {
            _customizationMachineView.ActivateAcceptBlocker(true);
            _customizationMachineView.ShowWarningPanel(true);
        }

        return price;
    }

    /// <summary>
    /// True for an empty list; false as soon as any item needs a higher reputation than the current
    /// level.
    /// </summary>
    private bool CheckIsCorrectReputationForAll()
    {
        foreach (var item in _itemsToBuy)
        {
            if (item.ReputationLevel > _reputationManager.ReputationLevel)
                return false;
        }

        return true;
    }

    public int CurrentObjectPrice => UpdatePrice();

    public List<Room> BlockedRooms => _blockedRooms;

    public List<CustomObjectPrice> ObjectPrices => _objectPrices;
    
    #region ISaveable
    /// <summary>
    /// Replaces the save's customizable entries with one entry per current customizable, in
    /// database order.
    /// </summary>
    public SaveData CollectData(SaveData data)
    {
        data.CustomizableSaveDatas.Clear();
        foreach (var customizable in _allCustomizables)
        {
            data.CustomizableSaveDatas.Add(customizable.CollectData());
        }
        
        return data;
    }

    /// <summary>
    /// Restores each saved entry onto the customizable with the same GUID and skips entries with no
    /// match. The customizable list is rebuilt for every lookup.
    /// </summary>
    public void Initialize(SaveData save)
    {
        if(save == null)
            return;
        
        foreach (var saveData in save.CustomizableSaveDatas)
        {
            _allCustomizables.FirstOrDefault(customizable => customizable.CustomizationGuid == saveData.Guid)?.Initialize(saveData);
        }
    }
    #endregion
    
}
