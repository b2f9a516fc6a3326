using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BookTests
{
    // The player walks left and ahead, to stand by the design tables.
    private static readonly string[] ToDesignTables =
        { "axis Move Horizontal -1", "wait 0.6", "axis Move Horizontal 0", "axis Move Vertical 1", "wait 0.4", "axis Move Vertical 0" };

    private static string[] Lines(params string[] lines) => ToDesignTables.Concat(lines).ToArray();

    private static string[] Times(int count, params string[] lines) => Enumerable.Repeat(lines, count).SelectMany(line => line).ToArray();

    private static GameObject[] Active(string name) =>
        EngineLoop.AllGameObjects().Where(item => item.name == name && item.activeInHierarchy).ToArray();

    private static string Text(string name) => Active(name).Last().GetComponent<TMP_Text>().text;

    private static string[] Placed() =>
        EngineLoop.AllGameObjects().Where(item => item.activeInHierarchy && item.transform.parent != null && item.transform.parent.name == "Content")
            .Select(item => $"{item.name.Replace("(Clone)", "")} {item.transform.localRotation.eulerAngles.y:0}").OrderBy(name => name).ToArray();

    /// <summary>Whether the part (a page's content, a bookmark's selection...) of that object shows.</summary>
    private static bool Shown(string owner, string part = "_pageObject") =>
        Active(part).Any(item => item.transform.parent.name == owner);

    // B1: Inventory opens the handbook on its main page; each bookmark turns to its page (the stats
    // page lists its rows, the progress tree its first level); Inventory closes it.
    [Fact]
    public void HandbookTurnsToEachPageAndCloses()
    {
        InputPlayer.Play("press Inventory", "wait 1");
        Assert.True(Shown("MainPage"));
        foreach (string page in new[] { "OrderPage", "ShopPage", "NugatPage", "RecipePage", "StatsPage", "EncyclopediaPage", "ProgressTreePage" })
        {
            InputPlayer.Run($"click {page} Bookmark");
            Assert.True(Shown(page), page);
            Assert.True(Shown(page + " Bookmark", "_selection"));
            if (page == "StatsPage")
                Assert.Contains(Active("Stats Row(Clone)"), row => row.GetComponentsInChildren<TMP_Text>().First().text == $"{TranslationKeys.MadeChocolate}:");
        }
        Assert.Single(Active("Level 1 Tree"));
        Assert.DoesNotContain(Output.Lines, line => line.Contains("ActionStat is null"));

        InputPlayer.Run("press Inventory", "wait 1.5");
        Assert.False(Shown("Handbook", "_book"));
        Assert.False(Object.FindObjectOfType<InteractableSelector>().Blocked);
    }

    // B1 mistake: while an editor holds the player, Inventory does not open the book.
    [Fact]
    public void HandbookStaysClosedWhileThePlayerIsHeld()
    {
        InputPlayer.Play(Lines("look ChocolateDesignTable", "press Interaction", "wait 0.2", "press Inventory", "wait 1"));
        Assert.False(Shown("Handbook", "_book"));
        Assert.False(Object.FindObjectOfType<BookManager>().IsOpen);
    }

    private static string[] Amounts(string owner) =>
        Active(owner).Single().GetComponentsInChildren<TMP_Text>().Where(label => label.name == "_amount").Select(label => label.text).ToArray();

    // B2: the Chocolate category lists the two chocolates; the calculator scales the milk chocolate
    // to 3 batches of 100 g and pins those grams as a sticky note; the caramel shows its temperature
    // and no tempering labels (they showed the chocolate's).
    [Fact]
    public void RecipeCalculatorPinsThreeBatchesAsAStickyNote()
    {
        InputPlayer.Play("press Inventory", "wait 1", "click RecipePage Bookmark", "set _categoriesDropdown 1");
        Assert.Equal(2, Active("Recipe(Clone)").Length);
        Assert.Equal("27°C - 32°C", Text("_temperingTemperature"));
        InputPlayer.Run("click More Batches", "click More Batches");
        Assert.Equal(new[] { "150g", "75g", "75g" }, Amounts("Recipe Calculator"));

        InputPlayer.Run("click _toggle");
        Assert.Contains("[Log] [Window Manager] Opened Sticky Note", Output.Lines);
        Assert.Equal(new[] { "150g", "75g", "75g" }, Amounts("Sticky Note(Clone)"));

        InputPlayer.Run("set _categoriesDropdown 2", "click _toggle");
        Assert.Single(Active("Recipe(Clone)"));
        Assert.Contains("35°C - 90°C", Amounts("Sticky Note(Clone)"));
        Assert.DoesNotContain(Active("_temperingTemperature"), label => label.GetComponentInParent<RecipeCalculator>() != null);
    }

    // B2 mistake: the batch count stays within 1..8.
    [Fact]
    public void RecipeCalculatorClampsTheBatchCount()
    {
        InputPlayer.Play("press Inventory", "wait 1", "click RecipePage Bookmark");
        InputPlayer.Run(Times(9, "click More Batches"));
        Assert.Equal("8", Text("_amountText"));
        InputPlayer.Run(Times(9, "click Fewer Batches"));
        Assert.Equal("1", Text("_amountText"));
    }

    /// <summary>The labels of the more-info pop-up's pages that show.</summary>
    private static string[] ShownPages() =>
        Active("Ingredient Page(Clone)").Select(page => string.Join("|", page.GetComponentsInChildren<TMP_Text>().Select(label => label.text))).ToArray();

    // B3: more info on a jar opens the pop-up on its first ingredient with the ingredients inside it
    // on their own buttons; the first of those turns to its page; the save keeps the jar's two
    // ingredients. Caramel burnt in the pot shows its pop-up, which closes.
    [Fact]
    public void MoreInfoPopUpPagesThroughTheIngredients()
    {
        InputPlayer.Play(Lines("look Cocoa Jar", "press Fire", "wait 0.2"));
        Assert.Contains("[Log] [Window Manager] Opened More Info PopUp", Output.Lines);
        Assert.Equal(4, EngineLoop.AllGameObjects().Count(item => item.name == "Ingredient Page(Clone)"));
        Assert.Contains("Ingredients/Type/Cocoa", ShownPages().Single());
        Assert.Equal(4, Active("Ingredient Button(Clone)").Length);

        InputPlayer.Run("click _buttonsIngredientInsideContent/_button");
        Assert.Contains("Ingredients/Type/Sugar", ShownPages().Single());

        string saveFile = System.IO.Path.Combine(Application.persistentDataPath, "save.json");
        try
        {
            InputPlayer.Run("quit");
            var items = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(saveFile))["Items"];
            Assert.Equal(2, items.Single(item => (string)item["GUID"] == "Cocoa Jar Container")["IngredientsSaveData"].Count());
        }
        finally
        {
            System.IO.File.Delete(saveFile);
        }

        InputPlayer.Play("walk Pot", "look Pot", "press Interaction", "wait 0.5", "look Heater Plate", "press Interaction", "wait 1.2", "look Heater Valve",
            "axis Look Horizontal 1", "axis Look Vertical 1", "hold Interaction 2", "axis Look Horizontal 0", "axis Look Vertical 0", "wait 20");
        Assert.Contains("[Log] [Window Manager] Opened BurntIngredient PopUp", Output.Lines);
        InputPlayer.Run("click Close PopUp");
        Assert.Contains("[Log] [Window Manager] Closed BurntIngredient PopUp", Output.Lines);
    }

    // B3 mistake: a jar with nothing in it shows one "Empty" page.
    [Fact]
    public void MoreInfoPopUpOfAnEmptyJarShowsOneEmptyPage()
    {
        InputPlayer.Play(Lines("look Empty Jar", "press Fire", "wait 0.2"));
        Assert.Equal($"{TranslationKeys.Empty}|", ShownPages().Single());
    }

    private static readonly string[] OpenChocolateEditor = Lines("look ChocolateDesignTable", "press Interaction", "wait 0.2", "look Bar Design(Clone)");

    // D1: place a star, then one turned with the second interaction, save the layout; a new base
    // clears them; loading the saved layout, picked by its name, brings back the bar and its stars.
    [Fact]
    public void ChocolateDesignPlacesSavesAndLoadsALayout()
    {
        InputPlayer.Play(OpenChocolateEditor);
        Assert.Contains("[Log] [Window Manager] Opened Chocolate Design Window", Output.Lines);
        InputPlayer.Run("click Design Spawn", "wait 0.1", "press Interaction", "click Design Spawn", "wait 0.1",
            "axis Look Horizontal 1", "hold Secondary Interaction 0.05", "axis Look Horizontal 0", "wait 0.2", "press Interaction");
        Assert.Equal(new[] { "Star 0", "Star 270" }, Placed());
        Assert.Equal("6", Text("Space Current"));

        InputPlayer.Run("click Design Save Load", "type LayoutName Two Stars", "click Design Save");
        Assert.Contains(Output.Lines, line => line.Contains("Controller saved Two Stars layout"));
        Assert.Equal(2, Object.FindObjectOfType<DesignerManager>().ShapeLayouts.Last().Shapes.Count);
        InputPlayer.Run("set Base Shape Dropdown 1");
        Assert.Empty(Placed());
        Assert.Single(Active("Square Design(Clone)"));

        InputPlayer.Run("click Design Save Load", "click Layout Load/Two Stars", "wait 0.1");
        Assert.Contains(Output.Lines, line => line.Contains("Controller loaded Two Stars layout"));
        Assert.Equal(new[] { "Star 0", "Star 270" }, Placed());
        Assert.Single(Active("Bar Design(Clone)"));
    }

    // D1 mistake: a piece over the space budget is refused with the max-space warning.
    [Fact]
    public void ChocolateDesignRefusesAPieceOverBudget()
    {
        InputPlayer.Play(OpenChocolateEditor);
        InputPlayer.Run(Times(4, "click Design Spawn", "wait 0.1", "press Interaction"));
        Assert.Equal(new[] { "Star 0", "Star 0", "Star 0" }, Placed());
        Assert.Contains("[Log] [Notification] Design/MaxSpace", Output.Lines);
    }

    // D2: a sticker on the square box, saved; back on the bar box the sticker is gone, loading
    // the layout brings back the square box with its sticker.
    [Fact]
    public void PackagingDesignSavesAndLoadsAPackageLayout()
    {
        InputPlayer.Play(Lines("look PackagingDesignTable", "press Interaction", "wait 0.2", "set Package Dropdown 1", "look Square Box(Clone)",
            "click Design Spawn", "wait 0.1", "press Interaction", "click Design Save Load", "type LayoutName Square Sun", "click Design Save"));
        Assert.Contains(Output.Lines, line => line.Contains("Controller saved Square Sun layout"));

        InputPlayer.Run("set Package Dropdown 0");
        Assert.Empty(Placed());
        InputPlayer.Run("click Design Save Load", "click Layout Load", "wait 0.1");
        Assert.Equal(new[] { "Sticker 0" }, Placed());
        Assert.Single(Active("Square Box(Clone)"));
        Assert.Empty(Active("Bar Box(Clone)"));
    }

    // D2 mistake: with no packages the packaging editor does not start.
    [Fact]
    public void PackagingDesignDoesNotStartWithoutPackages()
    {
        Output.Start();
        FactoryScene.Build(scene => scene.NoPackages());
        InputPlayer.Run(Lines("look PackagingDesignTable", "press Interaction", "wait 0.2"));
        Assert.Contains("[Warning] No packaging in the manager", Output.Lines);
        Assert.DoesNotContain(Output.Lines, line => line.Contains("Opened Packaging Design Window"));
    }

    private static int SprinklesInStock =>
        Object.FindObjectOfType<WarehouseManager>().Inventory.Where(stock => stock.ItemData.Id == "Sprinkles").Sum(stock => stock.Amount);

    private static readonly string[] OpenDecoratingEditor =
        { "look DecoratingDesignTable", "press Interaction", "wait 1.5", "look Sample Bar Base" };

    /// <summary>With boxes of sprinkles in the warehouse, sets the sample bar on the decorating table and places that many sprinkles on it.</summary>
    private static void DecorateWith(int sprinkles, int stock = 2)
    {
        Output.Start();
        FactoryScene.Build(scene => scene.StockSprinkles(stock));
        InputPlayer.Run(Lines("look Sample Bar", "press Interaction", "wait 0.5"));
        InputPlayer.Run(OpenDecoratingEditor);
        InputPlayer.Run(Times(sprinkles, "click Design Spawn", "wait 0.1", "press Interaction"));
        InputPlayer.Run("click Confirm Decorating");
    }

    // D3: two sprinkles on the pressed bar: confirming takes both from the warehouse and keeps
    // them on the bar.
    [Fact]
    public void DecoratingABarUsesTheWarehouseSprinkles()
    {
        DecorateWith(2);
        Assert.Contains("[Log] [Notification] Design/DecoratingDone", Output.Lines);
        Assert.Equal(0, SprinklesInStock);
        Assert.Empty(Active("Sprinkles Box 1"));
        Assert.Equal(2, Active("Sample Bar").Single().GetComponent<FinalProduct>().InfoLayoutDecoratingLayoutSaveInfo.Elements.Count);
    }

    // D3 rule: confirming again in the same window with nothing added takes nothing more.
    [Fact]
    public void ConfirmingDecoratingAgainChargesNothingMore()
    {
        DecorateWith(1);
        InputPlayer.Run("click Confirm Decorating", "click Yes");
        Assert.Equal(1, SprinklesInStock);
    }

    // D3 mistake: a third sprinkle the warehouse lacks: the two taken are put back, with a warning.
    [Fact]
    public void DecoratingWithAMissingItemRefundsTheRest()
    {
        DecorateWith(3);
        Assert.Contains("[Log] [Decorating Design Controller] Failed! No ingredients in warehouse!", Output.Lines);
        Assert.Contains("[Log] [Notification] Design/NoDecorations", Output.Lines);
        Assert.Equal(2, SprinklesInStock);
        Assert.Single(Active("Sprinkles Box 1"));
    }

    // D3 rule: a bar decorated with three sprinkles and set on the table again counts them; the
    // budget of 10 takes two more, the third is refused; confirming asks first, with a title.
    [Fact]
    public void DecoratingADecoratedBarCountsItsSprinkles()
    {
        DecorateWith(3, 6);
        InputPlayer.Run("click Back", "wait 0.5");
        InputPlayer.Run(OpenDecoratingEditor);
        InputPlayer.Run(Times(3, "click Design Spawn", "wait 0.1", "press Interaction"));
        Assert.Equal("10", Text("Space Current"));
        Assert.Equal(5, Active("Sample Bar").Single().GetComponent<FinalProduct>().DecoratingContent.childCount);
        Assert.Contains("[Log] [Notification] Design/MaxSpace", Output.Lines);
        InputPlayer.Run("click Confirm Decorating");
        Assert.Contains("[Log] [Modal Window] Design/AlreadyDecoratedTitle", Output.Lines);
    }

    // D3 rule: loading a saved layout over other sprinkles counts the loaded ones only and leaves
    // nothing to confirm on exit.
    [Fact]
    public void LoadingADecoratingLayoutLeavesItUnchanged()
    {
        DecorateWith(0);
        InputPlayer.Run(Times(2, "click Design Spawn", "wait 0.1", "press Interaction"));
        InputPlayer.Run("click Design Save Load", "type LayoutName Two", "click Design Save", "click Design Spawn", "wait 0.1", "press Interaction");
        InputPlayer.Run("click Design Save Load", "click Layout Load", "wait 0.1");
        Assert.Equal("4", Text("Space Current"));
        InputPlayer.Run("click Back");
        Assert.DoesNotContain("[Log] [Modal Window] Design/ExitTitle", Output.Lines);
    }

    // B4: using the radio mutes its station and plays the next.
    [Fact]
    public void RadioChangesTheStation()
    {
        InputPlayer.Play(Lines("look Radio", "press Interaction", "wait 0.1"));
        Assert.True(Active("Jazz Station").Single().GetComponent<AudioSource>().mute);
        Assert.False(Active("News Station").Single().GetComponent<AudioSource>().mute);
    }

    // B4: the pause menu's button opens the main menu, its button the credits; N shows the map, M
    // goes back to the main menu's scene.
    [Fact]
    public void MenuButtonsOpenTheMainMenuAndCreditsAndKeysShowTheMap()
    {
        InputPlayer.Play("click Main Menu Button", "click Main Menu Button", "click Credits Button", "key N");
        Assert.Single(Output.Lines, "[Log] [Window Manager] Opened Main Menu");
        Assert.Contains("[Log] [Window Manager] Opened Credits", Output.Lines);
        Assert.Single(Active("Map"));

        // Leaving the factory saves it; the save is removed so no later test starts from it.
        string saveFile = System.IO.Path.Combine(Application.persistentDataPath, "save.json");
        InputPlayer.Run("key M");
        Assert.True(System.IO.File.Exists(saveFile));
        System.IO.File.Delete(saveFile);
        Assert.Contains("[Scene] Main Menu loaded", Output.Lines);
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
    }

    // B4: the welcome window preselects the device's language, applies it, and once accepted is not shown again.
    [Theory]
    [InlineData(SystemLanguage.German, "German (DE)")]
    [InlineData(SystemLanguage.Italian, "English")] // not offered: falls back
    public void WelcomeWindowPicksTheDeviceLanguageOnce(SystemLanguage device, string expected)
    {
        PlayerPrefs.DeleteAll();
        SystemLanguage machine = Application.systemLanguage;
        Application.systemLanguage = device;
        InputPlayer.Play("wait 0.1");
        GameObject welcome = Active("Welcome Window").Single();
        Assert.Equal(expected, LocalizationManager.CurrentLanguage);
        Assert.Contains($"[Language] {expected}", Output.Lines);

        InputPlayer.Run("click Accept");
        Assert.False(welcome.activeSelf);
        Assert.Equal(FactoryScene.BookLanguages.IndexOf(expected), PlayerPrefs.GetInt("Language"));

        InputPlayer.Play("wait 0.1");
        Assert.Empty(Active("Welcome Window"));
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = machine;
    }
}
