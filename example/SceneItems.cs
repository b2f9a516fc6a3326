// The engine's part: makes item assets and item objects as the project's assets and prefabs would hold them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SceneItems
{
    /// <summary>An item asset with its ids and name; Guid defaults to the id.</summary>
    public static T Data<T>(string id, string guid = null) where T : ItemData
    {
        T data = ScriptableObject.CreateInstance<T>();
        data.name = id;
        data.Id = id;
        data.Guid = guid ?? id;
        data.Name = id;
        return data;
    }

    public static ItemData Data(string id, string guid = null) => Data<ItemData>(id, guid);

    /// <summary>One interaction asset: the action offered on these inputs.</summary>
    public static Interaction Interaction(IAction action, params InteractionType[] keys)
    {
        Interaction interaction = ScriptableObject.CreateInstance<Interaction>();
        interaction.InteractionKeys = keys.ToList();
        interaction.Action = action;
        return interaction;
    }

    /// <summary>
    /// What an item offers, by the item in hand (an EmptyHand asset for an empty hand, an item
    /// with Id "All" for any held item).
    /// </summary>
    public static InteractionInfo Info(params (ItemData inHand, Interaction interaction)[] entries)
    {
        InteractionInfo info = ScriptableObject.CreateInstance<InteractionInfo>();
        foreach ((ItemData inHand, Interaction interaction) in entries)
        {
            if (!info.Interactions.TryGetValue(inHand, out List<Interaction> list))
                info.Interactions[inHand] = list = new List<Interaction>();
            list.Add(interaction);
        }
        return info;
    }

    /// <summary>
    /// Makes the object an item the player can look at: ItemServiceLocator, ItemDataContainer,
    /// ItemInfo, VisualItemService, a box collider with ItemDetectable, and an ItemSaveService
    /// with a fixed GUID (the object's name). An item that can be dropped lists its DropAction
    /// (WithDrop).
    /// </summary>
    public static ServiceLocator Item(GameObject item, ItemData data, InteractionInfo info, Vector3 size)
    {
        WithDrop(item, info);
        ItemServiceLocator locator = item.AddComponent<ItemServiceLocator>();
        ItemDataContainer container = item.AddComponent<ItemDataContainer>();
        container.ItemData = data;
        FactoryScene.Set(container, "_interactionInfo", info);
        item.AddComponent<ItemInfo>();
        FactoryScene.Set(item.AddComponent<VisualItemService>(), "_model", item);
        FactoryScene.Set(item.AddComponent<ItemSaveService>(), "_guid", item.name);
        item.AddComponent<BoxCollider>().size = size;
        item.AddComponent<ItemDetectable>();
        return locator;
    }

    /// <summary>
    /// Lists the item's DropAction, when it has one, under Drop Item for any held item, so looking
    /// at it the player drops what they hold.
    /// </summary>
    public static InteractionInfo WithDrop(GameObject item, InteractionInfo info)
    {
        if (item.TryGetComponent(out DropAction drop))
            info.Interactions[Data("All")] = new List<Interaction> { Interaction(drop, InteractionType.AdditiveInteraction) };
        return info;
    }

    /// <summary>
    /// An audio storage with one variant of a blank clip of that name.
    /// </summary>
    public static AudioStorage Sound(GameObject owner, string clipName, bool loop = false)
    {
        AudioStorage storage = owner.AddComponent<AudioStorage>();
        FactoryScene.Set(storage, "_audioDatabase", SoundEvent(clipName, loop));
        return storage;
    }

    /// <summary>An audio event asset with one variant of a blank clip of that name, looped or not.</summary>
    public static AudioEvent SoundEvent(string clipName, bool loop = false)
    {
        AudioEventVariant variant = ScriptableObject.CreateInstance<AudioEventVariant>();
        variant.name = clipName;
        FactoryScene.Set(variant, "_clip", AudioClip.Create(clipName, 4410, 1, 44100, false));
        FactoryScene.Set(variant, "_loop", loop);
        AudioEvent audioEvent = ScriptableObject.CreateInstance<AudioEvent>();
        audioEvent.Entries[clipName] = variant;
        return audioEvent;
    }
}
