// The engine's part: the player (camera, hand, selection, interaction, input), a table with a few items, and the garbage can.
using System;
using BELMETO.VirtualControllers;
using Cinemachine;
using UnityEngine;

public partial class FactoryScene
{
    /// <summary>
    /// The player stands at the origin looking along +Z, eyes 1.7 m up; a table with a cup, a
    /// spoon and rubbish stands 2 m ahead, the garbage can to the left of it.
    /// </summary>
    partial void BuildPlayer()
    {
        // The floor box is 1 m thick and centered 0.5 m down, so its top face lies at y = 0. The
        // player, the garbage can and the machines stand on that face.
        GameObject floor = Add("Floor");
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

        GameObject player = Add("Player");
        PlayerServiceLocator playerLocator = player.AddComponent<PlayerServiceLocator>();
        player.AddComponent<PlayerCameraServiceLocator>();
        // With center 0.9 and height 1.8, the capsule spans y = 0 to 1.8 and rests on the floor's
        // top face. The camera below, at 1.7, sits just under its top.
        CharacterController characterController = player.AddComponent<CharacterController>();
        characterController.center = new Vector3(0f, 0.9f, 0f);
        characterController.height = 1.8f;
        characterController.radius = 0.3f;
        player.AddComponent<GravityCharacterController>();
        player.AddComponent<RewiredVirtualController>();
        // The state machine and the hand are kept in locals because the camera transform they are
        // given is only created further down.
        PlayerStateMachine stateMachine = player.AddComponent<PlayerStateMachine>();
        player.AddComponent<PlayerInputBlocker>();
        player.AddComponent<PlayerInputReader>();
        player.AddComponent<InteractableDetector>();
        player.AddComponent<InteractableSelector>();
        // Nine slots by default; QuickBarSlots can set another count on the finished scene.
        Set(player.AddComponent<PlayerQuickAccessItemsBar>(), "_amountOfSlots", 9);
        CharacterHand hand = player.AddComponent<CharacterHand>();
        player.AddComponent<PickingUpItemControllerForPlayer>();
        player.AddComponent<PlayerInteraction>();

        GameObject camera = Add("PlayerCamera", player);
        camera.transform.localPosition = new Vector3(0f, 1.7f, 0f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<MainCamera>();
        camera.AddComponent<CinemachineFreeLook>();
        // Both assignments must come after the camera object exists, since each takes its
        // transform.
        Set(stateMachine, "_cameraTransform", camera.transform);
        Set(hand, "_camera", camera.transform);

        // The empty hand is an item of its own: the actions with nothing held are read with it.
        GameObject emptyHand = Add("EmptyHand", player);
        ServiceLocator emptyHandLocator = emptyHand.AddComponent<ServiceLocator>();
        EmptyHand emptyHandData = SceneItems.Data<EmptyHand>("EmptyHand");
        emptyHand.AddComponent<ItemDataContainer>().ItemData = emptyHandData;
        // The hand gets the empty hand's locator, not its data. emptyHandData is reused below as
        // the key for picking items up with nothing held.
        Set(hand, "_emptyHand", emptyHandLocator);

        // A PlayerManager must already be under Root when this runs; inactive ones count, since
        // the search includes them. It is handed this player's locator as the local player.
        Set(Root.GetComponentInChildren<PlayerManager>(true), "_localPlayer", playerLocator);

        // The item data named "All" is a second key for pickups here. It is also the only key for
        // the table's and the garbage can's actions.
        ItemData anyItem = SceneItems.Data("All");
        // Builds a loose item that can be picked up, put down and dropped. Pickup answers the
        // primary interaction both with the empty hand and with the "All" data. The item's data is
        // registered in ItemDatabase under its Guid; the indexer replaces any earlier entry with
        // that Guid. All three items built with it get the same 0.2 m box.
        ServiceLocator Pickable(string name, Vector3 position, ItemData data)
        {
            GameObject item = Add(name);
            item.transform.position = position;
            PickupAction pickup = item.AddComponent<PickupAction>();
            item.AddComponent<PutDownAction>();
            item.AddComponent<DropAction>();
            Interaction pickupInteraction = SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction);
            ItemDatabase.Entries[data.Guid] = data;
            return SceneItems.Item(item, data, SceneItems.Info((emptyHandData, pickupInteraction), (anyItem, pickupInteraction)), Vector3.one * 0.2f);
        }

        // The cup is an empty container, so it shows its rows and can be set on the table.
        ItemData cupData = SceneItems.Data("Cup");
        // With the sizes given to SceneItems.Item, the cup's 0.2 m box centered at 0.95 reaches
        // down to 0.85. That is the top of the table's 0.1 m slab, which is centered at 0.8.
        ServiceLocator cup = Pickable("Cup", new Vector3(0.5f, 0.95f, 2f), cupData);
        IngredientContainer cupContainer = cup.gameObject.AddComponent<IngredientContainer>();
        // The cup starts empty, with an amount range of 0 to 500.
        cupContainer.Amount = new ReferenceValue<int>(0, true, 0, 500);
        cupContainer.IngredientsParameters = new ObservableList<IngredientParameters>();
        cupContainer.Rigidbody = cup.gameObject.AddComponent<Rigidbody>();
        Set(cup.gameObject.AddComponent<IngredientContainerSaveService>(), "_guid", "Cup Container");
        cup.gameObject.AddComponent<ShowObjectInfo>();
        // The spoon and the rubbish get only the pickup setup: no container, rigidbody or info
        // display.
        Pickable("Spoon", new Vector3(-0.5f, 0.95f, 2f), SceneItems.Data("Spoon"));
        Pickable("Rubbish", new Vector3(-0.3f, 0.95f, 1.8f), SceneItems.Data("Rubbish"));

        GameObject table = Add("Table");
        table.transform.position = new Vector3(0f, 0.8f, 2f);
        DropItemOnTargetAction dropOnTable = table.AddComponent<DropItemOnTargetAction>();
        ServiceLocator tableLocator = SceneItems.Item(table, SceneItems.Data("Table"),
            SceneItems.Info((anyItem, SceneItems.Interaction(dropOnTable, InteractionType.PrimaryInteraction))), new Vector3(1.6f, 0.1f, 0.8f));
        GameObject spot = Add("Spot", table);
        // A local offset of 0.15 on a table at 0.8 puts the spot at y = 0.95, the height the cup
        // starts at.
        spot.transform.localPosition = new Vector3(0f, 0.15f, 0f);
        AnimationsContainer spots = table.AddComponent<AnimationsContainer>();
        // One animation target, paired with the "All" data, so every dropped item is matched to
        // the same single spot.
        Set(spots, "_targetsForAnimation", new System.Collections.Generic.List<TargetsForAnimation> { new TargetsForAnimation { target = spot.transform, item = anyItem } });
        DropItemTarget tableTarget = table.AddComponent<DropItemTarget>();
        // The drop action answers any held item, but the target's allowed list holds only the
        // cup's data.
        Set(tableTarget, "_itemsAllowed", new System.Collections.Generic.List<ItemData> { cupData });
        // Several items may be attached at once, and all of them share the one spot.
        Set(tableTarget, "_canAttachMultipleItems", true);
        Set(tableTarget, "_animationsContainer", spots);
        Set(table.AddComponent<DropItemTargetSaveService>(), "_guid", "Table Target");

        // The garbage can takes the same "All" data as the key for its throw-out action.
        BuildGarbageCan(anyItem);
    }

