// The engine's part: the handbook, its windows and pop-ups, and the design tables, as the scene and their prefabs set them.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using EPOOutline;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FactoryScene
{
    /// <summary>
    /// One 1x1 sprite, made once over a blank texture and covering all of it, serves as the icon of
    /// every shape and sticker and as the page image of every typed pop-up built below.
    /// </summary>
    private static readonly Sprite BookBlank = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

    /// <summary>
    /// Runs the four builders in turn. Each one adds its own objects and wires them to managers it
    /// looks up under the scene root.
    /// </summary>
    partial void BuildBook()
    {
        BuildDesigner();
        BuildMenuWindows();
        BuildHandbook();
        BuildPopUps();
    }

    /// <summary>
    /// These are the field types BookFill creates a part for. Any field of another type, except
    /// GameObject, is left empty. TMP_Text is abstract, so TextMeshProUGUI is added in its place,
    /// and a Transform field gets a RectTransform instead.
    /// </summary>
    private static readonly System.Type[] BookUIParts =
    {
        typeof(TextMeshProUGUI), typeof(TMP_Text), typeof(Image), typeof(Button), typeof(Transform), typeof(RectTransform), typeof(Animator),
        typeof(TMP_Dropdown), typeof(TMP_InputField), typeof(UITooltipTrigger), typeof(Slider), typeof(Toggle), typeof(I2.Loc.Localize),
        typeof(UIImageMipmap), typeof(ButtonSelector)
    };

    /// <summary>Gives each serialized label, image, button, panel or container the prefab leaves empty a part of its own, as the prefab holds them.</summary>
    private static T BookFill<T>(T component) where T : Component
    {
        // Walks from the component's runtime type up through its base classes and stops before
        // MonoBehaviour, so the game's own base classes are covered but Unity's are not.
        // DeclaredOnly visits each field once, at the class that declares it.
        for (System.Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                // A field that already holds a live Unity object keeps it. The `!= null` test uses
                // Unity's equality, so a destroyed object counts as empty. Values that are not
                // Unity objects, such as ints or lists, fall through to the type checks and are
                // matched by neither.
                if (field.GetValue(component) is Object value && value != null)
                    continue;
                // A GameObject field gets a bare child named after the field. For example,
                // `_temperaturesObject` becomes a child of that name, which later code reaches
                // through GetField or finds with transform.Find.
                if (field.FieldType == typeof(GameObject))
                    field.SetValue(component, BookChild(component.gameObject, field.Name));
                else if (System.Array.IndexOf(BookUIParts, field.FieldType) >= 0)
                {
                    // For example, a TMP_Text field named `_name` gets a child "_name" carrying a
                    // TextMeshProUGUI.
                    System.Type partType = field.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : field.FieldType == typeof(Transform) ? typeof(RectTransform) : field.FieldType;
                    // Each filled field gets a child of its own named after it, so no two fields
                    // share an object. Callers find these children later by the field's name.
                    Component part = BookChild(component.gameObject, field.Name).AddComponent(partType);
                    // A UIImageMipmap is given an Image on the same object for its `_image` field,
                    // because this loop only fills the fields of the component passed in.
                    if (part is UIImageMipmap mipmap)
                        Set(mipmap, "_image", mipmap.gameObject.AddComponent<Image>());
                    field.SetValue(component, part);
                }
            }
        }
        // The component is returned so that calls can be chained, as in Set(..., BookFill(...)).
        return component;
    }

    /// <summary>Adds a child with the component, as a prefab's part.</summary>
    private static T BookPart<T>(GameObject parent, string name) where T : Component
    {
        // Creates a fresh child on every call. Two calls with the same name give two siblings, and
        // transform.Find returns only the first of them.
        return BookChild(parent, name).AddComponent<T>();
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's local position at zero, so
    /// each part starts at its parent's origin until a caller moves it.
    /// </summary>
    private static GameObject BookChild(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Editor panels are Animators on a child of their own, so the window can switch each panel by
    /// animation.
    /// </summary>
    private static Animator BookPanel(GameObject parent, string name) => BookPart<Animator>(parent, name);

    // ---------------------------------------------------------------- design tables

    /// <summary>A button of a prefab whose click calls the method on the target, as the prefab wires it.</summary>
    private static Button BookButton(GameObject parent, string name, Object target, string method)
    {
        // Each button sits on a child of its own. The same parent can hold several buttons, each
        // calling a different method of a different target.
        var button = BookPart<Button>(parent, name);
        // The method is named by a string. Where a raw literal is used instead of nameof, renaming
        // the target's method is not caught by the compiler.
        button.onClick.AddPersistentListener(target, method);
        return button;
    }

    /// <summary>
    /// Fills the DesignerManager's tables first, because the three design tables built afterwards
    /// draw their shapes, packages and stickers from it.
    /// </summary>
    private void BuildDesigner()
    {
        // The one manager every table and editor window reads its catalogue from.
        var manager = Add("DesignerManager").AddComponent<DesignerManager>();

        // Two base chocolates: the chocolate editor spawns the first; layouts name their shape.
        var bar = new BaseChocolateShape { ShapeName = "Bar", DesignPrefab = BookDesignBase("Bar Design", new Vector3(0.3f, 0.02f, 0.6f)), ShapeType = BaseShape.Rectangle, Guid = "base-bar" };
        // The design piece and the finished product are the same prefab object.
        bar.FinalProductPrefab = bar.DesignPrefab;
        var square = new BaseChocolateShape { ShapeName = "Square", DesignPrefab = BookDesignBase("Square Design", new Vector3(0.4f, 0.02f, 0.4f)), ShapeType = BaseShape.Square, Guid = "base-square" };
        // The square follows the bar's pattern: its final product is its design prefab.
        square.FinalProductPrefab = square.DesignPrefab;
        // One basic style with two shapes. A star costs 3 space and a heart costs 4.
        var shapes = new ShapesStyle
        {
            Style = ChocolateDesignShapeType.Basic,
            DesignShapesInfo = new[]
            {
                new DesignShapeInfo { ChocolateDesignShapeType = ChocolateDesignShapeType.Basic, ShapePrefab = BookDesignPiece<ChocolateDesignShape>("Star"), Icon = BookBlank, Guid = "shape-star", PlaceCost = 3 },
                new DesignShapeInfo { ChocolateDesignShapeType = ChocolateDesignShapeType.Basic, ShapePrefab = BookDesignPiece<ChocolateDesignShape>("Heart"), Icon = BookBlank, Guid = "shape-heart", PlaceCost = 4 }
            }
        };

        // The layouts asset is created at runtime and lives only as long as the scene does.
        var layouts = ScriptableObject.CreateInstance<BaseDesignLayouts>();
        // A layout points at its base chocolate through BaseGuid, so it must match the Guid of an
        // entry passed to `_baseChocolates`. Here "base-bar" matches the bar.
        layouts.ShapeLayouts.Add(new ShapeLayoutSaveInfo { LocalizedName = "Plain Bar", BaseGuid = bar.Guid, BaseShapeType = BaseShape.Rectangle, IsDefault = true });
        // Each base shape has one default layout. The square's refers to "base-square".
        layouts.ShapeLayouts.Add(new ShapeLayoutSaveInfo { LocalizedName = "Plain Square", BaseGuid = square.Guid, BaseShapeType = BaseShape.Square, IsDefault = true });

        // Two packages with two papers each, and two stickers.
        Package Box(string name, PackageType type, Vector3 size) => new Package
        {
            PackageName = name, PackageType = type, Guid = "package-" + name, PackagePrefab = BookDesignBase(name, size),
            PaperMaterials = new[] { new PaperMaterial { MaterialName = "Plain", Material = new Material((Shader)null), Pattern = PaperPattern.Pattern1 }, new PaperMaterial { MaterialName = "Dots", Material = new Material((Shader)null), Pattern = PaperPattern.Pattern2 } }
        };
        // Each sticker is a decal material with the shared blank icon, a guid and a space cost (3
        // or 4).
        PackagingElementInfo Sticker(string guid, int cost) => new PackagingElementInfo { DecalMaterial = new Material((Shader)null), Icon = BookBlank, Guid = guid, PlaceCost = cost };

        // Set assigns the manager's serialized fields by their names, so each string must match a
        // field declared on DesignerManager.
        Set(manager, "_baseLayouts", layouts);
        Set(manager, "_designShapesStyles", new[] { shapes });
        Set(manager, "_baseChocolates", new[] { bar, square });
        // Starts as an empty array. BuildDecorating replaces it with the sprinkles entry when it
        // runs later in this method.
        Set(manager, "_decoratingElementsInfo", new DecoratingElementInfo[0]);
        // Guids come from the names, so the packages are "package-Bar Box" and "package-Square
        // Box". Two packages with the same name would share a guid.
        Set(manager, "_packages", new[] { Box("Bar Box", PackageType.Rectangle, new Vector3(0.35f, 0.02f, 0.65f)), Box("Square Box", PackageType.Square, new Vector3(0.45f, 0.02f, 0.45f)) });
        // The one sticker prefab used for every packaging element. It is made through
        // BookDesignPiece, so it gets a decal projector.
        Set(manager, "_designElement", BookDesignPiece<PackagingDesignElement>("Sticker"));
        Set(manager, "_packagingElementsInfo", new List<PackagingElementInfo> { Sticker("sticker-sun", 3), Sticker("sticker-moon", 4) });
        // Pairs each package type with the base shapes it takes. The rectangular box fits only the
        // bar, and the square box fits only the square.
        Set(manager, "_packagesFittings", new[]
        {
            new PackageAndChocolateShapeFitting { PackageType = PackageType.Rectangle, Shapes = new[] { BaseShape.Rectangle } },
            new PackageAndChocolateShapeFitting { PackageType = PackageType.Square, Shapes = new[] { BaseShape.Square } }
        });

        // The editors ask the UI's event system whether the pointer is over a window.
        if (EngineLoop.AllGameObjects().All(item => item.GetComponent<UnityEngine.EventSystems.EventSystem>() == null))
            Add("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

        // This table has a use button. An empty-hand primary interaction raises its OnUseActions.
        var chocolate = BookDesignTable<ChocolateDesignController>("ChocolateDesignTable", new Vector3(-3f, 0f, 3f));
        Set(chocolate, "_chocolateDesignUIPrefab", ChocolateDesignWindow());
        Set(chocolate, "_defaultMaterial", new Material((Shader)null));
        // The use event was created new in BookDesignTable, so StartUse is its only listener. This
        // is a runtime listener, not a persistent one.
        chocolate.GetComponent<UseInteractiveElementAction>().OnUseActions.AddListener(chocolate.StartUse);

        // Built like the chocolate table, at its own spot in the room.
        var packaging = BookDesignTable<PackagingDesignController>("PackagingDesignTable", new Vector3(-4.1f, 0f, 2.4f));
        Set(packaging, "_packagingDesignUIPrefab", PackagingDesignWindow());
        // Starts the packaging editor when the table is used with an empty hand.
        packaging.GetComponent<UseInteractiveElementAction>().OnUseActions.AddListener(packaging.StartUse);

        // Gets the bar shape, whose product prefab becomes the base model under the sample bar.
        BuildDecorating(manager, bar);
    }

    /// <summary>
    /// D3: a pressed bar set on the decorating table opens its editor; confirming takes the sprinkles
    /// placed on it from the warehouse.
    /// </summary>
    private void BuildDecorating(DesignerManager manager, BaseChocolateShape barShape)
    {
        // The shop's decoration, when the shop sells it.
        ItemData sprinkles = ItemDatabase.GetEntry("Sprinkles") ?? SceneItems.Data("Sprinkles");
        // Registers the entry under its Guid. StockSprinkles later reads Entries["Sprinkles"], so
        // it finds this entry only when that Guid is the string "Sprinkles".
        ItemDatabase.Entries[sprinkles.Guid] = sprinkles;
        // The one piece the decorating editor places. The sprinkles item's Guid comes into play
        // only where confirming takes stock from the warehouse.
        var sprinkle = BookDesignPiece<DecoratingDesignElement>("Sprinkle");
        sprinkle.Guid = "sprinkle";
        // Replaces the empty array set in BuildDesigner. Each sprinkle costs 2 space.
        Set(manager, "_decoratingElementsInfo", new[] { new DecoratingElementInfo { ItemData = sprinkles, DesignElements = new[] { sprinkle }, PlaceCost = 2 } });
        // A pressed bar lies on the table, its base shape on it as the press leaves it.
        var barPrefab = Root.GetComponentsInChildren<PressForm>(true).Select(form => (FinalProduct)EngineLoop.GetField(form, "_finalProductPrefab")).FirstOrDefault(prefab => prefab != null);
        // Without a press there is no bar to decorate, so no decorating table is built. The
        // manager still keeps the sprinkles entry.
        if (barPrefab == null)
            return;
        // No use button: this table is worked by dropping a bar on it, not by an empty hand.
        var decorating = BookDesignTable<DecoratingDesignController>("DecoratingDesignTable", new Vector3(-2.2f, 0f, 3.9f), false);
        FinalProduct sample = Object.Instantiate(barPrefab, Root.transform);
        sample.name = "Sample Bar";
        sample.transform.position = new Vector3(-1.7f, 0.93f, 3.7f);
        // Puts a copy of the bar shape's product prefab under the sample's `_baseShapeHolder`, the
        // way the press leaves its base.
        Object.Instantiate(barShape.FinalProductPrefab, (Transform)EngineLoop.GetField(sample, "_baseShapeHolder")).name = "Sample Bar Base";

        GameObject table = decorating.gameObject;
        // The drop event is created new so that it is not null when the drop action raises it.
        var drop = table.AddComponent<DropItemOnTargetAction>();
        drop.OnEndDropAnimation = new UnityEngine.Events.UnityEvent();
        // Any item ("All") held over the table triggers the drop as the primary interaction.
        // DropItemTarget then decides whether the item is accepted.
        Set(table.GetComponent<ItemDataContainer>(), "_interactionInfo", SceneItems.Info((SceneItems.Data("All"), SceneItems.Interaction(drop, InteractionType.PrimaryInteraction))));
        GameObject spot = Add("Decorating Spot", table);
        // The table's collider is 0.9 tall with its center at 0.45, so its top is at 0.9. The spot
        // at 0.95 sits just above it.
        spot.transform.localPosition = new Vector3(0f, 0.95f, 0f);
        var spots = table.AddComponent<AnimationsContainer>();
        // Maps the bar's item data to the spot, so a dropped bar animates onto it.
        Set(spots, "_targetsForAnimation", new List<TargetsForAnimation> { new TargetsForAnimation { target = spot.transform, item = barPrefab.GetComponent<ItemDataContainer>().ItemData } });
        var target = table.AddComponent<DropItemTarget>();
        // The bar's item data is the only entry allowed, so other items are turned away.
        Set(target, "_itemsAllowed", new List<ItemData> { barPrefab.GetComponent<ItemDataContainer>().ItemData });
        Set(target, "_animationsContainer", spots);
        // The decorating editor works on the bar that lies at this spot. It has no spawn point,
        // which BookDesignTable skips for it.
        Set(decorating, "_placePoint", spot.transform);
        // The string cast becomes a localization key term, not shown text.
        Set(decorating, "_success", (I2.Loc.LocalizedString)"Design/DecoratingDone");
        Set(decorating, "_decoratingDesignUIPrefab", DecoratingDesignWindow());
    }

    /// <summary>A scene whose designer holds no packages.</summary>
    public void NoPackages() => Set(Root.GetComponentInChildren<DesignerManager>(true), "_packages", new Package[0]);

    /// <summary>Puts boxes of sprinkles in the warehouse (the warehouse counts what lies in it when the scene starts).</summary>
    public void StockSprinkles(int count)
    {
        // Boxes are placed relative to the warehouse's `_castPoint`.
        WarehouseManager warehouse = Root.GetComponentInChildren<WarehouseManager>(true);
        Vector3 stock = ((Transform)EngineLoop.GetField(warehouse, "_castPoint")).position;
        ItemData sprinkles = ItemDatabase.Entries["Sprinkles"];
        // Box i lands at the cast point plus (1 + 0.5i, -0.8, 1). With count 3 the x offsets are
        // 1, 1.5 and 2. A count of zero or less places nothing.
        for (int i = 0; i < count; i++)
        {
            // Names are numbered from 1, for example "Sprinkles Box 1".
            GameObject box = Add("Sprinkles Box " + (i + 1));
            box.transform.position = stock + new Vector3(1f + 0.5f * i, -0.8f, 1f);
            // Each box is a 0.2 cube carrying the sprinkles item data and no interactions.
            SceneItems.Item(box, sprinkles, SceneItems.Info(), new Vector3(0.2f, 0.2f, 0.2f));
        }
    }

    /// <summary>
    /// The decorating editor's window: the shared editor parts plus an amount label on its list
    /// items, a save/load window and a confirm button.
    /// </summary>
    private static DecoratingDesignUI DecoratingDesignWindow()
    {
        GameObject prefab = Prefab("Decorating Design Window");
        var window = prefab.AddComponent<DecoratingDesignUI>();
        BookEditorWindow(window, prefab);
        // Points again at the "Placed Pieces" child made in BookEditorWindow, found by name.
        // Renaming that child would leave Find returning null.
        Set(window, "_contentElementsParent", prefab.transform.Find("Placed Pieces"));
        var item = BookDesignItem<DecoratingDesignItemUI>("Decorating Design Item");
        // Only decorating items have an amount label. It is added before BookFill runs in
        // BookDesignItem? No: it is added after BookDesignItem returns, so this Set overwrites
        // whatever BookFill put in `_amountText`.
        Set(item, "_amountText", BookPart<TextMeshProUGUI>(item.gameObject, "Amount"));
        Set(window, "_decoratingDesignItemPrefab", item);
        Set(window, "_decoratingElementUIPrefab", BookElementRow<DecoratingDesignElementUI>("Decorating Element Row"));
        // Passing null means these load items get no type label.
        Set(window, "_saveLoadUI", BookSaveLoadWindow<DecoratingDesignLoadItem>("Decorating Save Load Window", null));
        Set(window, "_noDecorations", (I2.Loc.LocalizedString)"Design/NoDecorations");
        Set(window, "_modalTitle", (I2.Loc.LocalizedString)"Design/AlreadyDecoratedTitle");
        Set(window, "_modalDescription", (I2.Loc.LocalizedString)"Design/AlreadyDecoratedDescription");
        // The confirm button calls OnConfirm on the window.
        BookButton(prefab, "Confirm Decorating", window, nameof(DecoratingDesignUI.OnConfirm));
        return window;
    }

    /// <summary>The base the editor spawns (a chocolate, a package): its collider carries the DesignBaseItem the pieces are placed on.</summary>
    private static DesignBaseItem BookDesignBase(string name, Vector3 size)
    {
        GameObject prefab = Prefab(name);
        // Pieces and controllers use masks built from this layer name, so their raycasts hit only
        // bases on it.
        prefab.layer = LayerMask.NameToLayer("Design Layer");
        var item = prefab.AddComponent<DesignBaseItem>();
        // The collider takes the given size. For example, the bar is 0.3 x 0.02 x 0.6.
        prefab.AddComponent<BoxCollider>().size = size;
        GameObject content = BookChild(prefab, "Content");
        // The collider is centered on the origin and is 0.02 thick, so 0.01 puts the content at
        // its top face.
        content.transform.localPosition = new Vector3(0f, 0.01f, 0f);
        BookChild(prefab, "Model");
        Set(item, "_content", content.transform);
        Set(item, "_materialRenderer", prefab.AddComponent<MeshRenderer>());
        // The grid is the content transform itself, the only cell.
        Set(item, "_grid", new[] { content.transform });
        return item;
    }

    /// <summary>A piece placed in an editor: it checks downward from its raycast point for the base.</summary>
    private static T BookDesignPiece<T>(string name) where T : BaseDesignElement
    {
        // A piece prefab whose component type picks the editor it belongs to: a shape, a sticker
        // or a sprinkle.
        GameObject prefab = Prefab(name);
        var piece = prefab.AddComponent<T>();
        Set(piece, "_outline", prefab.AddComponent<Outlinable>());
        GameObject point = BookChild(prefab, "Raycast Point");
        // The raycast point sits 0.05 above the piece's origin, the one point it casts from.
        point.transform.localPosition = new Vector3(0f, 0.05f, 0f);
        Set(piece, "_raycastPoints", new[] { point.transform });
        Set(piece, "_layerMask", (LayerMask)LayerMask.GetMask("Design Layer"));
        // Only packaging stickers get a decal projector. It is an HDRP component.
        if (piece is PackagingDesignElement)
            Set(piece, "_decalProjector", prefab.AddComponent<UnityEngine.Rendering.HighDefinition.DecalProjector>());
        return piece;
    }

    /// <summary>A design table the player uses with an empty hand: its button starts the editor, as the scene wires it.</summary>
    private T BookDesignTable<T>(string name, Vector3 position, bool withButton = true) where T : BaseDesignController
    {
        GameObject table = Add(name);
        table.transform.position = position;
        // Tables without a button get empty interaction info, so an empty hand does nothing there.
        InteractionInfo info = SceneItems.Info();
        if (withButton)
        {
            var use = table.AddComponent<UseInteractiveElementAction>();
            use.OnUseActions = new UnityEngine.Events.UnityEvent();
            // An empty hand's primary interaction runs the use action, whose event the caller
            // wires to StartUse.
            info = SceneItems.Info((SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(use, InteractionType.PrimaryInteraction)));
        }
        // The table's collider is 1 x 0.9 x 0.8.
        SceneItems.Item(table, SceneItems.Data(name), info, new Vector3(1f, 0.9f, 0.8f));
        // Raising the center by half the height (0.45) puts the collider's bottom at the table's
        // origin.
        table.GetComponent<BoxCollider>().center = new Vector3(0f, 0.45f, 0f);
        GameObject point = Add("Spawn Point", table);
        // The editor spawns its base 1 unit above the table, just above the collider's top at 0.9.
        point.transform.localPosition = new Vector3(0f, 1f, 0f);
        var camera = BookPart<CinemachineFreeLook>(table, "Design Camera");
        // Cinemachine's default priority is 10, so priority 0 keeps this camera from outranking
        // others until the editor changes it.
        camera.Priority = 0;

        var controller = table.AddComponent<T>();
        // The decorating controller works at `_placePoint` instead, so only the other two get a
        // spawn point.
        if (!(controller is DecoratingDesignController))
            Set(controller, "_spawnPoint", point.transform);
        Set(controller, "_cameraBrain", camera);
        Set(controller, "_cameraClampedX", new ReferenceValue<float>(0f, true, -1f, 1f));
        Set(controller, "_cameraClampedY", new ReferenceValue<float>(1.5f, true, 0.5f, 3f));
        Set(controller, "_cameraClampedZ", new ReferenceValue<float>(-0.5f, true, -2f, 1f));
        Set(controller, "_layerMask", (LayerMask)LayerMask.GetMask("Design Layer"));
        // The space cap is 10, set against the place costs used above: 2 for sprinkles, 3 to 4 for
        // shapes and stickers.
        Set(controller, "_maxSpaceCost", 10);
        Set(controller, "_maxSpace", (I2.Loc.LocalizedString)"Design/MaxSpace");
        Set(controller, "_title", (I2.Loc.LocalizedString)"Design/ExitTitle");
        Set(controller, "_description", (I2.Loc.LocalizedString)"Design/ExitDescription");
        return controller;
    }

    /// <summary>
    /// The chocolate editor's window: the shared parts, its list item and shape row, save/load with
    /// a shape-type label, and two dropdowns.
    /// </summary>
    private static ChocolateDesignUI ChocolateDesignWindow()
    {
        GameObject prefab = Prefab("Chocolate Design Window");
        var window = prefab.AddComponent<ChocolateDesignUI>();
        BookEditorWindow(window, prefab);
        Set(window, "_chocolateDesignItemPrefab", BookDesignItem<ChocolateDesignItemUI>("Chocolate Design Item"));
        Set(window, "_chocolateDesignShapeUIPrefab", BookElementRow<ChocolateDesignShapeUI>("Chocolate Design Shape Row"));
        Set(window, "_saveLoadShapeUI", BookSaveLoadWindow<ChocolateDesignLoadShapeItem>("Chocolate Save Load Window", "_shapeType"));
        // No shape type buttons: the dropdown below does that job.
        Set(window, "_shapeTypeButtons", new ShapeTypeButton[0]);
        // BookPart makes the dropdown and wires it. The next line finds it again by the same name,
        // so the two names must stay equal.
        BookPart<TMP_Dropdown>(prefab, "Shape Type Dropdown").onValueChanged.AddPersistentListener(window, nameof(ChocolateDesignUI.OnDropdownChange));
        Set(window, "_shapeTypeDropdown", prefab.transform.Find("Shape Type Dropdown").GetComponent<TMP_Dropdown>());
        // Changing the base shape dropdown calls OnBaseShapeDropdownValueChange.
        BookPart<TMP_Dropdown>(prefab, "Base Shape Dropdown").onValueChanged.AddPersistentListener(window, nameof(ChocolateDesignUI.OnBaseShapeDropdownValueChange));
        Set(window, "_baseShapesDropdown", prefab.transform.Find("Base Shape Dropdown").GetComponent<TMP_Dropdown>());
        return window;
    }

    /// <summary>
    /// The packaging editor's window, built like the chocolate one but with paper and package
    /// dropdowns.
    /// </summary>
    private static PackagingDesignUI PackagingDesignWindow()
    {
        GameObject prefab = Prefab("Packaging Design Window");
        var window = prefab.AddComponent<PackagingDesignUI>();
        BookEditorWindow(window, prefab);
        Set(window, "_packagingDesignItemPrefab", BookDesignItem<PackagingDesignItemUI>("Packaging Design Item"));
        Set(window, "_packagingElementUIPrefab", BookElementRow<PackagingDesignElementUI>("Packaging Element Row"));
        // Load items here get a `_packageType` label.
        Set(window, "_saveLoadShapeUI", BookSaveLoadWindow<PackagingDesignLoadItem>("Packaging Save Load Window", "_packageType"));
        // Each dropdown is created, wired, then fetched by its name for its field, as in the
        // chocolate window.
        BookPart<TMP_Dropdown>(prefab, "Paper Dropdown").onValueChanged.AddPersistentListener(window, nameof(PackagingDesignUI.OnPaperDropdownValueChange));
        Set(window, "_paperPatternsDropdown", prefab.transform.Find("Paper Dropdown").GetComponent<TMP_Dropdown>());
        BookPart<TMP_Dropdown>(prefab, "Package Dropdown").onValueChanged.AddPersistentListener(window, nameof(PackagingDesignUI.OnPackageDropdownValueChange));
        Set(window, "_packagesDropdown", prefab.transform.Find("Package Dropdown").GetComponent<TMP_Dropdown>());
        return window;
    }

    /// <summary>The parts every editor window has: back, the piece lists, the space bar, its panels, save/load and rotate buttons.</summary>
    private static void BookEditorWindow(Component window, GameObject prefab)
    {
        // A default Gradient with no keys of its own.
        Set(window, "_placeBarGradient", new Gradient());
        Set(window, "_backButton", BookPart<Button>(prefab, "Back"));
        Set(window, "_contentParent", BookPart<RectTransform>(prefab, "Pieces"));
        Set(window, "_contentElementsParent", BookPart<RectTransform>(prefab, "Placed Pieces"));
        Set(window, "_spaceBar", BookPart<Image>(prefab, "Space Bar"));
        Set(window, "_spaceBarMax", BookPart<TextMeshProUGUI>(prefab, "Space Max"));
        Set(window, "_spaceBarCurrent", BookPart<TextMeshProUGUI>(prefab, "Space Current"));
        Set(window, "_spaceBarTooltip", BookPart<UITooltipTrigger>(prefab, "Space Tooltip"));
        Set(window, "_mainPanel", BookPanel(prefab, "Main Panel"));
        Set(window, "_movementPanel", BookPanel(prefab, "Movement Panel"));
        // The save/load and rotate methods are named by string literals.
        BookButton(prefab, "Design Save Load", window, "OnOpenSaveLoadWindow");
        BookButton(prefab, "Rotate Right", window, "OnRotateRight");
    }

    /// <summary>A piece in the editor's list: its button spawns the piece.</summary>
    private static T BookDesignItem<T>(string name) where T : BaseDesignItemUI
    {
        // Items are parts of their own prefab, which the window copies into its list.
        GameObject item = Prefab(name);
        var itemUI = item.AddComponent<T>();
        // The blocker is made first, so it starts as the first child.
        Set(itemUI, "_blocker", BookBlocker(item));
        Set(itemUI, "_placeCostText", BookPart<TextMeshProUGUI>(item, "Cost"));
        Set(itemUI, "_iconSprite", BookPart<Image>(item, "Icon"));
        Set(itemUI, "_name", BookPart<TextMeshProUGUI>(item, "Name"));
        // BookFill covers any field the sets above left empty.
        BookFill(itemUI);
        // The spawn button is added after the blocker, so it would draw on top of it.
        BookButton(item, "Design Spawn", itemUI, "SpawnShape");
        // The blocker is drawn over the whole row, its button included.
        item.transform.Find("Blocker").SetAsLastSibling();
        return itemUI;
    }

    private static Blocker BookBlocker(GameObject parent)
    {
        // Starts hidden, and is shown only when the item is locked.
        var blocker = BookPart<Blocker>(parent, "Blocker");
        blocker.gameObject.SetActive(false);
        // Stretched over the row it blocks.
        BookStretched(blocker.gameObject);
        // Both blocks stretch over the blocker and carry an Image.
        Set(blocker, "_reputationBlock", BookShade(BookChild(blocker.gameObject, "Reputation Block")));
        Set(blocker, "_eventBlock", BookShade(BookChild(blocker.gameObject, "Event Block")));
        Set(blocker, "_starsFilling", BookPart<Image>(blocker.gameObject, "Stars"));
        return blocker;
    }

    /// <summary>A part stretched over its parent's rect, as a block drawn over a row is.</summary>
    private static GameObject BookStretched(GameObject part)
    {
        // The part is a new child, so adding a RectTransform replaces its plain Transform.
        var rect = part.AddComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        // Anchors run from 0 to 1 with zero offsets, so the rect fills its parent.
        rect.anchorMax = new Vector2(1f, 1f);
        return part;
    }

    /// <summary>Makes the part a shade stretched over its parent: its image takes the pointer there.</summary>
    private static GameObject BookShade(GameObject part)
    {
        // An Image is a raycast target by default, so the shade takes the pointer over the area it
        // covers.
        BookStretched(part).AddComponent<Image>();
        return part;
    }

    /// <summary>
    /// A row in an editor's list of pieces: a name and an icon, with its remaining fields filled by
    /// BookFill.
    /// </summary>
    private static T BookElementRow<T>(string name) where T : BaseDesignElementUI
    {
        GameObject prefab = Prefab(name);
        var row = prefab.AddComponent<T>();
        Set(row, "_name", BookPart<TextMeshProUGUI>(prefab, "Name"));
        Set(row, "_iconSprite", BookPart<Image>(prefab, "Icon"));
        return BookFill(row);
    }

    /// <summary>
    /// The save window's load item type T decides the component its list entries carry.
    /// </summary>
    private static DesignSaveLoadUI BookSaveLoadWindow<T>(string name, string typeLabel) where T : BaseDesignLoadShapeItem
    {
        GameObject prefab = Prefab(name);
        var window = prefab.AddComponent<DesignSaveLoadUI>();
        Set(window, "_textInput", BookPart<TMP_InputField>(prefab, "LayoutName"));
        Set(window, "_content", BookPart<RectTransform>(prefab, "Layouts"));
        // The default name offered for a new blueprint, given as a localization key.
        Set(window, "newBlueprintName", (I2.Loc.LocalizedString)"New Blueprint");
        // The save button calls OnSave on the window.
        BookButton(prefab, "Design Save", window, nameof(DesignSaveLoadUI.OnSave));

        // A separate prefab, named after the window plus " Item", which the window copies for each
        // saved layout.
        GameObject item = Prefab(name + " Item");
        var loadItem = item.AddComponent<T>();
        Set(loadItem, "_name", BookPart<TextMeshProUGUI>(item, "Name"));
        // The delete button sits on the item and calls the item's own OnDelete.
        Set(loadItem, "_deleteButton", BookButton(item, "Delete", loadItem, "OnDelete"));
        // The label field is named by the caller. The chocolate and packaging windows each pass
        // their own name, and the decorating window passes none.
        if (typeLabel != null)
            Set(loadItem, typeLabel, BookPart<TextMeshProUGUI>(item, "Type"));
        // The load button calls OnLoad on the item.
        BookButton(item, "Layout Load", loadItem, "OnLoad");
        Set(window, "_loadItemPrefab", loadItem);
        return window;
    }

    // ---------------------------------------------------------------- menu windows, map, radio

    /// <summary>The languages the game's localization source holds (the stand-in loads none of its own).</summary>
    public static readonly List<string> BookLanguages = new List<string> { "Chinese (Simplified)", "English", "German (DE)", "Polish" };

    private void BuildMenuWindows()
    {
        // Registers the four languages before the language setting and the welcome window are
        // built.
        I2.Loc.LocalizationManager.SetLanguages(BookLanguages);

        GameObject menu = Add("Menu");
        GameObject settings = Add("Settings Menu", menu);
        settings.AddComponent<SettingsMenuUI>();
        GameObject general = Add("General Settings", settings);
        general.AddComponent<SettingsWindow>();
        general.AddComponent<SettingsTab>();
        var language = BookPart<LanguageSetting>(general, "Language");
        // The language setting's dropdown, which the welcome window also reaches through
        // `_languageSettings`.
        Set(language, "_dropdown", BookPart<TMP_Dropdown>(language.gameObject, "Dropdown"));

        GameObject welcomeObject = Add("Welcome Window", menu);
        var welcome = welcomeObject.AddComponent<WelcomeWindow>();
        Set(welcome, "_settingDropdown", BookPart<TMP_Dropdown>(welcomeObject, "Language Dropdown"));
        Set(welcome, "_languageSettings", language);
        Set(welcome, "_settingsMenu", settings.GetComponent<SettingsMenuUI>());
        var accept = BookPart<Button>(welcomeObject, "Accept");
        // A runtime listener: accepting the welcome window calls OnAccept.
        accept.onClick.AddListener(welcome.OnAccept);

        // The menu's buttons open its windows through the window manager, as the menu scene wires them.
        GameObject mainMenu = Prefab("Main Menu");
        // Prefabs, not scene objects: each is created only when its button's WindowCreator opens
        // it.
        mainMenu.AddComponent<MainMenuWindow>();
        GameObject credits = Prefab("Credits");
        credits.AddComponent<CreditsWindow>();
        // The main menu's credits button opens the credits window.
        BookWindowButton(mainMenu, "Credits Button", credits);
        // The pause menu's button opens the main menu window.
        BookWindowButton(Add("Pause Menu"), "Main Menu Button", mainMenu);

        GameObject backToMenu = Add("Back To Menu");
        // GoToScene is given "Main Menu" in its SceneName field.
        Set(backToMenu.AddComponent<GoToScene>(), "SceneName", "Main Menu");
        backToMenu.AddComponent<BackToMenu>();

        GameObject map = Add("MapManager");
        var mapManager = map.AddComponent<MapManager>();
        // The field name is kept as the component declares it.
        Set(mapManager, "_seampleMap", Add("Map", map));
        Set(mapManager, "_mapDebugger", Add("Map Debugger", map));

        // The radio on the shelf by the design tables: using it changes the station.
        GameObject radio = Add("Radio");
        // The radio stands on the shelf by the design tables.
        radio.transform.position = new Vector3(-3.6f, 1f, 1.8f);
        var changeStation = radio.AddComponent<ChangeRadioStation>();
        // An empty hand's primary interaction runs ChangeRadioStation. The radio's box is 0.4 x
        // 0.3 x 0.2.
        SceneItems.Item(radio, SceneItems.Data("Radio"), SceneItems.Info((SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(changeStation, InteractionType.PrimaryInteraction))), new Vector3(0.4f, 0.3f, 0.2f));
        radio.AddComponent<Radio>();
        // Two stations as children of the radio, each with its own AudioSource.
        foreach (string station in new[] { "Jazz Station", "News Station" })
        {
            GameObject stationObject = Add(station, radio);
            stationObject.AddComponent<AudioSource>();
            stationObject.AddComponent<RadioStation>();
        }
    }

    private static void BookWindowButton(GameObject parent, string name, GameObject window)
    {
        // The button's WindowCreator holds the window prefab it opens.
        var creator = BookPart<WindowCreator>(parent, name);
        Set(creator, "_window", window);
        // The button and its creator share one child object.
        creator.gameObject.AddComponent<Button>().onClick.AddPersistentListener(creator, nameof(WindowCreator.CreateWindow));
    }

    // ---------------------------------------------------------------- the handbook

    private void BuildHandbook()
    {
        // The book's manager, with an audio player on the same object.
        GameObject bookManagerObject = Add("BookManager");
        bookManagerObject.AddComponent<AudioPlayer>();
        var bookManager = bookManagerObject.AddComponent<BookManager>();
        // Maps field of view to a z position. Both keys have zero tangents, so a view of 60,
        // halfway between 30 and 90, gives 0.4, halfway between 0.5 and 0.3.
        Set(bookManager, "_fovZPositionCurve", new AnimationCurve(new Keyframe(30f, 0.5f), new Keyframe(90f, 0.3f)));
        // The outline volume is a child of the manager.
        Set(bookManager, "_outlineVolume", Add("Outline Volume", bookManagerObject));

        // The book is held in the player's view: it joins the player's own locator.
        PlayerServiceLocator player = Root.GetComponentInChildren<PlayerServiceLocator>(true);
        GameObject bookObject = Add("Handbook", player != null ? player.gameObject : null);
        // BookFill gives every empty UI field of BookUI a child before the pages are set up.
        var book = BookFill(bookObject.AddComponent<BookUI>());
        // Sets the animator to one on the book's own object, in place of any child Animator
        // BookFill made for this field.
        Set(book, "_bookAnimator", bookObject.AddComponent<Animator>());

        // A page whose manager the scene lacks stays out of the book (its bookmark does nothing).
        bool Has<TManager>() where TManager : Component => Root.GetComponentInChildren<TManager>(true) != null;
        (string field, System.Type type, bool needed)[] pages =
        {
            ("_mainPage", typeof(BookMainPage), true), ("_warehousePage", typeof(BookWarehousePage), Has<WarehouseManager>()),
            ("_orderPage", typeof(BookOrderPage), Has<OrderSign>()), ("_shopPage", typeof(BookShopPage), Has<ShopManager>()),
            ("_eventsPage", typeof(BookEventsPage), Has<WorldEventsManager>()), ("_nugatPage", typeof(BookNugatPage), true),
            ("_recipePage", typeof(BookRecipesPage), Has<Manufacture.RecipeManager>()), ("_statsPage", typeof(BookStatsPage), Has<OrdersManager>()),
            ("_encyclopediaPage", typeof(EncyclopediaPage), true), ("_progressTreePage", typeof(BookProgressTreePage), Has<ShopManager>() && Has<QuestManager>())
        };
        // Every page gets a bookmark and an Open call. The page object itself is made only when it
        // is needed.
        foreach ((string field, System.Type type, bool needed) in pages)
        {
            // "_mainPage" gives 'M' + "ainPage", which is "MainPage". The bookmark is "MainPage
            // Bookmark", its field is "_mainPageBookMark" and its click calls "OpenMainPage".
            string name = char.ToUpper(field[1]) + field.Substring(2);
            var bookmark = BookFill(BookPart<ButtonSelector>(book.gameObject, name + " Bookmark"));
            Set(book, field + "BookMark", bookmark);
            bookmark.gameObject.AddComponent<Button>().onClick.AddPersistentListener(book, "Open" + name);
            if (needed)
                Set(book, field, BookFill((BaseBookPage)BookChild(book.gameObject, name).AddComponent(type)));
        }
        // The main page is always built, so this GetField never returns null.
        Set(EngineLoop.GetField(book, "_mainPage"), "_myFactoryPanel", BookFill(BookPart<PlayerFactorySummary>(book.gameObject, "My Factory")));
        // The shop page shows the shop's own lists and price label (the shop's area builds them).
        if (EngineLoop.GetField(book, "_shopPage") is BookShopPage shopPage)
        {
            // The shop page is built only when a ShopManager exists, so the shop is found here.
            ShopManager shop = Root.GetComponentInChildren<ShopManager>(true);
            // When the shop's parent is unset, falls back to the page's own "_shopContent" child
            // made by BookFill.
            Set(shopPage, "_shopContent", EngineLoop.GetField(shop, "_shopContentParent") ?? shopPage.transform.Find("_shopContent"));
            Set(shopPage, "_cartContent", EngineLoop.GetField(shop, "_cartContentParent") ?? shopPage.transform.Find("_cartContent"));
            // Falls back to the price label the page already holds.
            Set(shopPage, "_finalPriceInfo", EngineLoop.GetField(shop, "_finalPriceInfo") ?? EngineLoop.GetField(shopPage, "_finalPriceInfo"));
            // The buy button completes the transaction, and leaving the input field calls
            // OnTextFieldChange.
            BookButton(shopPage.gameObject, "Buy", shopPage, nameof(BookShopPage.OnCompleteTransaction));
            ((TMP_InputField)EngineLoop.GetField(shopPage, "_inputField")).onEndEdit.AddPersistentListener(shopPage, nameof(BookShopPage.OnTextFieldChange));
        }
        // The warehouse page lists a row per stock, a click on the row shows it in the details;
        // rows and details carry the robot's fetch buttons.
        if (EngineLoop.GetField(book, "_warehousePage") is BookWarehousePage warehousePage)
        {
            // A row prefab whose button shows that row in the details.
            var row = Prefab("Warehouse Item").AddComponent<WarehouseItem>();
            BookButton(row.gameObject, "Show Details", row, nameof(WarehouseItem.SetItemDetails));
            Set(warehousePage, "_warehouseItemPrefab", BookFill(row));
            // The details are a WarehouseItem of their own on the page, filled like the row.
            Set(warehousePage, "_warehouseItemDetails", BookFill(BookPart<WarehouseItem>(warehousePage.gameObject, "Item Details")));
        }
        // The events page shows the current event's newspaper page and a row per past event.
        if (EngineLoop.GetField(book, "_eventsPage") is BookEventsPage eventsPage)
            Set(eventsPage, "_pastEventItemPrefab", BookFill(Prefab("Past Event").AddComponent<PastEventItem>()));
        // The order page exists only when an OrderSign does, so the lookup finds one.
        if (EngineLoop.GetField(book, "_orderPage") is BookOrderPage orderPage)
            Set(orderPage, "_orderSign", Root.GetComponentInChildren<OrderSign>(true));
        if (EngineLoop.GetField(book, "_progressTreePage") is BookProgressTreePage treePage)
            BuildProgressTreePage(treePage);
        if (EngineLoop.GetField(book, "_recipePage") is BookRecipesPage recipePage)
            BuildRecipePage(recipePage);
        // The robot's (Nugat) page adds automations into the robot's automation editor.
        if (EngineLoop.GetField(book, "_nugatPage") is BookNugatPage nugatPage && Root.GetComponentInChildren<AutomationEditor>(true) is { } automationEditor)
        {
            // Wired only when both the page and an automation editor exist. Otherwise the page
            // keeps whatever BookFill gave it.
            Set(nugatPage, "_automationEditor", automationEditor);
            Set(nugatPage, "_automationItemPrefab", AutomationItemPrefab);
            Set(nugatPage, "_spawnContent", AutomationList);
            // The add button calls OnAddNewAutomation.
            BookButton(nugatPage.gameObject, "Add Automation", nugatPage, nameof(BookNugatPage.OnAddNewAutomation));
        }
        if (EngineLoop.GetField(book, "_statsPage") is BookStatsPage statsPage)
        {
            // Reads the stat from the press forms' `_madeChocolateBars` field.
            Set(statsPage, "_madeChocolateBars", BookStat<PressForm>("_madeChocolateBars", "Made Chocolate Bars"));
            // The page's field and the vending machines' field have different names.
            Set(statsPage, "_chocomatSolds", BookStat<ChocolateVendingMachine>("_soldChocolatesAchievement", "Chocomat Solds"));
            // A row prefab for the stats list.
            Set(statsPage, "_additionalInfoFieldPrefab", BookFill(Prefab("Stats Row").AddComponent<AdditionalInfoField>()));
        }
    }

    /// <summary>The stat asset the page counts: the one the machines record, shared by every one of them.</summary>
    private ActionStat BookStat<T>(string field, string name) where T : Component
    {
        // Includes inactive objects. Zero owners still yield a stat.
        T[] owners = Root.GetComponentsInChildren<T>(true);
        // Takes the first stat already set on any owner.
        ActionStat stat = owners.Select(owner => (ActionStat)EngineLoop.GetField(owner, field)).FirstOrDefault(item => item != null);
        if (stat == null)
        {
            // No owner has one, so a new asset named after the row is created.
            stat = ScriptableObject.CreateInstance<ActionStat>();
            stat.name = name;
        }
        // Owners without a stat get the shared one. Owners that hold their own keep it.
        foreach (T owner in owners.Where(owner => EngineLoop.GetField(owner, field) == null))
            Set(owner, field, stat);
        return stat;
    }

    /// <summary>B2: the recipes page lists the recipes; its calculator scales one for 1..8 batches and pins it as a sticky note.</summary>
    private void BuildRecipePage(BookRecipesPage page)
    {
        // The recipe page is built only when a RecipeManager exists, so it is found here.
        var recipeManager = Root.GetComponentInChildren<Manufacture.RecipeManager>(true);
        // The book's rows read how each required ingredient shows: a weight range.
        foreach (RecipeContainer recipe in recipeManager.GetComponentsInChildren<RecipeContainer>(true))
        {
            // Each recipe's category, as its asset names it: chocolates, fillings, the rest.
            IngredientType result = recipe.Result.IngredientParameters.Type;
            // Chocolate maps to Chocolate, Caramel maps to Filling, and everything else maps to
            // Other.
            Set(recipe, "_recipeCategory", result == IngredientType.Chocolate ? RecipeCategory.Chocolate : result == IngredientType.Caramel ? RecipeCategory.Filling : RecipeCategory.Other);
            // Only ingredients without info get one, so running this twice adds no duplicates.
            foreach (Ingredient ingredient in recipe.RequiredIngredients.Where(item => item.GetComponent<IngredientRecipeAdditionalInfo>() == null))
                Set(ingredient.gameObject.AddComponent<IngredientRecipeAdditionalInfo>(), "_unitType", UnitType.Weight);
        }

        GameObject stepPrefab = Prefab("Recipe Step");
        // One step prefab shared by the recipe rows, the calculator and the sticky note.
        var step = BookFill(stepPrefab.AddComponent<RecipeBookStep>());
        GameObject processStep = Prefab("Recipe Process Step");
        BookFill(processStep.AddComponent<RecipeBookProcessStepUI>());

        GameObject recipeBookPrefab = Prefab("Recipe");
        var recipeBook = BookFill(recipeBookPrefab.AddComponent<RecipeBook>());
        // The rows read ingredients from the manager's database.
        recipeBook.IngredientsDatabase = (IngredientsDatabase)EngineLoop.GetField(recipeManager, "_ingredientsDatabase");
        Set(recipeBook, "_recipeBookStepPrefab", step);
        Set(recipeBook, "_plusBookStepPrefab", Prefab("Plus"));
        BookButton(recipeBookPrefab, "Show Recipe", recipeBook, nameof(RecipeBook.OnRecipeClick));
        Set(page, "_recipeBookPrefab", recipeBook);
        // The fixer sits on its own RectTransform child of the page.
        Set(page, "_layoutGroupFixer", BookPart<RectTransform>(page.gameObject, "Layout Fixer").gameObject.AddComponent<LayoutGroupFixer>());
        // Picks the page's first dropdown, which BookFill made. The calculator is added below this
        // point, so its parts are not yet there to be picked.
        page.GetComponentInChildren<TMP_Dropdown>(true).onValueChanged.AddListener(_ => page.OnDropdownChange());

        // The calculator's fields are filled first. The lines below then move and wire the
        // children BookFill named after them.
        var calculator = BookFill(BookPart<RecipeCalculator>(page.gameObject, "Recipe Calculator"));
        Set(calculator, "_recipeBookStepPrefab", step);
        Set(calculator, "_recipeBookProcessStepPrefab", processStep.GetComponent<RecipeBookProcessStepUI>());
        Set(calculator, "_separatorPrefab", Prefab("Separator"));
        // The tempering labels lie under the temperatures object the calculator switches off.
        Transform temperatures = ((GameObject)EngineLoop.GetField(calculator, "_temperaturesObject")).transform;
        // These labels are moved under the temperatures object, so switching it off hides them
        // too.
        calculator.transform.Find("_temperingTemperature").SetParent(temperatures, false);
        calculator.transform.Find("_crystalizedTemperature").SetParent(temperatures, false);
        var mass = calculator.transform.Find("_chocolateMassSlider").GetComponent<Slider>();
        // The chocolate mass slider runs up to 500.
        mass.maxValue = 500f;
        // A runtime listener that ignores the value and has the calculator reread the slider.
        mass.onValueChanged.AddListener(_ => calculator.OnChocolateSliderChange());
        calculator.transform.Find("_toggle").GetComponent<Toggle>().onValueChanged.AddListener(calculator.OnToggleChange);
        // Two buttons step the number of batches up and down.
        BookButton(calculator.gameObject, "More Batches", calculator, nameof(RecipeCalculator.AddAmount));
        BookButton(calculator.gameObject, "Fewer Batches", calculator, nameof(RecipeCalculator.SubtractAmount));
        Set(page, "_recipeCalculator", calculator);

        GameObject notePrefab = Prefab("Sticky Note");
        var note = BookFill(notePrefab.AddComponent<StickyNoteUI>());
        Set(note, "_recipeBookStepPrefab", step);
        // The manager copies this note prefab for each sticky note.
        Set(Add("StickyNotesManager").AddComponent<StickyNotesManager>(), "_stickyNoteUIPrefab", note);
    }
    private static void BuildProgressTreePage(BookProgressTreePage page)
    {
        // One level: a button and a tree, both for level 1.
        var button = BookFill(BookPart<ReputationLevelButton>(page.gameObject, "Level 1"));
        Set(button, "_bookProgressTreePage", page);
        Set(button, "_level", 1);
        var tree = BookFill(BookPart<ProgressTree>(page.gameObject, "Level 1 Tree"));
        Set(tree, "_level", 1);
        // No quests are needed to unlock the tree.
        Set(tree, "_questsToUnlock", new QuestToUnlock[0]);
        Set(tree, "_pagesContoller", BookPart<EncyclopediaPopupPagesController>(tree.gameObject, "Pages"));
        // The page holds this single tree and opens at this button.
        Set(page, "_progressTrees", new[] { tree });
        Set(page, "_startButton", button);
    }

    // ---------------------------------------------------------------- encyclopedia pop-ups

    /// <summary>
    /// The pop-ups join the pop-up system's children: one per type the game queues (a blank page and
    /// a close button each), and the more-info pop-up, which two jars on the chocolate design table show.
    /// </summary>
    private void BuildPopUps()
    {
        // If no PopUpSystem exists, the pop-ups go under the root.
        PopUpSystem system = Root.GetComponentInChildren<PopUpSystem>(true);
        // One pop-up for each of the five queued types.
        foreach (PopupType type in new[] { PopupType.BurntIngredient, PopupType.UnusableMassCreated, PopupType.MixedChocolateTypes, PopupType.HandcraftedIngredients, PopupType.CriticOrders })
        {
            GameObject typed = BookChild(system != null ? system.gameObject : Root, type + " PopUp");
            // Each pop-up starts inactive.
            typed.SetActive(false);
            var typedPopUp = typed.AddComponent<PopUp>();
            Set(typedPopUp, "_popupType", type);
            // The enum name builds the key, for example "PopUps/BurntIngredient".
            Set(typedPopUp, "_encyclopediaEntryTitle", (I2.Loc.LocalizedString)("PopUps/" + type));
            var page = BookPart<Image>(typed, "Page");
            page.sprite = BookBlank;
            // Each has a single page showing the blank sprite.
            Set(typedPopUp, "pages", new[] { page.gameObject });
            BookButton(typed, "Close PopUp", typedPopUp, nameof(PopUp.OnExitButton));
        }
        // The more-info pop-up has no pages of its own. It starts inactive, like the typed ones.
        GameObject popUpObject = BookChild(system != null ? system.gameObject : Root, "More Info PopUp");
        popUpObject.SetActive(false);
        var popUp = BookFill(popUpObject.AddComponent<PopUpMoreInfo>());
        Set(popUp, "pages", new GameObject[0]);
        BookButton(popUpObject, "Close More Info", popUp, nameof(PopUp.OnExitButton));

        // Prefabs for the ingredient page, info rows and ingredient buttons it fills in.
        Set(popUp, "_ingridientPagePrefab", Prefab("Ingredient Page"));
        GameObject field = Prefab("More Info Field");
        Set(popUp, "_additionalInfoFieldPrefab", BookFill(field.AddComponent<AdditionalInfoField>()));
        GameObject button = Prefab("Ingredient Button");
        var ingredientButton = BookFill(button.AddComponent<IngredientButton>());
        // The buttons get an empty ingredients database asset of their own.
        Set(ingredientButton, "_ingredientsDatabase", ScriptableObject.CreateInstance<IngredientsDatabase>());
        Set(popUp, "_ingredientButtonPrefab", ingredientButton);

        // As the scene's serialized data holds them (no constructor runs).
        IngredientParameters Ingredient(IngredientType type, int amount, params IngredientParameters[] inside)
        {
            // GetUninitializedObject runs no constructor or field initializer. Each field the code
            // reads must be set below, and unset fields stay null or zero.
            var ingredient = (IngredientParameters)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(IngredientParameters));
            ingredient.Type = type;
            ingredient.Quality = IngredientQuality.Basic;
            ingredient.Consistency = Consistency.Whole;
            // The amount that BookJar sums for the jar's total.
            ingredient.Amount = new ReferenceValue<int>(amount);
            ingredient.Temperature = new ReferenceValue<float>(20f, false, 20f, 200f);
            // Nested ingredients go in this list, so the parameters can form a tree.
            ingredient.IngredientsInside = new ObservableList<IngredientParameters>();
            // An empty array, so the parameters field is never null.
            Set(ingredient, "Parameters", new IParameter[0]);
            foreach (IngredientParameters item in inside)
                ingredient.IngredientsInside.Add(item);
            return ingredient;
        }
        // Cocoa 300 holds sugar 50 and vanilla 10 inside it, and milk 100 sits beside it.
        BookJar("Cocoa Jar", new Vector3(-2.6f, 1f, 2.7f), Ingredient(IngredientType.Cocoa, 300, Ingredient(IngredientType.Sugar, 50), Ingredient(IngredientType.Vanilla, 10)), Ingredient(IngredientType.Milk, 100));
        // An empty jar, with no ingredients.
        BookJar("Empty Jar", new Vector3(-2.65f, 1f, 3.2f));
    }

    /// <summary>A jar the player looks at and asks for more info (the Fire action) on what it holds.</summary>
    private void BookJar(string name, Vector3 position, params IngredientParameters[] ingredients)
    {
        GameObject jar = Add(name);
        jar.transform.position = position;
        var showMore = jar.AddComponent<ShowMoreContainerInfoAction>();
        // An empty hand's MoreInfo interaction runs ShowMoreContainerInfoAction. The jar's box is
        // 0.15 x 0.2 x 0.15.
        SceneItems.Item(jar, SceneItems.Data(name), SceneItems.Info((SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(showMore, InteractionType.MoreInfo))), new Vector3(0.15f, 0.2f, 0.15f));
        var container = jar.AddComponent<IngredientContainer>();
        // Sums only the top-level amounts, so the cocoa jar holds 300 + 100 = 400 and the empty
        // jar holds 0. The range is 0 to 1000.
        container.Amount = new ReferenceValue<int>(ingredients.Sum(item => item.Amount.Value), true, 0, 1000);
        container.IngredientsParameters = new ObservableList<IngredientParameters>();
        foreach (IngredientParameters ingredient in ingredients)
            container.IngredientsParameters.Add(ingredient);
        container.Rigidbody = jar.AddComponent<Rigidbody>();
        container.DefaultTemperature = 20f;
        // An empty list, so nothing is added when the scene starts.
        Set(container, "IngredientsToAddOnStart", new List<Ingredient>());
        // The guid comes from the jar's name, for example "Cocoa Jar Container", so jars with
        // distinct names get distinct guids.
        Set(jar.AddComponent<IngredientContainerSaveService>(), "_guid", name + " Container");
    }
}
