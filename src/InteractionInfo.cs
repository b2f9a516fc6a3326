using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// What an item offers when it is looked at, by the data of the item in hand. An EmptyHand key
/// stands for an empty hand, a key whose Id is "All" for any item held.
/// </summary>
[CreateAssetMenu(fileName = "Interaction Info", menuName = "ScriptableObjects/Items/Interaction Info")]
public class InteractionInfo : SerializedScriptableObject
{
    [OdinSerialize] public Dictionary<ItemData, List<Interaction>> Interactions = new Dictionary<ItemData, List<Interaction>>();

    /// <summary>
    /// The interactions for this item in hand come first, then those for any item; a null item
    /// counts as an empty hand.
    /// </summary>
    public List<Interaction> GetInteractions(ItemData itemInHand)
    {
        List<Interaction> interactions = new List<Interaction>();
        if (Interactions == null)
            return interactions;

        bool isHandEmpty = itemInHand == null || itemInHand is EmptyHand;
        foreach (KeyValuePair<ItemData, List<Interaction>> pair in Interactions.Where(pair => pair.Key != null && pair.Value != null))
        {
            bool isForThisItem = isHandEmpty ? pair.Key is EmptyHand : pair.Key == itemInHand;
            if (isForThisItem)
                interactions.InsertRange(0, pair.Value);
            else if (!isHandEmpty && pair.Key.Id == "All")
                interactions.AddRange(pair.Value);
        }

        return interactions;
    }
}