    /// <summary>The scene file of the tutorial: its tutorial manager starts with the tutorial on.</summary>
    public static void TutorialScene(FactoryScene scene) => Set(scene.Root.GetComponentInChildren<TutorialManager>(true), "IsTutorial", true);

    /// <summary>A scene whose quick access bar has that many slots.</summary>
    public static Action<FactoryScene> QuickBarSlots(int slots) => scene => Set(scene.Root.GetComponentInChildren<PlayerQuickAccessItemsBar>(true), "_amountOfSlots", slots);

    /// <summary>
    /// The garbage can takes any held item; its lid plays a sound on opening and closing.
    /// </summary>
    private void BuildGarbageCan(ItemData anyItem)
    {
        // At x = -2 the can stands clear of the table, whose 1.6 m width spans x = -0.8 to 0.8.
        GameObject can = Add("GarbageCan");
        can.transform.position = new Vector3(-2f, 0f, 2f);
        ThrowOutRubbishAction throwOut = can.AddComponent<ThrowOutRubbishAction>();
        SceneItems.Item(can, SceneItems.Data("GarbageCan"),
            SceneItems.Info((anyItem, SceneItems.Interaction(throwOut, InteractionType.PrimaryInteraction))), new Vector3(0.6f, 1f, 0.6f));
        // The box SceneItems.Item put on the can is 1 m tall. Raising its center by 0.5 moves its
        // base from y = -0.5 up to the floor at 0.
        can.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        GarbageCan garbageCan = can.AddComponent<GarbageCan>();
        // The can starts empty, with room from 0 to 10000. With multiple ingredients allowed, it
        // can hold several kinds at once.
        garbageCan.Amount = new ReferenceValue<int>(0, true, 0, 10000);
        garbageCan.IngredientsParameters = new ObservableList<IngredientParameters>();
        garbageCan.CanStoreMultipleIngredients = true;
        can.AddComponent<ShowObjectInfo>();

        GameObject lid = Add("Lid", can);
        // The lid sits at y = 1, the top of the can's box.
        lid.transform.localPosition = new Vector3(0f, 1f, 0f);
        // One AudioPlayer on the can and one AudioSource on the lid serve both opening and
        // closing; only the two sound assets differ.
        AudioPlayer audioPlayer = can.AddComponent<AudioPlayer>();
        AudioSource audioSource = lid.AddComponent<AudioSource>();
        Set(garbageCan, "_lidTransform", lid.transform);
        Set(garbageCan, "_audioPlayerOpen", audioPlayer);
        Set(garbageCan, "_audioSourceOpen", audioSource);
        Set(garbageCan, "_audioStorageOpen", SceneItems.Sound(lid, "GarbageCanOpen"));
        Set(garbageCan, "_audioPlayerClose", audioPlayer);
        Set(garbageCan, "_audioSourceClose", audioSource);
        Set(garbageCan, "_audioStorageClose", SceneItems.Sound(lid, "GarbageCanClose"));
    }
}
