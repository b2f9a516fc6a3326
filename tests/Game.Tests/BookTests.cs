using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BookTests
{
    // The player walks left and ahead, to stand by the design tables.
    private static readonly string[] ToDesignTables =
        { "axis Move Horizontal -1", "wait 0.6", "axis Move Horizontal 0", "axis Move Vertical 1", "wait 0.4", "axis Move Vertical 0" };

    private static string[] Lines(params string[] lines) => ToDesignTables.Concat(lines).ToArray();

    private static GameObject[] Active(string name) =>
        EngineLoop.AllGameObjects().Where(item => item.name == name && item.activeInHierarchy).ToArray();

    /// <summary>Clicks the newest open button of that name (the nth of them when asked).</summary>
    private static void Click(string name, int index = -1)
    {
        GameObject[] buttons = Active(name);
        buttons[index < 0 ? buttons.Length - 1 : index].GetComponent<Button>().onClick.Invoke();
        InputPlayer.Wait(0.1f);
    }

    private static string[] Placed() =>
        EngineLoop.AllGameObjects().Where(item => item.activeInHierarchy && item.transform.parent != null && item.transform.parent.name == "Content" && item.name != "Model")
            .Select(item => $"{item.name.Replace("(Clone)", "")} {item.transform.localRotation.eulerAngles.y:0}").OrderBy(name => name).ToArray();

    /// <summary>Saves what the editor shows under the name, through its save window.</summary>
    private static void SaveAs(string name)
    {
        Click("Design Save Load");
        Active("Layout Name Input").Last().GetComponent<TMP_InputField>().text = name;
        Click("Design Save");
    }

    /// <summary>Loads the saved layout of that name, through the save window's list.</summary>
    private static void Load(string name)
    {
        Click("Design Save Load");
        GameObject item = EngineLoop.AllGameObjects().Last(go => go.activeInHierarchy && go.GetComponent<BaseDesignLoadShapeItem>() != null && go.transform.Find("Name").GetComponent<TMP_Text>().text == name);
        item.transform.Find("Layout Load").GetComponent<Button>().onClick.Invoke();
        InputPlayer.Wait(0.1f);
    }

    /// <summary>Whether the part (a page's content, a bookmark's selection...) of that object shows.</summary>
    private static bool Shown(string owner, string part = "_pageObject") =>
        Active(part).Any(item => item.transform.parent.name == owner);

    // B1: Inventory opens the handbook on its main page; its bookmarks turn to the pages; Inventory
    // closes it and gives the player back.
    [Fact]
    public void HandbookOpensTurnsToTheShopPageAndCloses()
    {
        InputPlayer.Play("press Inventory", "wait 1");
        Assert.True(Shown("MainPage"));
        Click("ShopPage Bookmark");
        Assert.False(Shown("MainPage"));
        Assert.True(Shown("ShopPage"));
        Assert.True(Shown("ShopPage Bookmark", "_selection"));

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

    // B2: the recipes page's calculator scales the milk chocolate recipe to 3 batches of 100 g and
    // pins those grams as a sticky note.
    [Fact]
    public void RecipeCalculatorPinsThreeBatchesAsAStickyNote()
    {
        InputPlayer.Play("press Inventory", "wait 1");
        Click("RecipePage Bookmark");
        Click("Show Recipe", 1);
        Click("More Batches");
        Click("More Batches");
        Assert.Equal(new[] { "150g", "75g", "75g" }, Amounts("Recipe Calculator"));

        Active("_toggle").Single().GetComponent<Toggle>().isOn = true;
        Assert.Contains("[Log] [Window Manager] Opened Sticky Note", Output.Lines);
        Assert.Equal(new[] { "150g", "75g", "75g" }, Amounts("Sticky Note(Clone)"));
    }

    // B2 mistake: the batch count stays within 1..8.
    [Fact]
    public void RecipeCalculatorClampsTheBatchCount()
    {
        InputPlayer.Play("press Inventory", "wait 1");
        Click("RecipePage Bookmark");
        TMP_Text batches = Active("_amountText").Single().GetComponent<TMP_Text>();
        for (int i = 0; i < 9; i++)
            Click("More Batches");
        Assert.Equal("8", batches.text);
        for (int i = 0; i < 9; i++)
            Click("Fewer Batches");
        Assert.Equal("1", batches.text);
    }

    /// <summary>The labels of the more-info pop-up's pages that show.</summary>
    private static string[] ShownPages() =>
        Active("Ingredient Page(Clone)").Select(page => string.Join("|", page.GetComponentsInChildren<TMP_Text>().Select(label => label.text))).ToArray();

    // B3: more info on a jar opens the pop-up on its first ingredient with the ingredients inside it
    // on their own buttons; the next ingredient's button turns to its page and hides them.
    [Fact]
    public void MoreInfoPopUpPagesThroughTheIngredients()
    {
        InputPlayer.Play(Lines("look Cocoa Jar", "press Fire", "wait 0.2"));
        Assert.Contains("[Log] [Window Manager] Opened More Info PopUp", Output.Lines);
        Assert.Equal(4, EngineLoop.AllGameObjects().Count(item => item.name == "Ingredient Page(Clone)"));
        Assert.Contains("Ingredients/Type/Cocoa", ShownPages().Single());
        Assert.Equal(4, Active("Ingredient Button(Clone)").Length);

        Click("_button", 3);
        Assert.Contains("Ingredients/Type/Milk", ShownPages().Single());
        Assert.Equal(2, Active("Ingredient Button(Clone)").Length);
    }

    // B3 mistake: a jar with nothing in it shows one "Empty" page.
    [Fact]
    public void MoreInfoPopUpOfAnEmptyJarShowsOneEmptyPage()
    {
        InputPlayer.Play(Lines("look Empty Jar", "press Fire", "wait 0.2"));
        Assert.Equal($"{TranslationKeys.Empty}|", ShownPages().Single());
    }

    // D1: place a star, then a heart turned with the second interaction, save the layout; a new
    // base clears them, loading the layout brings both back as they were.
    [Fact]
    public void ChocolateDesignPlacesSavesAndLoadsALayout()
    {
        InputPlayer.Play(Lines("look ChocolateDesignTable", "press Interaction", "wait 0.2", "look Bar Design(Clone)"));
        Assert.Contains("[Log] [Window Manager] Opened Chocolate Design Window", Output.Lines);
        Click("Design Spawn", 0);
        InputPlayer.Run("press Interaction");
        Click("Design Spawn", 1);
        InputPlayer.Run("axis Look Horizontal 1", "hold Secondary Interaction 0.05", "axis Look Horizontal 0", "wait 0.2", "press Interaction");
        Assert.Equal(new[] { "Heart 270", "Star 0" }, Placed());
        Assert.Equal("7", Active("Space Current").Last().GetComponent<TMP_Text>().text);

        SaveAs("Two Shapes");
        Assert.Contains(Output.Lines, line => line.Contains("Controller saved Two Shapes layout"));
        Active("Base Shape Dropdown").Last().GetComponent<TMP_Dropdown>().value = 1;
        InputPlayer.Wait(0.1f);
        Assert.Empty(Placed());

        Load("Two Shapes");
        Assert.Equal(new[] { "Heart 270", "Star 0" }, Placed());
        Assert.Single(Active("Bar Design(Clone)"));
    }

    // D1 mistake: a piece over the space budget is refused with the max-space warning.
    [Fact]
    public void ChocolateDesignRefusesAPieceOverBudget()
    {
        InputPlayer.Play(Lines("look ChocolateDesignTable", "press Interaction", "wait 0.2", "look Bar Design(Clone)"));
        for (int i = 0; i < 3; i++)
        {
            Click("Design Spawn", 1);
            InputPlayer.Run("press Interaction");
        }
        Assert.Equal(new[] { "Heart 0", "Heart 0" }, Placed());
        Assert.Contains("[Log] [Notification] Design/MaxSpace", Output.Lines);
    }

    // D1 rule: loading a saved game keeps one copy of each built-in layout.
    [Fact]
    public void LoadingTheGameKeepsOneCopyOfEachBuiltInLayout()
    {
        InputPlayer.Play();
        var saves = Object.FindObjectOfType<SaveSystem.SaveManager>();
        saves.Save();
        saves.Load();
        System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "save.json"));
        InputPlayer.Run(Lines("look ChocolateDesignTable", "press Interaction", "wait 0.2"));
        Click("Design Save Load");
        Assert.Single(Active("Name"), label => label.GetComponent<TMP_Text>().text == "Plain Bar");
    }

    // D2: a sticker on the square box, saved; back on the bar box the sticker is gone, loading
    // the layout brings back the square box with its sticker.
    [Fact]
    public void PackagingDesignSavesAndLoadsAPackageLayout()
    {
        InputPlayer.Play(Lines("look PackagingDesignTable", "press Interaction", "wait 0.2"));
        Active("Package Dropdown").Last().GetComponent<TMP_Dropdown>().value = 1;
        InputPlayer.Run("wait 0.1", "look Square Box(Clone)");
        Click("Design Spawn", 0);
        InputPlayer.Run("press Interaction");
        SaveAs("Square Sun");
        Assert.Contains(Output.Lines, line => line.Contains("Controller saved Square Sun layout"));

        Active("Package Dropdown").Last().GetComponent<TMP_Dropdown>().value = 0;
        InputPlayer.Wait(0.1f);
        Assert.Empty(Placed());
        Load("Square Sun");
        Assert.Equal(new[] { "Sticker 0" }, Placed());
        Assert.Single(Active("Square Box(Clone)"));
        Assert.Empty(Active("Bar Box(Clone)"));
    }

    // D2 mistake: with no packages the packaging editor does not start.
    [Fact]
    public void PackagingDesignDoesNotStartWithoutPackages()
    {
        Output.Start();
        FactoryScene.Build(scene => FactoryScene.Set(Object.FindObjectOfType<DesignerManager>(true), "_packages", new Package[0]));
        InputPlayer.Run(Lines("look PackagingDesignTable", "press Interaction", "wait 0.2"));
        Assert.Contains("[Warning] No packaging in the manager", Output.Lines);
        Assert.DoesNotContain(Output.Lines, line => line.Contains("Opened Packaging Design Window"));
    }

    private static int SprinklesInStock =>
        Object.FindObjectOfType<WarehouseManager>().Inventory.Where(stock => stock.ItemData.Id == "Sprinkles").Sum(stock => stock.Amount);

    /// <summary>With two boxes of sprinkles in the warehouse, sets the sample bar on the decorating table and places that many sprinkles on it.</summary>
    private static void DecorateWith(int sprinkles)
    {
        Output.Start();
        FactoryScene.Build(scene => scene.StockSprinkles(2));
        InputPlayer.Run(Lines("look Sample Bar", "press Interaction", "wait 0.5", "look DecoratingDesignTable", "press Interaction", "wait 1.5", "look Sample Bar Base"));
        for (int i = 0; i < sprinkles; i++)
        {
            Click("Design Spawn", 0);
            InputPlayer.Run("press Interaction");
        }
        Click("Confirm Decorating");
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

    // B4: using the radio mutes its station and plays the next.
    [Fact]
    public void RadioChangesTheStation()
    {
        InputPlayer.Play(Lines("look Radio", "press Interaction", "wait 0.1"));
        Assert.True(Active("Jazz Station").Single().GetComponent<AudioSource>().mute);
        Assert.False(Active("News Station").Single().GetComponent<AudioSource>().mute);
    }

    // B4: the welcome window preselects the device's language, applies it, and once accepted is not shown again.
    [Theory]
    [InlineData(SystemLanguage.German, "German (DE)")]
    [InlineData(SystemLanguage.Italian, "English")] // not offered: falls back
    public void WelcomeWindowPicksTheDeviceLanguageOnce(SystemLanguage device, string expected)
    {
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = device;
        InputPlayer.Play("wait 0.1");
        GameObject welcome = Active("Welcome Window").Single();
        Assert.Equal(expected, LocalizationManager.CurrentLanguage);

        Click("Accept");
        Assert.False(welcome.activeSelf);
        Assert.Equal(FactoryScene.BookLanguages.IndexOf(expected), PlayerPrefs.GetInt("Language"));

        InputPlayer.Play("wait 0.1");
        Assert.Empty(Active("Welcome Window"));
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = SystemLanguage.English;
    }
}
