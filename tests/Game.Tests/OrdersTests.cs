using System.IO;
using System.Linq;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OrdersTests
{
    // The phone stands 2 m right and 3 m back of the player; the delivery machine 2 m left and 6 m back.
    private static readonly string[] WalkToPhone = { "axis Move Vertical -1", "wait 0.6", "axis Move Vertical 0" };
    private static readonly string[] WalkOnToDelivery = { "axis Move Vertical -1", "wait 1.1", "axis Move Vertical 0" };
    private static readonly string[] ShipPackagedBar =
        { "look Packaged Chocolate Bar", "press Interaction", "wait 0.5", "look Delivery Machine", "press Interaction", "wait 1.5", "press Interaction" };

    private static T Find<T>() where T : Object => Object.FindObjectsOfType<T>().First();
    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name && item.activeInHierarchy);
    private static void Click(string button) => Find(button).GetComponent<Button>().onClick.Invoke();
    private static string Texts(string name) => string.Join("|", Find(name).GetComponentsInChildren<TMP_Text>().Select(text => text.text));
    private static int Count(string line) => Output.Lines.Count(item => item.Contains(line));
    private static int Reputation => Find<ReputationManager>().ReputationAmount;

    private static readonly string[] AnswerAnOrder = new[] { "wait 9.5" }.Concat(WalkToPhone).Concat(new[] { "look Phone", "press Interaction", "wait 0.2" }).ToArray();

    private static void AnswerThePhone() => InputPlayer.Play(AnswerAnOrder);

    // O1: a customer's order arrives and the phone rings; the phone shows who is calling.
    [Fact]
    public void NewOrderArrivesAndThePhoneRings()
    {
        InputPlayer.Play("wait 9.5");
        Assert.Equal(1, Count("[Notification] New order"));
        Assert.True(Find("Phone").GetComponent<Animator>().GetBool("Rings"));

        InputPlayer.Run(WalkToPhone.Concat(new[] { "look Phone", "press Interaction", "wait 0.2" }).ToArray());
        Assert.Contains("[Log] [Window Manager] Opened Phone Call Window", Output.Lines);
        Assert.Contains(Texts("npcNameText"), new[] { "Anna", "Bruno" });
    }

    // O1 mistake: no order comes while one is current, nor when the queue is full (two).
    [Fact]
    public void NoNewOrderWhileOneIsCurrentOrTheQueueIsFull()
    {
        InputPlayer.Play("wait 40");
        Assert.Equal(2, Find<OrdersManager>().GeneratedOrders.Count);
        Assert.Equal(2, Count("[Notification] New order"));

        InputPlayer.Run(WalkToPhone.Concat(new[] { "look Phone", "press Interaction", "wait 0.2" }).ToArray());
        Click("Accept Order");
        InputPlayer.Run("wait 25");
        Assert.NotNull(Find<OrdersManager>().CurrentOrder);
        Assert.Single(Find<OrdersManager>().GeneratedOrders);
        Assert.Equal(2, Count("[Orders Manager] Generated Easy order"));
    }

    // O2: accepting shows the order on the sign; the phone then refuses while it is current.
    [Fact]
    public void AcceptedOrderShowsOnTheSignAndThePhoneIsThenUnavailable()
    {
        AnswerThePhone();
        string customer = Texts("npcNameText");
        Click("Accept Order");
        InputPlayer.Run("wait 0.2");
        Assert.Contains($"[Log] [Notification] {customer}: Thank you!", Output.Lines);
        Assert.Contains("Parameters/Chocolate Type/Milk", Texts("Order Sign"));

        InputPlayer.Run("wait 12", "look Phone", "press Interaction", "wait 0.2");
        Assert.Equal(1, Count("Opened Phone Call Window"));
    }

    // O2: rejecting an order costs reputation (penalty x threshold x difficulty: -10 x 0.5 x 1).
    [Fact]
    public void RejectingAnOrderCostsReputation()
    {
        InputPlayer.Play();
        Find<ReputationManager>().ChangeReputation(50);
        InputPlayer.Run(AnswerAnOrder);
        Click("Reject Order");
        Assert.Equal(45, Reputation);
        Assert.Empty(Find<OrdersManager>().GeneratedOrders);
        Assert.Contains("No order", Texts("Order Sign"));
    }

    // O4: a packaged bar shipped for the accepted order goes up with the balloon; the zeppelin
    // collects it, funds and reputation rise by its score and the summary window opens.
    [Fact]
    public void ShippingAPackagedBarPaysForTheOrder()
    {
        AnswerThePhone();
        Click("Accept Order");
        InputPlayer.Run(WalkOnToDelivery.Concat(ShipPackagedBar).Concat(new[] { "wait 20" }).ToArray());
        Assert.Contains("[Log] [Notification] Order completed successfully", Output.Lines);
        Assert.Contains("[Log] [Window Manager] Opened Summary Window", Output.Lines);
        Assert.True(int.Parse(Texts("ratingText").TrimEnd('%', ' ')) >= 50);
        Assert.True(Find<FundsManager>().AvailableFunds > 1000);
        Assert.True(Reputation > 0);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Packaged Chocolate Bar" && item.activeInHierarchy);
    }

    // O4 mistakes: an empty machine has nothing to ship; with the hatch open shipping is
    // refused; with no accepted order the delivery fails and the machine and zeppelin are free
    // again; an unpackaged bar is not taken.
    [Fact]
    public void ShippingIsRefusedEmptyOrWithTheHatchOpenAndAnUnpackagedBarIsNotTaken()
    {
        InputPlayer.Play(WalkToPhone.Concat(WalkOnToDelivery).Concat(new[] { "look Delivery Machine", "press Interaction", "wait 0.2" }).ToArray());
        Assert.Contains("[Log] [Notification] There is no product for sale", Output.Lines);

        InputPlayer.Run("look Delivery Machine Hatch", "press Interaction", "wait 1", "look Delivery Machine", "press Interaction", "wait 0.2");
        Assert.Contains("[Log] [Notification] Close the door first", Output.Lines);

        InputPlayer.Run(new[] { "look Delivery Machine Hatch", "press Interaction", "wait 1" }.Concat(ShipPackagedBar).Concat(new[] { "wait 28" }).ToArray());
        Assert.Contains("[Log] [Notification] Order failed", Output.Lines);
        Assert.False(Find<ZeppelinManager>().OrderZeppelinIsBusy);

        InputPlayer.Run("look Unpackaged Chocolate Bar", "press Interaction", "wait 0.5", "look Delivery Machine", "press Interaction", "wait 1.5");
        Assert.Equal("Unpackaged Chocolate Bar", Find<CharacterHand>().ItemInHand.name);
    }

    // O5 and O3: reaching the first reputation level queues the critic's timed order; once
    // accepted its counter runs down and at zero the order fails, costing reputation.
    [Fact]
    public void LevelUpQueuesTheCriticsTimedOrderWhichFailsWhenTheCounterRunsOut()
    {
        InputPlayer.Play();
        Find<ReputationManager>().ChangeReputation(100);
        Assert.Equal("Critic", Find<OrdersManager>().GeneratedOrders.Single().NPCInfo.name);
        InputPlayer.Run(WalkToPhone.Concat(new[] { "look Phone", "press Interaction", "wait 0.2" }).ToArray());
        Assert.Equal("Critic", Texts("npcNameText"));
        Click("Accept Order");
        InputPlayer.Run("wait 10");
        Assert.Equal("00:20", Texts("timerText"));

        InputPlayer.Run("wait 21");
        Assert.Contains("[Log] [Notification] Order failed", Output.Lines);
        Assert.True(Reputation < 100);
        Assert.Null(Find<OrdersManager>().CurrentOrder);
    }

    private static readonly string[] OpenTheShop = { "press Inventory", "wait 1" };
    private static readonly string[] CloseTheBook = { "press Inventory", "wait 1.5" };

    private static void Buy()
    {
        Find<BookShopPage>().OnCompleteTransaction();
        InputPlayer.Run(CloseTheBook);
    }

    private static void AddToCart(string goods) =>
        Object.FindObjectsOfType<ShopItem>(true).First(item => item.GetComponentsInChildren<TMP_Text>(true).Any(text => text.text == goods))
            .transform.Find("Add To Cart").GetComponent<Button>().onClick.Invoke();

    // O6: buying from the shop takes the funds and sends the shop zeppelin; untaken, its parcel is
    // dropped at the landing spot and the zeppelin no longer carries it.
    [Fact]
    public void BuyingSendsTheShopZeppelinWithAParcel()
    {
        InputPlayer.Play(OpenTheShop);
        Click("ShopPage Bookmark");
        AddToCart("Sugar Sack");
        Assert.Equal("30 $", Texts("_finalPriceInfo"));
        Buy();
        Assert.Equal(970, Find<FundsManager>().AvailableFunds);
        Assert.Contains("[Log] [Notification] The zeppelin is on its way", Output.Lines);

        InputPlayer.Run("wait 20");
        Assert.Contains("[Log] [Notification] The zeppelin has arrived", Output.Lines);
        Assert.Equal(new Vector3(0f, 0.5f, -8f), Find("Parcel(Clone)").transform.position);
        Assert.False(EngineLoop.AllGameObjects().First(item => item.name == "Carried Parcel").activeSelf);
    }

    // O6 mistake: a cart over the funds is not bought and stays in the cart.
    [Fact]
    public void ACartOverTheFundsIsNotBought()
    {
        InputPlayer.Play(OpenTheShop);
        Click("ShopPage Bookmark");
        AddToCart("Copper Kettle");
        Find<BookShopPage>().OnCompleteTransaction();
        Assert.Equal(1000, Find<FundsManager>().AvailableFunds);
        Assert.Equal("2500 $", Texts("_finalPriceInfo"));
        Assert.Empty(Find<ShopManager>().ShopOrders);
    }

    // O7: the parcel opens in a window with a row per item; taking a row puts the item in hand.
    // With the quick bar full, the next one stays in the parcel.
    [Fact]
    public void TakingItemsOutOfTheParcelUntilTheBarIsFull()
    {
        Output.Start();
        FactoryScene.Build(scene => FactoryScene.Set(Object.FindObjectOfType<PlayerQuickAccessItemsBar>(true), "_amountOfSlots", 1));
        InputPlayer.Run(OpenTheShop);
        Click("ShopPage Bookmark");
        AddToCart("Sugar Sack");
        Find("Cart Item(Clone)").transform.Find("More").GetComponent<Button>().onClick.Invoke();
        Buy();
        InputPlayer.Run("wait 20", "axis Move Vertical -1", "wait 2.2", "axis Move Vertical 0", "look Parcel(Clone)", "press Interaction", "wait 0.2");
        Assert.Contains("[Log] [Window Manager] Opened Parcel Window", Output.Lines);
        Assert.Equal(2, Object.FindObjectsOfType<ParcelItem>().Length);

        Click("Take Item");
        InputPlayer.Run("wait 1");
        Assert.Equal("Sugar Sack(Clone)", Find<CharacterHand>().ItemInHand.name);
        Click("Take Item");
        Assert.Contains("[Log] [Notification] No space in the inventory", Output.Lines);
        Assert.Single(Object.FindObjectsOfType<ParcelItem>());
    }

    // The vending machine stands 4 m right and 7 m back; the bar is picked up on the way.
    private static readonly string[] StockTheVendingMachine =
    {
        "axis Move Vertical -1", "wait 1.7", "axis Move Vertical 0", "look Packaged Chocolate Bar", "press Interaction", "wait 0.5",
        "axis Move Horizontal 1", "axis Move Vertical -1", "wait 1", "axis Move Horizontal 0", "axis Move Vertical 0",
        "look Vending Machine Door", "press Interaction", "wait 1", "look Vending Machine", "press Interaction", "wait 1"
    };

    // O8: a bar set on the shelf gets a price on the slider (suggested 66, 50 to 82); while the
    // door stays open no customer comes; once it is closed a customer buys the bar and the funds
    // rise by its price.
    [Fact]
    public void VendingMachineSellsAPricedBarOnceTheDoorIsClosed()
    {
        InputPlayer.Play(StockTheVendingMachine);
        Assert.Equal("66 $", Texts("priceText"));
        Slider slider = Find<VendingMachineUI>().GetComponentInChildren<Slider>();
        slider.value = slider.minValue;
        Click("Confirm Price");
        Assert.Equal("50 $", Texts("Price Board"));
        InputPlayer.Run("wait 10");
        Assert.Equal(1000, Find<FundsManager>().AvailableFunds);

        InputPlayer.Run("look Vending Machine Door", "press Interaction", "wait 8");
        Assert.Equal(1050, Find<FundsManager>().AvailableFunds);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Packaged Chocolate Bar");
    }

    // The customer cycle: a customer who finds the price too high buys nothing and the next one
    // still comes.
    [Fact]
    public void CustomersKeepComingWhenOneBuysNothing()
    {
        InputPlayer.Play(StockTheVendingMachine);
        Slider slider = Find<VendingMachineUI>().GetComponentInChildren<Slider>();
        slider.value = slider.maxValue;
        Click("Confirm Price");
        InputPlayer.Run("look Vending Machine Door", "press Interaction");
        InputPlayer.Run("wait 20");
        Assert.True(Count("Generating customer") >= 3);
        Assert.Equal(1000, Find<FundsManager>().AvailableFunds);
    }

    // O9: the warehouse counts the crate stocked in it; carried out, it leaves the stock, and
    // carried back in while held it is not added.
    [Fact]
    public void WarehouseCountsItsStockButNotAHeldCrate()
    {
        InputPlayer.Play("axis Move Horizontal -1", "axis Move Vertical -1", "wait 3.8", "axis Move Horizontal 0", "axis Move Vertical 0");
        WarehouseStock stock = Find<WarehouseManager>().Inventory.Single();
        Assert.Equal(("Sugar Crate", 1), (stock.Name, stock.Amount));

        InputPlayer.Run("look Sugar Crate", "press Interaction", "wait 0.5", "axis Move Horizontal 1", "axis Move Vertical 1", "wait 1.5");
        Assert.Empty(Find<WarehouseManager>().Inventory);
        InputPlayer.Run("axis Move Horizontal -1", "axis Move Vertical -1", "wait 1.5", "axis Move Horizontal 0", "axis Move Vertical 0");
        Assert.Equal("Sugar Crate", Find<CharacterHand>().ItemInHand.name);
        Assert.Empty(Find<WarehouseManager>().Inventory);
    }

    // O10: after the clear skies, a sugar shortage begins and doubles the sugar's shop price.
    [Fact]
    public void SugarShortageDoublesTheSugarPrice()
    {
        InputPlayer.Play(new[] { "wait 31" }.Concat(OpenTheShop).ToArray());
        Assert.Equal(2, Count("[Notification] A new event has begun"));
        Assert.Equal("Sugar Shortage", Find<WorldEventsManager>().CurrentEvent.name);
        Click("ShopPage Bookmark");
        AddToCart("Sugar Sack");
        Assert.Equal("60 $", Texts("_finalPriceInfo"));
    }

    // G1 for orders: a queued order comes back from the save, even when the save holds a critic
    // level the scene no longer has.
    [Fact]
    public void QueuedOrderLoadsBackPastAnUnknownCriticLevel()
    {
        string saveFile = Path.Combine(Application.persistentDataPath, "save.json");
        try
        {
            InputPlayer.Play("wait 9.5");
            string customer = Find<OrdersManager>().GeneratedOrders.Single().NPCInfo.name;
            Find<SaveManager>().Save();

            FactoryScene.Build(scene => ((CriticOrder[])EngineLoop.GetField(scene.Root.GetComponentInChildren<OrdersManager>(true), "_criticOrders"))[0].OrderLevel = 2);
            Assert.Equal(customer, Find<OrdersManager>().GeneratedOrders.Single().NPCInfo.name);
        }
        finally
        {
            File.Delete(saveFile);
        }
    }
}
