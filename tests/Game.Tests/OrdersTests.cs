using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class OrdersTests
{
    // The phone stands 2 m right and 3 m back of the player.
    private static readonly string[] WalkToPhone = { "axis Move Vertical -1", "wait 0.6", "axis Move Vertical 0" };
    // Carries the first pressed bar (the packed one while it lies on the packing area, then the
    // unpackaged one left on the press's form) to the delivery machine and ships.
    private static readonly string[] ShipABar =
        Making.Use("Pressed Bar(Clone)").Concat(Making.Use("Delivery Machine")).Concat(new[] { "wait 1.3", "press Interaction" }).ToArray();
    private static readonly string[] AnswerThePhone = WalkToPhone.Concat(new[] { "look Phone", "press Interaction", "wait 0.2" }).ToArray();
    private static readonly string[] AnswerAnOrder = new[] { "wait 9.5" }.Concat(AnswerThePhone).ToArray();

    private static T Find<T>() where T : Object => Object.FindObjectsOfType<T>().First();
    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name && item.activeInHierarchy);
    private static string Texts(string name) => string.Join("|", Find(name).GetComponentsInChildren<TMP_Text>().Select(text => text.text));
    private static int Count(string line) => Output.Lines.Count(item => item.Contains(line));
    private static int Reputation => Find<ReputationManager>().ReputationAmount;

    // O1: a customer's order arrives and the phone rings; the phone shows who is calling and the
    // order's weight, its chocolate weighed from the recipe (it showed 0g).
    [Fact]
    public void NewOrderArrivesAndThePhoneRings()
    {
        InputPlayer.Play("wait 9.5");
        Assert.Equal(1, Count("[Notification] New order"));
        Assert.True(Find("Phone").GetComponent<Animator>().GetBool("Rings"));

        InputPlayer.Run(AnswerThePhone);
        Assert.Contains("[Log] [Window Manager] Opened Phone Call Window", Output.Lines);
        Assert.Contains(Texts("npcNameText"), new[] { "Anna", "Bruno" });
        Assert.Contains("Total weight|100g", Texts("Phone Call Window(Clone)"));
        Assert.Equal(0, Count("There's no chocolate inside order"));
    }

    // O1 mistake: no order comes while one is current, nor when the queue is full (two).
    [Fact]
    public void NoNewOrderWhileOneIsCurrentOrTheQueueIsFull()
    {
        InputPlayer.Play("wait 40");
        Assert.Equal(2, Find<OrdersManager>().GeneratedOrders.Count);
        Assert.Equal(2, Count("[Notification] New order"));

        InputPlayer.Run(AnswerThePhone.Concat(new[] { "click Accept Order", "wait 25" }).ToArray());
        Assert.NotNull(Find<OrdersManager>().CurrentOrder);
        Assert.Single(Find<OrdersManager>().GeneratedOrders);
        Assert.Equal(2, Count("[Orders Manager] Generated Easy order"));
    }

    // O2: with two orders waiting (Bruno's shown first), a click on Anna's name in the list shows
    // hers; accepting shows it on the sign; the phone then refuses while it is current.
    [Fact]
    public void AcceptedOrderShowsOnTheSignAndThePhoneIsThenUnavailable()
    {
        InputPlayer.Play(new[] { "wait 20" }.Concat(AnswerThePhone).ToArray());
        Assert.Equal("Bruno", Texts("npcNameText"));
        InputPlayer.Run("click Anna");
        Assert.Equal("Anna", Texts("npcNameText"));
        InputPlayer.Run("click Accept Order", "wait 0.2");
        Assert.Contains("[Log] [Notification] Anna: Thank you!", Output.Lines);
        Assert.Contains("Parameters/Chocolate Type/Milk", Texts("Order Sign"));

        InputPlayer.Run("wait 12", "look Phone", "press Interaction", "wait 0.2");
        Assert.Equal(1, Count("Opened Phone Call Window"));
    }

    // O2: rejecting an order costs reputation (penalty x threshold x difficulty: -10 x 0.3 x 1).
    [Fact]
    public void RejectingAnOrderCostsReputation()
    {
        InputPlayer.Play(Enumerable.Repeat("click Reputation/10", 5).Concat(AnswerAnOrder).Concat(new[] { "click Reject Order" }).ToArray());
        Assert.Equal(47, Reputation);
        Assert.Empty(Find<OrdersManager>().GeneratedOrders);
        Assert.Contains("No order", Texts("Order Sign"));
    }

    // O4: a bar made and packed, shipped for the accepted order, goes up with the balloon; the
    // zeppelin collects it, funds and reputation rise by its score and the summary window opens.
    [Fact]
    public void ShippingAPackagedBarPaysForTheOrder()
    {
        InputPlayer.Play(Making.PackABar.Concat(Making.Use("Phone")).Append("click Accept Order").Concat(ShipABar).Append("wait 20").ToArray());
        Assert.Contains("[Log] [Notification] Order completed successfully", Output.Lines);
        Assert.Contains("[Log] [Window Manager] Opened Summary Window", Output.Lines);
        Assert.Equal("30 %", Texts("ratingText"));
        Assert.True(Find<FundsManager>().AvailableFunds > 1000);
        Assert.True(Reputation > 0);
        Assert.DoesNotContain(Object.FindObjectsOfType<FinalProduct>(), bar => bar.IsPackaged);
    }

    // O4 mistakes: an empty machine has nothing to ship; with the hatch open shipping is
    // refused; with no accepted order the delivery fails and the machine and zeppelin are free
    // again; an unpackaged bar is not taken.
    [Fact]
    public void ShippingIsRefusedEmptyOrWithTheHatchOpenAndAnUnpackagedBarIsNotTaken()
    {
        InputPlayer.Play(Making.PackABar.Concat(Making.Use("Delivery Machine")).ToArray());
        Assert.Contains("[Log] [Notification] There is no product for sale", Output.Lines);

        InputPlayer.Run("look Delivery Machine Hatch", "press Interaction", "wait 1", "look Delivery Machine", "press Interaction", "wait 0.2");
        Assert.Contains("[Log] [Notification] Close the door first", Output.Lines);

        InputPlayer.Run(new[] { "look Delivery Machine Hatch", "press Interaction", "wait 1" }.Concat(ShipABar).Append("wait 28").ToArray());
        Assert.Contains("[Log] [Notification] Order failed", Output.Lines);
        Assert.False(Find<ZeppelinManager>().OrderZeppelinIsBusy);

        InputPlayer.Run(Making.Use("Pressed Bar(Clone)").Concat(Making.Use("Delivery Machine")).Append("wait 1.3").ToArray());
        Assert.Equal("Pressed Bar(Clone)", Find<CharacterHand>().ItemInHand?.name);
    }

    // O5 and O3: reaching the first reputation level queues the critic's timed order; once
    // accepted its counter runs down and at zero the order fails, costing reputation, and the
    // critic calls again with the same order (it was never queued again).
    [Fact]
    public void LevelUpQueuesTheCriticsTimedOrderWhichFailsWhenTheCounterRunsOutAndComesAgain()
    {
        InputPlayer.Play(new[] { "click Reputation/100" }.Concat(AnswerThePhone).ToArray());
        Assert.Equal("Critic", Texts("npcNameText"));
        InputPlayer.Run("click Accept Order", "wait 9.95");
        Assert.Equal("00:20", Texts("timerText"));

        InputPlayer.Run("wait 21");
        Assert.Contains("[Log] [Notification] Order failed", Output.Lines);
        Assert.True(Reputation < 100);
        Assert.Null(Find<OrdersManager>().CurrentOrder);
        Assert.Equal("Critic", Find<OrdersManager>().GeneratedOrders.Single().NPCInfo.name);
    }

    // The shop page: the book opens on it; the search field narrows the list to the goods.
    private static string[] AddToCart(string goods) =>
        new[] { "press Inventory", "wait 1", "click ShopPage Bookmark", $"type _inputField {goods}", "click Add To Cart" };

    // O6: buying sugar and the decorating editor's sprinkles takes the funds and sends the shop
    // zeppelin; untaken, its parcel is dropped at the landing spot. Unpacked (the sugar stays in
    // hand, the box goes to the second slot), the box's five sprinkles are warehouse stock only
    // once the box is in hand, not while it is hidden in the quick bar.
    [Fact]
    public void BuyingSendsTheShopZeppelinWithAParcel()
    {
        InputPlayer.Play(AddToCart("sugar").Concat(new[] { "type _inputField sprinkles", "click Add To Cart" }).ToArray());
        Assert.Equal("50 $", Texts("_finalPriceInfo"));
        InputPlayer.Run("click Buy", "press Inventory", "wait 1.5");
        Assert.Equal(950, Find<FundsManager>().AvailableFunds);
        Assert.Contains("[Log] [Notification] The zeppelin is on its way", Output.Lines);

        InputPlayer.Run("wait 20");
        Assert.Contains("[Log] [Notification] The zeppelin has arrived", Output.Lines);
        Assert.Equal(new Vector3(0f, 0.5f, -8f), Find("Parcel(Clone)").transform.position);

        InputPlayer.Run("axis Move Vertical -1", "wait 2.2", "axis Move Vertical 0", "look Parcel(Clone)", "press Interaction", "wait 0.2",
            "click Take Item", "wait 0.5", "click Take Item", "wait 0.5");
        Assert.Equal(0, Find<WarehouseManager>().Inventory.Count(stock => stock.ItemData.Id == "Sprinkles"));
        InputPlayer.Run("press Item Two", "wait 0.1");
        Assert.Equal("Sprinkles Box(Clone)", Find<CharacterHand>().ItemInHand.name);
        Assert.Equal(5, Find<WarehouseManager>().Inventory.Single(stock => stock.ItemData.Id == "Sprinkles").Amount);
    }

    // O6 mistake: a cart over the funds is not bought and stays in the cart.
    [Fact]
    public void ACartOverTheFundsIsNotBought()
    {
        InputPlayer.Play(AddToCart("kettle").Concat(new[] { "click Buy" }).ToArray());
        Assert.Equal(1000, Find<FundsManager>().AvailableFunds);
        Assert.Equal("2500 $", Texts("_finalPriceInfo"));
        Assert.Empty(Find<ShopManager>().ShopOrders);
    }

    // O7: the parcel opens in a window with a row per item; taking a row puts the item in the
    // quick bar. With the bar's nine slots full, the tenth stays in the parcel.
    [Fact]
    public void TakingItemsOutOfTheParcelUntilTheBarIsFull()
    {
        InputPlayer.Play(AddToCart("sugar").Concat(Enumerable.Repeat("click More", 9)).Concat(new[] { "click Buy", "press Inventory", "wait 1.5",
            "wait 20", "axis Move Vertical -1", "wait 2.2", "axis Move Vertical 0", "look Parcel(Clone)", "press Interaction", "wait 0.2" }).ToArray());
        Assert.Contains("[Log] [Window Manager] Opened Parcel Window", Output.Lines);
        Assert.Equal(10, Object.FindObjectsOfType<ParcelItem>().Length);

        // The parcel takes a row every half second.
        InputPlayer.Run(Enumerable.Repeat(new[] { "click Take Item", "wait 0.5" }, 9).SelectMany(lines => lines).ToArray());
        Assert.Equal("Sugar Sack(Clone)", Find<CharacterHand>().ItemInHand.name);
        InputPlayer.Run("click Take Item");
        Assert.Contains("[Log] [Notification] No space in the inventory", Output.Lines);
        Assert.Single(Object.FindObjectsOfType<ParcelItem>());
    }

    // O7 and G1: a parcel not yet opened is saved with its rows; the next start re-creates it and
    // its sugar can still be taken.
    [Fact]
    public void AnUnopenedParcelComesBackAfterARestart()
    {
        string saveFile = System.IO.Path.Combine(Application.persistentDataPath, "save.json");
        try
        {
            InputPlayer.Play(AddToCart("sugar").Concat(new[] { "click Buy", "press Inventory", "wait 22", "quit" }).ToArray());
            InputPlayer.Play("wait 0.5", "axis Move Vertical -1", "wait 2.2", "axis Move Vertical 0", "look Parcel(Clone)", "press Interaction", "wait 0.2", "click Take Item", "wait 0.5");
            Assert.Equal("Sugar Sack(Clone)", Find<CharacterHand>().ItemInHand.name);
        }
        finally
        {
            System.IO.File.Delete(saveFile);
        }
    }

    // A bar is made and packed, then carried to the vending machine and set on its shelf.
    private static readonly string[] StockTheVendingMachine = Making.PackABar.Concat(Making.Use("Pressed Bar(Clone)"))
        .Concat(new[] { "walk Vending Machine Door", "look Vending Machine Door", "press Interaction", "wait 1", "look Vending Machine", "press Interaction", "wait 1" }).ToArray();

    // O8: a bar set on the shelf gets a price on the slider (suggested 66, 50 to 82); while the
    // door stays open no customer comes; once it is closed a customer buys the bar and, when the
    // machine's Sell animation ends (not its emergency timer), the funds rise by its price.
    [Fact]
    public void VendingMachineSellsAPricedBarOnceTheDoorIsClosed()
    {
        InputPlayer.Play(StockTheVendingMachine);
        Assert.Equal("66 $", Texts("priceText"));
        InputPlayer.Run("set slider 50", "click Confirm Price");
        Assert.Equal("50 $", Texts("Price Board"));
        InputPlayer.Run("wait 10");
        Assert.Equal(1000, Find<FundsManager>().AvailableFunds);

        InputPlayer.Run("look Vending Machine Door", "press Interaction", "wait 8");
        Assert.Equal(1050, Find<FundsManager>().AvailableFunds);
        Assert.Contains("[Log] Chocolate Vending Machine || Selling ended", Output.Lines);
        Assert.Equal(0, Count("Emergency Sell"));
        Assert.DoesNotContain(Object.FindObjectsOfType<FinalProduct>(), bar => bar.IsPackaged);
    }

    // The customer cycle: a customer who finds the price too high buys nothing, and the next one
    // still comes after the next wait, with the door left closed.
    [Fact]
    public void NextCustomerComesAfterTheNextWaitWhenOneBuysNothing()
    {
        InputPlayer.Play(StockTheVendingMachine.Concat(new[] { "set slider 82", "click Confirm Price", "look Vending Machine Door", "press Interaction", "wait 9" }).ToArray());
        Assert.True(Count("Generating customer") >= 2);
        Assert.Equal(1000, Find<FundsManager>().AvailableFunds);
    }

    // O9: the warehouse counts the crate stocked in it and the book's warehouse page shows it;
    // carried out, it leaves the stock and the page, and carried back in while held it is not added.
    [Fact]
    public void WarehouseCountsItsStockButNotAHeldCrate()
    {
        InputPlayer.Play("axis Move Horizontal -1", "axis Move Vertical -1", "wait 3.8", "axis Move Horizontal 0", "axis Move Vertical 0",
            "press Inventory", "wait 1", "click WarehousePage Bookmark", "click Show Details");
        Assert.Equal("Sugar Crate|1", Texts("Warehouse Item(Clone)"));
        Assert.Equal("Sugar Crate|1", Texts("Item Details"));

        InputPlayer.Run("press Inventory", "wait 1.5", "look Sugar Crate", "press Interaction", "wait 0.5", "axis Move Horizontal 1", "axis Move Vertical 1", "wait 1.5",
            "axis Move Horizontal 0", "axis Move Vertical 0", "press Inventory", "wait 1", "click WarehousePage Bookmark");
        Assert.Empty(Find<WarehouseManager>().Inventory);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.activeInHierarchy && item.name is "Warehouse Item(Clone)" or "Item Details");
        InputPlayer.Run("press Inventory", "wait 1.5");
        InputPlayer.Run("axis Move Horizontal -1", "axis Move Vertical -1", "wait 1.5", "axis Move Horizontal 0", "axis Move Vertical 0");
        Assert.Equal("Sugar Crate", Find<CharacterHand>().ItemInHand.name);
        Assert.Empty(Find<WarehouseManager>().Inventory);
    }

    // O10: after the clear skies, a sugar shortage doubles the sugar's shop price, shown on the
    // events page; then a cocoa blight blocks the cocoa beans in the shop, and they can't be bought.
    [Fact]
    public void WorldEventsChangeThePricesAndWhatTheShopSells()
    {
        InputPlayer.Play(new[] { "wait 31" }.Concat(AddToCart("sugar")).Concat(new[] { "click EventsPage Bookmark" }).ToArray());
        Assert.Equal(2, Count("[Notification] A new event has begun"));
        Assert.Equal("60 $", Texts("_finalPriceInfo"));
        Assert.Contains("Sugar Shortage|Sugar Shortage Description", Texts("EventsPage"));
        Assert.Equal("Clear Skies", Find<PastEventItem>().GetComponentInChildren<I2.Loc.Localize>().Term);

        InputPlayer.Run("wait 60", "click ShopPage Bookmark", "type _inputField cocoa", "click Add To Cart", "click Buy");
        Assert.Equal("Cocoa Blight", Find<WorldEventsManager>().CurrentEvent.name);
        Assert.True(Find("Shop Item(Clone)").transform.Find("reputationThreshold").gameObject.activeSelf);
        Assert.Contains("Add To Cart is covered by eventBlock", Output.Lines);
        // Only the sugar in the cart is paid for.
        Assert.Equal(940, Find<FundsManager>().AvailableFunds);
    }
}
