// The engine's part: the handbook, its windows and pop-ups, and the design tables, as the scene and their prefabs set them.
using System.Collections.Generic;
using Cinemachine;
using EPOOutline;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FactoryScene
{
    private static readonly Sprite Blank = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

    partial void BuildBook()
    {
        BuildDesigner();
        BuildMenuWindows();
    }

    /// <summary>Adds a child with the component, as a prefab's part.</summary>
    private static T Part<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static Animator Panel(GameObject parent, string name) => Part<Animator>(parent, name);

    // ---------------------------------------------------------------- design tables

    private void BuildDesigner()
    {
        GameObject managerObject = Add("DesignerManager");
        var manager = managerObject.AddComponent<DesignerManager>();

        // Two base chocolates: the design table spawns the first, the layouts name their shape.
        var bar = new BaseChocolateShape { ShapeName = "Bar", DesignPrefab = DesignBase("Bar Design", 0.3f, 0.6f), ShapeType = BaseShape.Rectangle, Guid = "base-bar" };
        bar.FinalProductPrefab = bar.DesignPrefab;
        var square = new BaseChocolateShape { ShapeName = "Square", DesignPrefab = DesignBase("Square Design", 0.4f, 0.4f), ShapeType = BaseShape.Square, Guid = "base-square" };
        square.FinalProductPrefab = square.DesignPrefab;

        var shapes = new ShapesStyle
        {
            Style = ChocolateDesignShapeType.Basic,
            DesignShapesInfo = new[]
            {
                new DesignShapeInfo { ChocolateDesignShapeType = ChocolateDesignShapeType.Basic, ShapePrefab = DesignShape("Star"), Icon = Blank, Guid = "shape-star", PlaceCost = 3 },
                new DesignShapeInfo { ChocolateDesignShapeType = ChocolateDesignShapeType.Basic, ShapePrefab = DesignShape("Heart"), Icon = Blank, Guid = "shape-heart", PlaceCost = 4 }
            }
        };

        var layouts = ScriptableObject.CreateInstance<BaseDesignLayouts>();
        layouts.ShapeLayouts.Add(new ShapeLayoutSaveInfo { LocalizedName = "Plain Bar", BaseGuid = bar.Guid, BaseShapeType = BaseShape.Rectangle, IsDefault = true });
        layouts.ShapeLayouts.Add(new ShapeLayoutSaveInfo { LocalizedName = "Plain Square", BaseGuid = square.Guid, BaseShapeType = BaseShape.Square, IsDefault = true });

        Set(manager, "_baseLayouts", layouts);
        Set(manager, "_designShapesStyles", new[] { shapes });
        Set(manager, "_baseChocolates", new[] { bar, square });
        Set(manager, "_decoratingElementsInfo", new DecoratingElementInfo[0]);
        Set(manager, "_packages", new Package[0]);
        Set(manager, "_packagingElementsInfo", new List<PackagingElementInfo>());
        Set(manager, "_packagesFittings", new[] { new PackageAndChocolateShapeFitting { PackageType = PackageType.Rectangle, Shapes = new[] { BaseShape.Rectangle } } });

        BuildChocolateDesignTable();
    }

    /// <summary>The base chocolate the editor spawns: its collider carries the DesignBaseItem the shapes are placed on.</summary>
    private static DesignBaseItem DesignBase(string name, float width, float depth)
    {
        GameObject prefab = Prefab(name);
        prefab.layer = LayerMask.NameToLayer("Design Layer");
        var item = prefab.AddComponent<DesignBaseItem>();
        var box = prefab.AddComponent<BoxCollider>();
        box.size = new Vector3(width, 0.02f, depth);
        GameObject content = Child(prefab, "Content");
        content.transform.localPosition = new Vector3(0f, 0.01f, 0f);
        Set(item, "_content", content.transform);
        Set(item, "_materialRenderer", prefab.AddComponent<MeshRenderer>());
        Set(item, "_grid", new[] { content.transform });
        return item;
    }

    private static ChocolateDesignShape DesignShape(string name)
    {
        GameObject prefab = Prefab(name);
        var shape = prefab.AddComponent<ChocolateDesignShape>();
        Set(shape, "_outline", prefab.AddComponent<Outlinable>());
        GameObject point = Child(prefab, "Raycast Point");
        point.transform.localPosition = new Vector3(0f, 0.05f, 0f);
        Set(shape, "_raycastPoints", new[] { point.transform });
        Set(shape, "_layerMask", (LayerMask)LayerMask.GetMask("Design Layer"));
        return shape;
    }

    private void BuildChocolateDesignTable()
    {
        GameObject table = Add("ChocolateDesignTable");
        table.transform.position = new Vector3(-3f, 0f, 3f);
        var controller = table.AddComponent<ChocolateDesignController>();
        GameObject spawnPoint = Add("Spawn Point", table);
        spawnPoint.transform.localPosition = new Vector3(0f, 1f, 0f);
        var camera = Part<CinemachineFreeLook>(table, "Design Camera");
        camera.Priority = 0;
        Set(controller, "_chocolateDesignUIPrefab", ChocolateDesignWindow());
        Set(controller, "_spawnPoint", spawnPoint.transform);
        Set(controller, "_defaultMaterial", new Material((Shader)null));
        SetDesignController(controller, camera, 10);
    }

    private static void SetDesignController(BaseDesignController controller, CinemachineVirtualCameraBase camera, int maxSpace)
    {
        Set(controller, "_cameraBrain", camera);
        Set(controller, "_cameraClampedX", new ReferenceValue<float>(0f, true, -1f, 1f));
        Set(controller, "_cameraClampedY", new ReferenceValue<float>(1.5f, true, 0.5f, 3f));
        Set(controller, "_cameraClampedZ", new ReferenceValue<float>(-0.5f, true, -2f, 1f));
        Set(controller, "_layerMask", (LayerMask)LayerMask.GetMask("Design Layer"));
        Set(controller, "_maxSpaceCost", maxSpace);
        Set(controller, "_maxSpace", (I2.Loc.LocalizedString)"Design/MaxSpace");
        Set(controller, "_title", (I2.Loc.LocalizedString)"Design/ExitTitle");
        Set(controller, "_description", (I2.Loc.LocalizedString)"Design/ExitDescription");
    }

    private static ChocolateDesignUI ChocolateDesignWindow()
    {
        GameObject prefab = Prefab("Chocolate Design Window");
        var window = prefab.AddComponent<ChocolateDesignUI>();
        Set(window, "_placeBarGradient", new Gradient());
        Set(window, "_backButton", Part<Button>(prefab, "Back"));
        Set(window, "_contentParent", Part<RectTransform>(prefab, "Shapes"));
        Set(window, "_contentElementsParent", Part<RectTransform>(prefab, "Placed Shapes"));

        GameObject item = Prefab("Chocolate Design Item");
        var itemUI = item.AddComponent<ChocolateDesignItemUI>();
        Set(itemUI, "_blocker", Blocker(item));
        Set(itemUI, "_placeCostText", Part<TextMeshProUGUI>(item, "Cost"));
        Set(itemUI, "_iconSprite", Part<Image>(item, "Icon"));
        Set(itemUI, "_name", Part<TextMeshProUGUI>(item, "Name"));
        Set(window, "_chocolateDesignItemPrefab", itemUI);

        Set(window, "_chocolateDesignShapeUIPrefab", ElementRow<ChocolateDesignShapeUI>("Chocolate Design Shape Row"));
        Set(window, "_saveLoadShapeUI", SaveLoadWindow<ChocolateDesignLoadShapeItem>("Chocolate Save Load Window", "_shapeType"));
        Set(window, "_shapeTypeButtons", new ShapeTypeButton[0]);
        Set(window, "_shapeTypeDropdown", Part<TMP_Dropdown>(prefab, "Shape Types"));
        Set(window, "_baseShapesDropdown", Part<TMP_Dropdown>(prefab, "Base Shapes"));
        SetSpaceBar(window, prefab);
        return window;
    }

    private static void SetSpaceBar(Component window, GameObject prefab)
    {
        Set(window, "_spaceBar", Part<Image>(prefab, "Space Bar"));
        Set(window, "_spaceBarMax", Part<TextMeshProUGUI>(prefab, "Space Max"));
        Set(window, "_spaceBarCurrent", Part<TextMeshProUGUI>(prefab, "Space Current"));
        Set(window, "_spaceBarTooltip", Part<UITooltipTrigger>(prefab, "Space Tooltip"));
        Set(window, "_mainPanel", Panel(prefab, "Main Panel"));
        Set(window, "_movementPanel", Panel(prefab, "Movement Panel"));
    }

    private static Blocker Blocker(GameObject parent)
    {
        var blocker = Part<Blocker>(parent, "Blocker");
        blocker.gameObject.SetActive(false);
        Set(blocker, "_reputationBlock", Child(blocker.gameObject, "Reputation Block"));
        Set(blocker, "_eventBlock", Child(blocker.gameObject, "Event Block"));
        Set(blocker, "_starsFilling", Part<Image>(blocker.gameObject, "Stars"));
        return blocker;
    }

    private static T ElementRow<T>(string name) where T : BaseDesignElementUI
    {
        GameObject prefab = Prefab(name);
        var row = prefab.AddComponent<T>();
        Set(row, "_name", Part<TextMeshProUGUI>(prefab, "Name"));
        Set(row, "_iconSprite", Part<Image>(prefab, "Icon"));
        return row;
    }

    private static DesignSaveLoadUI SaveLoadWindow<T>(string name, string typeLabel) where T : BaseDesignLoadShapeItem
    {
        GameObject prefab = Prefab(name);
        var window = prefab.AddComponent<DesignSaveLoadUI>();
        Set(window, "_textInput", Part<TMP_InputField>(prefab, "Name Input"));
        Set(window, "_content", Part<RectTransform>(prefab, "Layouts"));
        Set(window, "newBlueprintName", (I2.Loc.LocalizedString)"New Blueprint");

        GameObject item = Prefab(name + " Item");
        var loadItem = item.AddComponent<T>();
        Set(loadItem, "_name", Part<TextMeshProUGUI>(item, "Name"));
        Set(loadItem, "_deleteButton", Part<Button>(item, "Delete"));
        if (typeLabel != null)
            Set(loadItem, typeLabel, Part<TextMeshProUGUI>(item, "Type"));
        Set(window, "_loadItemPrefab", loadItem);
        return window;
    }

    // ---------------------------------------------------------------- menu windows, map, radio

    /// <summary>The languages the game's localization source holds (the stand-in loads none of its own).</summary>
    public static readonly List<string> Languages = new List<string> { "Chinese (Simplified)", "English", "German (DE)", "Polish" };

    private void BuildMenuWindows()
    {
        var loaded = (List<string>)typeof(I2.Loc.LocalizationManager).GetField("_languages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        loaded.Clear();
        loaded.AddRange(Languages);

        GameObject menu = Add("Main Menu");
        menu.AddComponent<MainMenuWindow>();
        GameObject settings = Add("Settings Menu", menu);
        settings.AddComponent<SettingsMenuUI>();
        GameObject general = Add("General Settings", settings);
        general.AddComponent<SettingsWindow>();
        general.AddComponent<SettingsTab>();
        var language = Part<LanguageSetting>(general, "Language");
        Set(language, "_dropdown", Part<TMP_Dropdown>(language.gameObject, "Dropdown"));

        GameObject welcomeObject = Add("Welcome Window", menu);
        var welcome = welcomeObject.AddComponent<WelcomeWindow>();
        Set(welcome, "_settingDropdown", Part<TMP_Dropdown>(welcomeObject, "Language Dropdown"));
        Set(welcome, "_languageSettings", language);
        Set(welcome, "_settingsMenu", settings.GetComponent<SettingsMenuUI>());
        var accept = Part<Button>(welcomeObject, "Accept");
        accept.onClick.AddListener(welcome.OnAccept);

        GameObject credits = Add("Credits", menu);
        credits.AddComponent<CreditsWindow>();
        credits.SetActive(false);

        GameObject backToMenu = Add("Back To Menu");
        Set(backToMenu.AddComponent<GoToScene>(), "SceneName", "Main Menu");
        backToMenu.AddComponent<BackToMenu>();

        GameObject map = Add("MapManager");
        var mapManager = map.AddComponent<MapManager>();
        Set(mapManager, "_seampleMap", Add("Map", map));
        Set(mapManager, "_mapDebugger", Add("Map Debugger", map));

        GameObject radio = Add("Radio");
        radio.transform.position = new Vector3(-3f, 1f, 5f);
        radio.AddComponent<ServiceLocator>();
        radio.AddComponent<ItemDetectable>();
        radio.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.2f);
        radio.AddComponent<Radio>();
        radio.AddComponent<ChangeRadioStation>();
        foreach (string station in new[] { "Jazz Station", "News Station" })
        {
            GameObject stationObject = Add(station, radio);
            stationObject.AddComponent<AudioSource>();
            stationObject.AddComponent<RadioStation>();
        }
    }
}
