// The engine's part: the scene's shared services (managers, HUD panels, item database), as the scene file would hold them.
using ConsoleDebugging;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FactoryScene
{
    /// <summary>
    /// Every item asset of the scene; areas add theirs (ItemsManager.ItemDataDatabase.Entries).
    /// </summary>
    public ItemDataDatabase ItemDatabase { get; private set; }

    /// <summary>
    /// The managers sit under the scene root without a locator of their own, so the scene's
    /// locator finds them for every [ServiceLocatorComponent] member.
    /// </summary>
    partial void BuildServices()
    {
        // The save manager goes on the scene root itself, while the other managers below sit on a
        // shared Services object.
        Root.AddComponent<SaveManager>();

        GameObject services = Add("Services");
        services.AddComponent<StatsManager>();
        // The player starts with 1000 available funds.
        Set(services.AddComponent<FundsManager>(), "_availableFunds", 1000);
        services.AddComponent<ReputationManager>();
        services.AddComponent<TutorialManager>();
        // The manager's _myFactory field is read back and changed in place, so it must already
        // hold a Factory object once AddComponent returns; if it were null, setting Name would
        // throw.
        var leaderboard = services.AddComponent<LeaderboardManager>();
        ((Factory)EngineLoop.GetField(leaderboard, "_myFactory")).Name = "Chocolate Factory";
        ((Factory)EngineLoop.GetField(leaderboard, "_myFactory")).IsMyFactory = true;
        services.AddComponent<CursorManager>();
        services.AddComponent<GamepadCursorManager>();
        services.AddComponent<CameraManager>();
        services.AddComponent<MovementSettingsManager>();
        services.AddComponent<TimeManager>();
        services.AddComponent<ItemInteractionTooltipManager>();
        services.AddComponent<UITooltipManager>();
        services.AddComponent<LocationsManager>();
        services.AddComponent<PlayerManager>();
        services.AddComponent<AudioPlayer>();
        services.AddComponent<AudioSource>();
        services.AddComponent<UIAudioSource>();
        // The pouring sounds by the poured ingredient's form: a solid one and a liquid one.
        AudioPouringStorage pouringSounds = ScriptableObject.CreateInstance<AudioPouringStorage>();
        // One PouringAudio entry is built for each of the two forms, and each gets a sound event
        // named after its form: Solid gives "PouringSolid" and Liquid gives "PouringLiquid".
        var pouringAudio = new System.Collections.Generic.List<PouringAudio>();
        foreach (PhysicalForm form in new[] { PhysicalForm.Solid, PhysicalForm.Liquid })
        {
            var entry = new PouringAudio();
            Set(entry, "_physicalForm", form);
            Set(entry, "_audioDatabase", SceneItems.SoundEvent($"Pouring{form}", true));
            pouringAudio.Add(entry);
        }
        // The entries are written into the storage asset before that asset is handed to the
        // AudioPouringManager on the next line.
        Set(pouringSounds, "IngredientsAudio", pouringAudio);
        Set(services.AddComponent<AudioPouringManager>(), "_audioPouringDatabase", pouringSounds);

        // Areas that write to ItemDatabase.Entries, such as the robot's pickables and the cocoa
        // sack, need this to have run first, or ItemDatabase is still null when they index it.
        ItemDatabase = ScriptableObject.CreateInstance<ItemDataDatabase>();
        ItemDatabase.name = "Item Data Database";
        Set(services.AddComponent<ItemsManager>(), "_itemDataDatabase", ItemDatabase);

        // The canvas is the parent of the notification, modal, pop-up, fade and info panel objects
        // below, while windows get a separate parent that the WindowManager holds.
        GameObject canvas = Add("MainCanvas");
        GameObject windows = Add("Windows");
        WindowManager windowManager = services.AddComponent<WindowManager>();
        Set(windowManager, "_mainCanvas", canvas);
        Set(windowManager, "_windowsParent", windows.transform);
        services.AddComponent<CrosshairManager>();

        NotificationsSystem notifications = services.AddComponent<NotificationsSystem>();
        GameObject notificationPrefab = Prefab("Notification");
        // The notification prefab is a TextMeshProUGUI component, and side and center
        // notifications get separate parents under the canvas.
        Set(notifications, "_notificationPrefab", notificationPrefab.AddComponent<TextMeshProUGUI>());
        Set(notifications, "_sideNotificationsParent", Add("SideNotifications", canvas).transform);
        Set(notifications, "_centerNotificationsParent", Add("CenterNotifications", canvas).transform);

        GameObject modal = Add("ModalWindow", canvas);
        // The modal window starts inactive, and the ModalWindowManager holds it together with its
        // title, description and yes and no buttons.
        modal.SetActive(false);
        ModalWindowManager modalWindowManager = services.AddComponent<ModalWindowManager>();
        Set(modalWindowManager, "_modalWindow", modal);
        Set(modalWindowManager, "_title", Add("Title", modal).AddComponent<TextMeshProUGUI>());
        Set(modalWindowManager, "_description", Add("Description", modal).AddComponent<TextMeshProUGUI>());
        Set(modalWindowManager, "_yesButton", Add("Yes", modal).AddComponent<Button>());
        Set(modalWindowManager, "_noButton", Add("No", modal).AddComponent<Button>());

        // Pop-ups are the PopUpSystem's children; the book's area adds them there.
        Set(services.AddComponent<PopUpManager>(), "_popUpSystem", Add("PopUpSystem", canvas).AddComponent<PopUpSystem>());

        GameObject fade = Add("Fade", canvas);
        Set(services.AddComponent<FadeOutInManager>(), "_fadeImage", fade.AddComponent<Image>());

        // The info panel of what the player looks at: one row per AdditionalInfoFieldContent.
        GameObject panel = Add("AdditionalInfoPanel", canvas);
        // The info panel also starts hidden, and its rows are made from the AdditionalInfoField
        // prefab built next.
        panel.SetActive(false);
        GameObject row = Prefab("AdditionalInfoField");
        // The field component, not the row GameObject, is passed as the prefab, with its title,
        // value and background already assigned.
        AdditionalInfoField field = row.AddComponent<AdditionalInfoField>();
        Set(field, "_title", Add("Title", row).AddComponent<TextMeshProUGUI>());
        Set(field, "_value", Add("Value", row).AddComponent<TextMeshProUGUI>());
        Set(field, "_background", row.AddComponent<Image>());
        AdditionalInfoPanel infoPanel = services.AddComponent<AdditionalInfoPanel>();
        Set(infoPanel, "_panel", panel);
        Set(infoPanel, "_content", Add("Content", panel).transform);
        Set(infoPanel, "_additionalInfoFieldPrefab", field);

        // The debug manager gets its own object instead of joining the Services object.
        Add("DebugPanel").AddComponent<DebugManager>();
    }
}
