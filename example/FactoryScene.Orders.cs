// The engine's part: the orders area (orders and the phone, shipping and zeppelins, shop and parcels, warehouse, vending machine, world events), as the scene and prefabs would set it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class FactoryScene
{
    /// <summary>
    /// Builds the orders side, then calls the five sub-builders. One AdditionalInfoField prefab is
    /// shared by the summary, the phone window, the order sign and the vending price window.
    /// BuildWorldEvents looks up the "Sugar Sack" and "Cocoa Beans Sack" items that BuildShop adds
    /// to ItemDatabase, so the shop has to be built first.
    /// </summary>
    partial void BuildOrders()
    {
        AdditionalInfoField infoFieldPrefab = UiPrefab<AdditionalInfoField>("Info Field");

        // Orders: two customers, the critic, difficulty settings, the phone and the order sign.
        // The customers take a bar rated 30%: a packed milk bar of the press, untempered and light.
        NPCInfo anna = Customer("Anna", ChocolateType.Milk, 0.3f);
        // Anna and Bruno use the same preference and threshold (0.3). The critic wants bitter
        // chocolate with a 0.8 threshold.
        NPCInfo bruno = Customer("Bruno", ChocolateType.Milk, 0.3f);
        NPCInfo critic = Customer("Critic", ChocolateType.Bitter, 0.8f);
        // Order rows are coloured by the visuals manager; added here unless another area has one.
        if (Root.GetComponentInChildren<VisualsManager>(true) == null)
            Set(Add("Visuals Manager").AddComponent<VisualsManager>(), "_colors", Activator.CreateInstance(typeof(List<>).MakeGenericType(
                typeof(VisualsManager).GetNestedType("ColorStorage", BindingFlags.NonPublic))));
        // The critic's one order is Easy, bitter, on time and has a 30 order time. The regular
        // difficulty settings below all use 60.
        Order criticPreset = new Order();
        Set(criticPreset, "_difficultyLevel", DifficultyLevel.Easy);
        Set(criticPreset, "_chocolateType", ChocolateType.Bitter);
        Set(criticPreset, "_orderOnTime", true);
        Set(criticPreset, "_orderTime", 30);

        GameObject ordersObject = Add("Orders Manager");
        var orders = ordersObject.AddComponent<OrdersManager>();
        Set(orders, "_criticNPCInfo", critic);
        // There is one critic order, at order level 1.
        Set(orders, "_criticOrders", new[] { new CriticOrder { OrderLevel = 1, Order = criticPreset } });
        Set(orders, "_criticOrderRejectValue", -20);
        Set(orders, "_criticCompleteMultiplier", 2);
        Set(orders, "_orderDifficultySettings", new List<OrderDifficultySetting>
            { Difficulty(DifficultyLevel.Easy, 0), Difficulty(DifficultyLevel.Medium, 100), Difficulty(DifficultyLevel.Hard, 100) });
        Set(orders, "MaxWeight", 100);
        // At most two orders at a time, with 5 to 9 time units between them.
        Set(orders, "_maxOrdersCount", 2);
        Set(orders, "_minTimeBetweenOrders", 5f);
        Set(orders, "_maxTimeBetweenOrders", 9f);
        Set(orders, "_customersInfo", new List<CustomerInfo> { new CustomerInfo { NPCInfo = anna }, new CustomerInfo { NPCInfo = bruno } });
        var counter = UiPrefab<OrderCounter>("Order Counter");
        Set(orders, "_orderCounterPrefab", counter);
        var summary = UiPrefab<SummaryWindow>("Summary Window");
        Set(summary, "_additionalInfoFieldPrefab", infoFieldPrefab);
        Set(orders, "_summaryWindowPrefab", summary);

        var phoneWindow = UiPrefab<PhoneCallUI>("Phone Call Window");
        Set(phoneWindow, "_additionalInfoFieldPrefab", infoFieldPrefab);
        var customerButton = UiPrefab<CustomerButton>("Customer Button");
        // The whole entry is the button: a click on the customer's name picks that order.
        customerButton.gameObject.AddComponent<Button>().onClick.AddPersistentListener(customerButton, nameof(CustomerButton.OnClick));
        Set(phoneWindow, "_customerButtonPrefab", customerButton);
        // Each window button is a new child wired to the named PhoneCallUI method.
        WindowButton(phoneWindow, "Accept Order", nameof(PhoneCallUI.OnApplyOrder));
        WindowButton(phoneWindow, "Reject Order", nameof(PhoneCallUI.OnRejectOrder));
        WindowButton(phoneWindow, "Hang Up", nameof(PhoneCallUI.OnBack));

        GameObject phone = Machine("Phone", new Vector3(2f, 0.8f, -3f), new Vector3(0.4f, 0.3f, 0.4f));
        var phoneStation = phone.AddComponent<PhoneStation>();
        Set(phoneStation, "_phoneCallPrefabUI", phoneWindow);
        Set(phoneStation, "_phoneAnimator", phone.AddComponent<Animator>());
        Set(phoneStation, "_phoneRingInvokeTime", 3f);
        var usePhone = phone.AddComponent<UseInteractiveElementAction>();
        usePhone.OnUseActions = new UnityEvent();
        usePhone.OnUseActions.AddPersistentListener(phoneStation, nameof(PhoneStation.UsePhone));
        // A null hand means an empty hand. Offer also gives the phone an interaction info and item
        // data named "Phone".
        Offer(phone, null, InteractionType.PrimaryInteraction, usePhone);

        GameObject sign = Add("Order Sign");
        sign.transform.position = new Vector3(3f, 1.8f, -3f);
        var orderSign = sign.AddComponent<OrderSign>();
        // Fill runs first and gives the sign's empty UI fields children. The info field prefab is
        // set afterwards, so the shared prefab ends up in that field whatever Fill did.
        Fill(orderSign);
        Set(orderSign, "_additionalInfoFieldPrefab", infoFieldPrefab);

        BuildShipping();
        BuildShop(infoFieldPrefab);
        BuildWarehouse();
        BuildVendingMachine(infoFieldPrefab);
        BuildWorldEvents();
    }

    /// <summary>The pricing and reputation values of the scene's funds and reputation managers.</summary>
    private void SetCalculatorValues()
    {
        // Builds one calculator value set. It gives every ChocolateType the same perType value and
        // every IngredientUseType the same perUseType value, with 0 as the list's default, and
        // adds a quantity multiplier.
        FinalProductCalculatorValues Values(float perType, float perUseType, int quantity)
        {
            var values = new FinalProductCalculatorValues();
            var byType = new EnumValueList<ChocolateType, float>(0f);
            foreach (ChocolateType type in Enum.GetValues(typeof(ChocolateType)))
                byType.Add(type, perType);
            var byUseType = new EnumValueList<IngredientUseType, float>(0f);
            foreach (IngredientUseType useType in Enum.GetValues(typeof(IngredientUseType)))
                byUseType.Add(useType, perUseType);
            Set(values, "_valueForChocolateType", byType);
            Set(values, "_valueForUseType", byUseType);
            Set(values, "_comparisonMode", FinalProductCalculationComparisonMode.TypeBased);
            Set(values, "_quantitiyMultiplier", quantity);
            return values;
        }

        // Applies to each funds and reputation manager under Root, inactive ones included, and
        // gives each its own value set. Pricing uses 50/10/2 and reputation uses 40/5/2. If none
        // exist yet, nothing is set.
        foreach (FundsManager funds in Root.GetComponentsInChildren<FundsManager>(true))
            Set(funds, "_pricingValues", Values(50f, 10f, 2));
        foreach (ReputationManager reputation in Root.GetComponentsInChildren<ReputationManager>(true))
            Set(reputation, "_reputationValues", Values(40f, 5f, 2));
    }

    private void BuildShipping()
    {
        // This runs when BuildOrders reaches BuildShipping, so the funds and reputation managers
        // must already be under Root by then.
        SetCalculatorValues();

        // Zeppelins: the order zeppelin collects the balloon, the shop zeppelin brings parcels.
        GameObject zeppelins = Add("Zeppelin Manager");
        var zeppelinManager = zeppelins.AddComponent<ZeppelinManager>();
        Set(zeppelinManager, "_flightTime", 4f);
        Set(zeppelinManager, "_timeToTakeParcel", 10f);
        Set(zeppelinManager, "_orderZeppelinPosY", 8f);
        // Point sets world positions, so the drop point, the landing and the away point sit at
        // fixed scene coordinates under the manager.
        Set(zeppelinManager, "_shopDropPoint", Point("Parcel Drop Point", new Vector3(0f, 0.5f, -8f), zeppelins));
        Set(zeppelinManager, "_zeppelinManufacturePoint", Point("Zeppelin Landing", new Vector3(0f, 3f, -8f), zeppelins));
        Set(zeppelinManager, "_zeppelinBackPoint", Point("Zeppelin Away", new Vector3(0f, 10f, -40f), zeppelins));
        // The shop zeppelin starts at (0, 6, -40) and the order zeppelin at (-2, 10, -40), the
        // same distance out as the away point (0, 10, -40).
        Set(zeppelinManager, "_shopZeppelin", Zeppelin<ShopZeppelin>("Shop Zeppelin", new Vector3(0f, 6f, -40f)));
        Set(zeppelinManager, "_orderZeppelin", Zeppelin<OrderZeppelin>("Order Zeppelin", new Vector3(-2f, 10f, -40f)));

        // Delivery machine: the shipping spot takes final products, pressing the machine ships them.
        GameObject machine = Machine("Delivery Machine", new Vector3(-2f, 0.5f, -6f), new Vector3(1f, 1f, 0.8f));
        var delivery = machine.AddComponent<DeliveryMachine>();
        // The delivery machine gets an Unlockable available from level 0, so it is there from the
        // start.
        FromStart(machine);
        var spot = machine.AddComponent<FinalProductDropItemTarget>();
        Set(spot, "_checkPackaging", true);
        Set(spot, "_canAttachMultipleItems", true);
        Set(spot, "_dropTarget", Point("Shipping Spot", new Vector3(-2f, 0.6f, -6f), machine));
        Set(delivery, "_castPoint", Point("Cast Point", new Vector3(-2f, 0.5f, -6f), machine));
        Set(delivery, "_baloonSpawnPoint", Point("Balloon Spawn", new Vector3(-2f, 1.2f, -6f), machine));
        Set(delivery, "_flapDoorLeft", Point("Flap Left", new Vector3(-2.3f, 1f, -6f), machine));
        Set(delivery, "_flapDoorRight", Point("Flap Right", new Vector3(-1.7f, 1f, -6f), machine));
        var spots = machine.AddComponent<AnimationsContainer>();
        // Reads back the transform just stored as _dropTarget, so the animation target and the
        // drop target are the same "Shipping Spot".
        Set(spots, "_targetsForAnimation", new List<TargetsForAnimation> { new TargetsForAnimation { target = EngineLoop.GetField(spot, "_dropTarget") as Transform, item = AnyItem } });
        Set(spot, "_animationsContainer", spots);
        // The bars of the press and the packaging machine ship.
        Set(spot, "_itemsAllowed", new List<ItemData> { _packedBarData, _barData });
        var sell = machine.AddComponent<SellProductsAction>();
        var dropOnSpot = machine.AddComponent<DropItemOnTargetAction>();
        // With an empty hand the player ships what is on the spot. With any item in hand the
        // player drops it onto the spot.
        Offer(machine, null, InteractionType.PrimaryInteraction, sell);
        Offer(machine, AnyItem, InteractionType.PrimaryInteraction, dropOnSpot);

        GameObject doorObject = Machine("Delivery Machine Hatch", new Vector3(-2f, 1.05f, -6f), new Vector3(0.8f, 0.1f, 0.6f), machine);
        // The hatch is a child machine with its own closed door and open/close action, and the
        // delivery machine holds its DoorInfo.
        Set(delivery, "_doorInfo", Door(doorObject));

        GameObject balloon = Prefab("Delivery Balloon");
        balloon.AddComponent<ServiceLocator>();
        var deliveryBalloon = balloon.AddComponent<DeliveryBalloon>();
        // Both points use world zero as their position.
        Set(deliveryBalloon, "_baloon", Point("Balloon", Vector3.zero, balloon));
        Set(deliveryBalloon, "_productsHolder", Point("Products Holder", Vector3.zero, balloon));
        Set(deliveryBalloon, "_baloonScale", 2f);
        Set(deliveryBalloon, "_animator", balloon.AddComponent<Animator>());
        Set(deliveryBalloon, "_audioStorage", Sound(balloon, "Balloon Inflating"));
        Set(delivery, "_deliveryBalloonPrefab", deliveryBalloon);
    }

    /// <summary>
    /// The shop sells what the item database marks buyable, on the handbook's shop page; the shop
    /// zeppelin lands at the drop point with a parcel the player opens to take the items out.
    /// </summary>
    private void BuildShop(AdditionalInfoField infoFieldPrefab)
    {
        // The shop takes its buyable goods from the same ItemDatabase the shop goods and parcel
        // are registered in.
        var shop = Add("Shop Manager").AddComponent<ShopManager>();
        var shopItem = UiPrefab<ShopItem>("Shop Item");
        WindowButton(shopItem, "Add To Cart", nameof(ShopItem.OnAddToCart));
        // The blocker is drawn over the whole row, its button included; its blocks' shades take the pointer.
        var blocker = (Blocker)EngineLoop.GetField(shopItem, "_reputationThreshold");
        // Moving it to the last sibling draws it after the row's other children, so in Unity UI it
        // sits on top of the Add To Cart button.
        BookStretched(blocker.gameObject).transform.SetAsLastSibling();
        foreach (string block in new[] { "_reputationBlock", "_eventBlock" })
            BookShade((GameObject)EngineLoop.GetField(blocker, block));
        Set(shop, "_shopItemPrefab", shopItem);
        var cartItem = UiPrefab<CartItem>("Cart Item");
        // At most 10 of one item per cart row.
        Set(cartItem, "_maxAmount", 10);
        WindowButton(cartItem, "More", nameof(CartItem.AddAmount));
        WindowButton(cartItem, "Remove", nameof(CartItem.OnRemoveFromCart));
        Set(shop, "_cartItemPrefab", cartItem);
        Set(shop, "_itemDataDatabase", ItemDatabase);

        ShopGoods("Sugar Sack", ItemShopType.Ingredient, 30);
        ShopGoods("Cocoa Beans Sack", ItemShopType.Ingredient, 50);
        ShopGoods("Copper Kettle", ItemShopType.Tool, 2500);
        // Sprinkles cost 20, and each box holds 5.
        DecorationGoods("Sprinkles", 20, 5);

        var parcelWindow = UiPrefab<ParcelFromShopUI>("Parcel Window");
        var parcelRow = UiPrefab<ParcelItem>("Parcel Row");
        WindowButton(parcelRow, "Take Item", nameof(ParcelItem.TakeItem));
        Set(parcelWindow, "_parcelItemPrefab", parcelRow);

        GameObject parcel = Prefab("Parcel");
        var parcelFromShop = parcel.AddComponent<ParcelFromShop>();
        Set(parcelFromShop, "_parcelUIPrefab", parcelWindow);
        Set(parcelFromShop, "_itemDataDatabase", ItemDatabase);
        var open = parcel.AddComponent<UseInteractiveElementAction>();
        open.OnUseActions = new UnityEvent();
        open.OnUseActions.AddPersistentListener(parcelFromShop, nameof(ParcelFromShop.OpenParcel));
        PickupAction pickup = parcel.AddComponent<PickupAction>();
        parcel.AddComponent<DropAction>();
        // The parcel's rows are saved with it, and its asset re-creates it on load.
        parcel.AddComponent<ParcelSaveService>();
        ItemData parcelData = SceneItems.Data("Parcel");
        ItemDatabase.Entries[parcelData.Guid] = parcelData;
        // An empty hand gets two entries: opening on primary and picking up on secondary. Setting
        // parcelData.Prefab ties the asset back to this prefab.
        parcelData.Prefab = SceneItems.Item(parcel, parcelData, SceneItems.Info(
            (EmptyHandData, SceneItems.Interaction(open, InteractionType.PrimaryInteraction)),
            (EmptyHandData, SceneItems.Interaction(pickup, InteractionType.SecondaryInteraction))), new Vector3(0.4f, 0.3f, 0.4f));
        Set(shop, "_parcelFromShopPrefab", parcelFromShop);
    }

    /// <summary>Buyable goods: the item asset and the pickable prefab the parcel hands out.</summary>
    private void ShopGoods(string name, ItemShopType type, int price)
    {
        // Marks the asset buyable at its price and registers it under its guid. Its prefab offers
        // the same pickup Interaction to an empty hand and to any item.
        ItemData data = SceneItems.Data(name);
        data.ShopType = type;
        data.BasePrice = price;
        data.AbleToBuy = true;
        ItemDatabase.Entries[data.Guid] = data;
        GameObject goods = Prefab(name);
        PickupAction pickup = goods.AddComponent<PickupAction>();
        goods.AddComponent<DropAction>();
        Interaction pickupInteraction = SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction);
        data.Prefab = SceneItems.Item(goods, data, SceneItems.Info((EmptyHandData, pickupInteraction), (AnyItem, pickupInteraction)), Vector3.one * 0.3f);
    }

    /// <summary>
    /// A buyable decoration, the asset the decorating editor places: the parcel hands out a box of
    /// them. Each one in the box is warehouse stock while the box is out (not hidden in the quick
    /// bar), and confirming a decorating takes them from there.
    /// </summary>
    private void DecorationGoods(string name, int price, int amount)
    {
        // The asset's Prefab ends up as the box's locator, not the piece. Buying the decoration
        // hands out a box that spawns pieces, up to the given amount.
        ItemData data = SceneItems.Data(name);
        data.ShopType = ItemShopType.Decoration;
        data.BasePrice = price;
        data.AbleToBuy = true;
        ItemDatabase.Entries[data.Guid] = data;
        GameObject piece = Prefab(name + " Piece");
        piece.AddComponent<ServiceLocator>();
        // Each piece carries the same asset as the box.
        piece.AddComponent<ItemDataContainer>().ItemData = data;
        var inBox = piece.AddComponent<DecorationInBox>();

        GameObject goods = Prefab(name + " Box");
        var locator = goods.AddComponent<ItemServiceLocator>();
        var container = goods.AddComponent<ItemDataContainer>();
        container.ItemData = data;
        Interaction pickupInteraction = SceneItems.Interaction(goods.AddComponent<PickupAction>(), InteractionType.PrimaryInteraction);
        goods.AddComponent<DropAction>();
        // The box's interaction info goes through SceneItems.WithDrop, unlike the parcel's, which
        // is passed straight to SceneItems.Item.
        Set(container, "_interactionInfo", SceneItems.WithDrop(goods, SceneItems.Info((EmptyHandData, pickupInteraction), (AnyItem, pickupInteraction))));
        goods.AddComponent<ItemInfo>();
        Set(goods.AddComponent<VisualItemService>(), "_model", goods);
        // The box's save service before the box: a new box is filled before it spawns its content.
        goods.AddComponent<DecorationBoxSaveService>();
        var box = goods.AddComponent<DecorationBox>();
        Set(box, "_itemsToSpawn", inBox);
        Set(box, "_maxAmount", amount);
        Set(box, "_content", Point("Content", Vector3.zero, goods));
        goods.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        goods.AddComponent<ItemDetectable>();
        data.Prefab = locator;
    }

    /// <summary>
    /// The warehouse area counts the items inside it; a crate of sugar is stocked there.
    /// </summary>
    private void BuildWarehouse()
    {
        GameObject area = Add("Warehouse Area");
        // The trigger is centred at (-8, 1, -8) and spans x and z from -10 to -6, and y from 0.1
        // to 1.9. The sugar crate at (-8.5, 0.2, -8.5), 0.3 tall, reaches from 0.05 to 0.35, so it
        // overlaps the trigger from the start.
        area.transform.position = new Vector3(-8f, 1f, -8f);
        area.AddComponent<ServiceLocator>();
        var trigger = area.AddComponent<BoxCollider>();
        trigger.size = new Vector3(4f, 1.8f, 4f);
        trigger.isTrigger = true;
        // The manager is a scene service: on an object of the scene's own locator.
        var warehouse = Add("Warehouse").AddComponent<WarehouseManager>();
        Set(warehouse, "_castPoint", area.transform);
        Set(warehouse, "_warehouseCollider", trigger);
        Set(warehouse, "_itemDataDatabase", ItemDatabase);
        // The area's collider component points back at the manager, which also holds the area's
        // transform and trigger.
        Set(area.AddComponent<WarehouseCollider>(), "_warehouseManager", warehouse);

        ItemData crate = SceneItems.Data("Sugar Crate");
        ItemDatabase.Entries[crate.Guid] = crate;
        Crate("Sugar Crate", new Vector3(-8.5f, 0.2f, -8.5f), crate);
    }

    /// <summary>A pickable crate that tells the warehouse whether it is held.</summary>
    private void Crate(string name, Vector3 position, ItemData data)
    {
        // A crate adds PutDownAction besides pickup and drop, and saves under its own name as a
        // fixed guid. Its Rigidbody lets it fall and rest like the mug.
        GameObject item = Add(name);
        item.transform.position = position;
        PickupAction pickup = item.AddComponent<PickupAction>();
        item.AddComponent<DropAction>();
        item.AddComponent<PutDownAction>();
        Interaction pickupInteraction = SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction);
        item.AddComponent<ItemServiceLocator>();
        ItemDataContainer container = item.AddComponent<ItemDataContainer>();
        container.ItemData = data;
        Set(container, "_interactionInfo", SceneItems.WithDrop(item, SceneItems.Info((EmptyHandData, pickupInteraction), (AnyItem, pickupInteraction))));
        item.AddComponent<ItemDetectionInfo>();
        Set(item.AddComponent<VisualItemService>(), "_model", item);
        Set(item.AddComponent<ItemSaveService>(), "_guid", name);
        item.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.4f);
        item.AddComponent<ItemDetectable>();
        item.AddComponent<Rigidbody>();
    }

    /// <summary>
    /// The vending machine: a shelf slot takes a priced chocolate bar, and with the door closed
    /// customers come by and buy.
    /// </summary>
    private void BuildVendingMachine(AdditionalInfoField infoFieldPrefab)
    {
        GameObject machine = Machine("Vending Machine", new Vector3(4f, 0.9f, -7f), new Vector3(1.2f, 1.8f, 0.8f));
        var vending = machine.AddComponent<ChocolateVendingMachine>();
        FromStart(machine);
        // The vending machine's _minMaxMultiplier is set to 0.25.
        Set(vending, "_minMaxMultiplier", 0.25f);
        var customers = machine.AddComponent<ChocolateVendingMachineCustomerController>();
        Set(customers, "_chocolateVendingMachine", vending);
        // A customer comes every 3 to 4 time units, with 1 each for packaging and the emergency
        // sell. Debug is switched on.
        Set(customers, "_shoppingInterval", new MinMaxPair<float>(3f, 4f));
        Set(customers, "_packagingTime", 1f);
        Set(customers, "_emergencySellTime", 1f);
        Set(customers, "_debug", true);
        var animation = machine.AddComponent<ChocolateVendingMachineAnimationController>();
        // The art's controller: an idle entry state and the "Sell" clip, whose last event hands the
        // sale back to the customer controller (within its one-second emergency time).
        var animator = machine.AddComponent<Animator>();
        // The clip lasts 0.8 and its event fires at 0.75, so ContinueShopping runs before the clip
        // ends.
        var sellClip = new AnimationClip { name = "Sell", length = 0.8f };
        sellClip.events = new[] { new AnimationEvent { functionName = nameof(ChocolateVendingMachineAnimationController.ContinueShopping), time = 0.75f } };
        Set(animator, "_controller", new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Idle" }, sellClip } });
        Set(animation, "_animator", animator);
        Set(animation, "_animationTriggerName", "Sell");
        Set(animation, "_chocolateVendingMachineCustomerController", customers);
        Set(customers, "_animationController", animation);
        Set(vending, "_customerController", customers);

        GameObject shelfObject = Add("Vending Shelf", machine);
        // The shelf is set to world (4, 1, -7), just above the machine's centre at (4, 0.9, -7).
        shelfObject.transform.position = new Vector3(4f, 1f, -7f);
        var shelf = shelfObject.AddComponent<ChocolateVendingMachineShelf>();
        FromStart(shelfObject);
        GameObject slot = Add("Vending Slot", shelfObject);
        var slotTarget = slot.AddComponent<FinalProductDropItemTarget>();
        Set(slotTarget, "_dropTarget", slot.transform);
        Set(slotTarget, "_priceText", Add("Price Board", slot).AddComponent<TextMeshProUGUI>());
        // The slot takes only packed bars. Its price board is a TextMeshProUGUI child of the slot.
        Set(slotTarget, "_itemsAllowed", new List<ItemData> { _packedBarData });
        var spots = slot.AddComponent<AnimationsContainer>();
        Set(spots, "_targetsForAnimation", new List<TargetsForAnimation> { new TargetsForAnimation { target = slot.transform, item = AnyItem } });
        Set(slotTarget, "_animationsContainer", spots);
        Set(shelf, "_dropTargets", new List<FinalProductDropItemTarget> { slotTarget });
        Set(vending, "_shelves", new List<ChocolateVendingMachineShelf> { shelf });
        // The machine itself is offered only to any item in hand, as a drop onto its slot. An
        // empty hand works the door instead.
        Offer(machine, AnyItem, InteractionType.PrimaryInteraction, machine.AddComponent<DropItemOnTargetAction>());

        // The body is 0.8 deep around z = -7, so its front face is at -6.6. The door, 0.1 thick
        // and centred at -6.55, spans -6.6 to -6.5 and sits flush against it.
        GameObject door = Machine("Vending Machine Door", new Vector3(4f, 0.9f, -6.55f), new Vector3(1.2f, 1.8f, 0.1f), machine);
        Set(vending, "_vendingMachineDoor", Door(door));

        var priceWindow = UiPrefab<VendingMachineUI>("Price Window");
        Set(priceWindow, "_additionalInfoFieldPrefab", infoFieldPrefab);
        WindowButton(priceWindow, "Confirm Price", nameof(VendingMachineUI.OnConfirmButton));
        WindowButton(priceWindow, "Suggested Price", nameof(VendingMachineUI.OnSuggestedPriceButton));
        Set(vending, "_selectUI", priceWindow);
    }

    /// <summary>
    /// World events: clear skies to start (listed too, so a save naming it loads back), then a
    /// sugar shortage doubling the sugar's price or a cocoa blight taking the cocoa beans out of
    /// the shop, and from the first reputation level stormy skies slowing the zeppelins.
    /// </summary>
    private void BuildWorldEvents()
    {
        var events = Add("World Events Manager").AddComponent<WorldEventsManager>();
        // Clear skies last 30 with weight 0. Every other event here has weight 100, and the storm
        // alone needs reputation level 1.
        var clear = WorldEvent<ZeppelinAnomaliesWorldEvent>("Clear Skies", 30, 0, 0);
        Set(clear, "_flyTimeMultiplier", 1f);
        var shortage = WorldEvent<ItemPriceChangeWorldEvent>("Sugar Shortage", 60, 100, 0);
        Set(shortage, "_itemsData", new[] { ItemDatabase.Entries["Sugar Sack"] });
        // The price operation's enum is a non-public nested type, so its value is made through
        // Enum.ToObject from its number.
        Set(shortage, "_priceOperation", Enum.ToObject(typeof(ItemPriceChangeWorldEvent).GetNestedType("PriceOperation", BindingFlags.NonPublic), 2));
        Set(shortage, "_priceOperationValue", 2);
        var storm = WorldEvent<ZeppelinAnomaliesWorldEvent>("Stormy Skies", 60, 100, 1);
        // The storm doubles the clear sky's flight time multiplier of 1.
        Set(storm, "_flyTimeMultiplier", 2f);
        var blight = WorldEvent<ItemAvailabilityWorldEvent>("Cocoa Blight", 60, 100, 0);
        Set(blight, "_itemsData", new[] { ItemDatabase.Entries["Cocoa Beans Sack"] });
        Set(blight, "_availability", false);
        Set(events, "_startEvent", clear);
        var worldEvents = new BaseWorldEvent[] { clear, shortage, storm, blight };
        Set(events, "_worldEvents", worldEvents);
        var newspaperPage = UiPrefab<NewspaperPage>("Newspaper Page");
        // All four events share one newspaper page prefab.
        foreach (BaseWorldEvent worldEvent in worldEvents)
            worldEvent.NewspaperPagePrefab = newspaperPage;
    }

    /// <summary>
    /// The object's name, guid and event name are all the given string, and the description is that
    /// string plus " Description". Time, weight and reputation level go into their fields.
    /// </summary>
    private static T WorldEvent<T>(string name, int time, int weight, int reputationLevel) where T : BaseWorldEvent
    {
        var worldEvent = ScriptableObject.CreateInstance<T>();
        worldEvent.name = name;
        worldEvent.Guid = name;
        worldEvent.EventName = name;
        worldEvent.EventDescription = name + " Description";
        Set(worldEvent, "_eventTime", time);
        Set(worldEvent, "_weight", weight);
        Set(worldEvent, "_reputationLevel", reputationLevel);
        return worldEvent;
    }

    // ---- helpers of this part ----

    /// <summary>The item data that stands for any item in hand.</summary>
    private static readonly ItemData AnyItem = MakeAnyItem();

    /// <summary>
    /// Built once, when the class's static fields are first initialised. It stays the same instance
    /// for every build, with name and Id "All".
    /// </summary>
    private static ItemData MakeAnyItem()
    {
        var any = ScriptableObject.CreateInstance<ItemData>();
        any.name = "All";
        any.Id = "All";
        return any;
    }

    /// <summary>
    /// The one EmptyHand instance that Offer uses whenever it is given a null hand.
    /// </summary>
    private static readonly EmptyHand EmptyHandData = ScriptableObject.CreateInstance<EmptyHand>();

    /// <summary>
    /// Each NPC is named and keyed by the given name. Its only preference is the favourite
    /// chocolate, at weight 100, and its additive, icing, filling and decoration lists are empty
    /// but not null. Its order line includes the name, and the other dialogue lines are shared.
    /// </summary>
    private static NPCInfo Customer(string name, ChocolateType favourite, float threshold)
    {
        var npc = new NPCInfo(null, name);
        npc.name = name;
        npc.Guid = name;
        Set(npc, "_orderCompletionThreshold", threshold);
        var preferences = new OrderPreferences();
        Set(preferences, "_chocolate", new List<WeightedType<ChocolateType>> { Weighted(favourite) });
        Set(preferences, "_additives", new List<WeightedType<IngredientType>>());
        Set(preferences, "_icing", new List<WeightedType<IngredientType>>());
        Set(preferences, "_filling", new List<WeightedType<IngredientType>>());
        Set(preferences, "_decoration", new List<WeightedType<FinalProductDecoration>>());
        Set(npc, "_orderPreferences", preferences);
        Set(npc, "_orderDialogues", new List<LocalizedString> { (LocalizedString)$"{name} would like some chocolate." });
        Set(npc, "_acceptDialogues", new List<LocalizedString> { (LocalizedString)"Thank you!" });
        Set(npc, "_rejectDialogues", new List<LocalizedString> { (LocalizedString)"What a pity." });
        Set(npc, "_correctOrderDialogues", new List<LocalizedString> { (LocalizedString)"Delicious!" });
        Set(npc, "_incorrectOrderDialogues", new List<LocalizedString> { (LocalizedString)"That is not what I ordered." });
        return npc;
    }

    private static WeightedType<T> Weighted<T>(T type)
    {
        var weighted = new WeightedType<T>(type);
        Set(weighted, "_weight", 100);
        return weighted;
    }

    private static OrderDifficultySetting Difficulty(DifficultyLevel level, int onTimeChance)
    {
        var setting = new OrderDifficultySetting();
        Set(setting, "_difficultyLevel", level);
        Set(setting, "_additives", new MinMaxPair<int>(0, 0));
        Set(setting, "_decorations", new MinMaxPair<int>(0, 0));
        Set(setting, "_quality", new MinMaxPair<IngredientQuality>(IngredientQuality.Basic, IngredientQuality.Basic));
        // Order time is 60 for every level; only the level and the on-time chance differ.
        Set(setting, "_onTimeChace", onTimeChance);
        Set(setting, "_orderTime", 60);
        return setting;
    }

    /// <summary>A scene object the player can look at: its own locator, a collider and item data.</summary>
    private GameObject Machine(string name, Vector3 position, Vector3 size, GameObject parent = null)
    {
        GameObject go = Add(name, parent);
        go.transform.position = position;
        go.AddComponent<ServiceLocator>();
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<ItemDetectable>();
        go.AddComponent<ItemDataContainer>();
        return go;
    }

    /// <summary>Lists an action on the object's interaction info for an item in hand (null: an empty hand).</summary>
    private static void Offer(GameObject go, ItemData inHand, InteractionType key, IAction action)
    {
        // The object must already carry an ItemDataContainer, as those from Machine and the shop
        // zeppelin do. Otherwise container is null and the next line throws.
        var container = go.GetComponent<ItemDataContainer>();
        InteractionInfo info = container.InteractionInfo;
        if (info == null)
        {
            info = ScriptableObject.CreateInstance<InteractionInfo>();
            info.name = go.name + " Interactions";
            Set(container, "_interactionInfo", info);
        }
        // The created item data is named after the object, so the phone's data has the name and Id
        // "Phone".
        if (container.ItemData == null)
        {
            container.ItemData = ScriptableObject.CreateInstance<ItemData>();
            container.ItemData.name = go.name;
            container.ItemData.Id = go.name;
        }
        var interaction = ScriptableObject.CreateInstance<Interaction>();
        interaction.InteractionKeys = new List<InteractionType> { key };
        interaction.Action = action;
        ItemData hand = inHand ?? EmptyHandData;
        // The list is created on the first offer for a hand, and later offers for the same hand
        // are appended in order.
        if (!info.Interactions.TryGetValue(hand, out List<Interaction> list))
            info.Interactions[hand] = list = new List<Interaction>();
        list.Add(interaction);
    }

    /// <summary>The object's unlockable, available from reputation level 0: the game unlocks it at the start.</summary>
    private static void FromStart(GameObject go)
    {
        // UnlockType.None at level 0, with no reward notification: the object is available from
        // the start without showing a notice.
        var unlockable = go.AddComponent<Unlockable>();
        Set(unlockable, "_unlockType", UnlockType.None);
        Set(unlockable, "_availableFromLevel", 0);
        Set(unlockable, "_showRewardNotification", false);
    }

    /// <summary>
    /// Sets the world position, not a position relative to the parent, so the point stays at the
    /// given coordinates wherever the parent is.
    /// </summary>
    private Transform Point(string name, Vector3 position, GameObject parent)
    {
        GameObject go = Add(name, parent);
        go.transform.position = position;
        return go.transform;
    }

    /// <summary>One door, closed, with its open and close action, on the given object.</summary>
    private static DoorInfo Door(GameObject go)
    {
        go.AddComponent<AudioSpaceVent>();
        var door = go.AddComponent<DoorInfo>();
        FromStart(go);
        // The door starts closed and its movement lasts 0.5.
        var settings = new DoorSettings { Opened = new ReferenceValue<bool>(false), Root = go.transform, AnimationDuration = 0.5f };
        Set(door, "_doorsSettings", new List<DoorSettings> { settings });
        var action = go.AddComponent<OpenCloseDoorAction>();
        Set(action, "_doorInfo", door);
        // DoorInfo and its action point at each other.
        Set(door, "_action", action);
        Offer(go, null, InteractionType.PrimaryInteraction, action);
        // The same action is offered both to an empty hand and to any item, so the door opens or
        // closes whatever the player holds.
        Offer(go, AnyItem, InteractionType.PrimaryInteraction, action);
        return door;
    }

    /// <summary>
    /// Both kinds get a collider, an animator and a start position. Only the shop zeppelin gets a
    /// hidden carried parcel, an ItemDataContainer and an unload action for an empty hand. The
    /// order zeppelin has no container, so Offer cannot be used on it.
    /// </summary>
    private Zeppelin Zeppelin<T>(string name, Vector3 start) where T : Zeppelin
    {
        GameObject go = Add(name);
        go.AddComponent<ServiceLocator>();
        go.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 5f);
        go.AddComponent<ItemDetectable>();
        var zeppelin = go.AddComponent<T>();
        Set(zeppelin, "_startPos", start);
        Set(zeppelin, "_animator", go.AddComponent<Animator>());
        if (zeppelin is ShopZeppelin)
        {
            GameObject parcel = Add("Carried Parcel", go);
            parcel.SetActive(false);
            Set(zeppelin, "_parcel", parcel);
            go.AddComponent<ItemDataContainer>();
            var unload = go.AddComponent<UseInteractiveElementAction>();
            unload.OnUseActions = new UnityEvent();
            // global:: is needed because this class's own Zeppelin method hides the type's name
            // inside it.
            unload.OnUseActions.AddPersistentListener(zeppelin, nameof(global::Zeppelin.UseZeppelin));
            Offer(go, null, InteractionType.PrimaryInteraction, unload);
        }
        return zeppelin;
    }

    /// <summary>An audio storage with one blank sound, for code that plays it without checking.</summary>
    private static AudioStorage Sound(GameObject go, string name)
    {
        // The clip is one sample long, mono and not streamed, at 44100 Hz. It is stored under the
        // given name in a new AudioEvent.
        var storage = go.AddComponent<AudioStorage>();
        var database = ScriptableObject.CreateInstance<AudioEvent>();
        var variant = ScriptableObject.CreateInstance<AudioEventVariant>();
        variant.name = name;
        Set(variant, "_clip", AudioClip.Create(name, 1, 1, 44100, false));
        database.Entries[name] = variant;
        Set(storage, "_audioDatabase", database);
        return storage;
    }

    /// <summary>A window or UI prefab with its labels, images, buttons and layout parts as children.</summary>
    private static T UiPrefab<T>(string name) where T : Component
    {
        // The RectTransform is added before the component and the Fill pass, so the UI object and
        // its filled children sit in a UI hierarchy.
        GameObject go = Prefab(name);
        go.AddComponent<RectTransform>();
        T component = go.AddComponent<T>();
        Fill(component);
        return component;
    }

    /// <summary>
    /// A field is filled when its type is one of these or derives from one. For example, a
    /// RectTransform field matches Transform, and a TextMeshProUGUI field matches TMP_Text.
    /// </summary>
    private static readonly Type[] FillTypes =
        { typeof(TMP_Text), typeof(Image), typeof(Button), typeof(Slider), typeof(Animator), typeof(TMP_InputField), typeof(Toggle), typeof(Transform), typeof(GameObject),
          typeof(Blocker), typeof(UIImageMipmap), typeof(UITooltipTrigger) };

    /// <summary>Gives every empty serialized field of a UI type its own child object, as the prefab would.</summary>
    private static void Fill(Component component)
    {
        // Walks from the runtime type up to, but not including, MonoBehaviour. Each level
        // contributes only its own declared fields, so no field is visited twice.
        for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Skips fields Unity would not serialize and fields that already hold an object.
                // Because existing is a UnityEngine.Object, the != check also treats a destroyed
                // object as empty.
                if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.GetValue(component) is UnityEngine.Object { } existing && existing != null)
                    continue;
                if (!FillTypes.Any(fill => fill.IsAssignableFrom(field.FieldType)))
                    continue;
                // The child is named after the field without its leading underscores, so
                // "_priceText" becomes "priceText".
                var child = new GameObject(field.Name.TrimStart('_'));
                child.transform.SetParent(component.transform, false);
                // A GameObject field takes the child itself and a Transform field its transform.
                // TMP_Text is abstract, so it is given a TextMeshProUGUI, and any other type is
                // added as a component of exactly the field's type.
                object value = field.FieldType == typeof(GameObject) ? child
                    : field.FieldType == typeof(Transform) ? child.transform
                    : field.FieldType == typeof(RectTransform) ? child.AddComponent<RectTransform>()
                    : child.AddComponent(field.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : field.FieldType);
                field.SetValue(component, value);
                // Blocker and UIImageMipmap get their own fields filled too, which is what the
                // shop row's blocker relies on.
                if (value is Blocker or UIImageMipmap)
                    Fill((Component)value);
            }
    }

    /// <summary>A button on a window prefab wired to one of the window's methods.</summary>
    private static Button WindowButton(Component window, string name, string method)
    {
        // The button is a new child of the window with no graphic of its own. Its onClick calls
        // the named method on the window through a persistent listener.
        var go = new GameObject(name);
        go.transform.SetParent(window.transform, false);
        var button = go.AddComponent<Button>();
        button.onClick.AddPersistentListener(window, method);
        return button;
    }
}
