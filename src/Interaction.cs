/*
 * Odin-serialized asset pairing a list of interaction keys with a tooltip and an action;
 * OdinSerialize lets these interface-typed fields be stored.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

[CreateAssetMenu(fileName = "Interaction", menuName = "ScriptableObjects/Items/Interactions")]
public class Interaction : SerializedScriptableObject
{
    public List<InteractionType> InteractionKeys;
    [OdinSerialize] public IItemInteractionTooltip Tooltip;
    [OdinSerialize] public IAction Action;
}
