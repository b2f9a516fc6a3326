/*
 * An asset, created from the editor's asset menu, that holds two ItemData references. They are set
 * in the inspector and are read-only from code.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

[CreateAssetMenu(fileName = "Universal Item Datas", menuName = "ScriptableObjects/Items/Universal Item Datas")]

public class UniversalItemDatas : ScriptableObject
{
    [field: SerializeField] public ItemData EveryObject { get; private set; }
    [field: SerializeField] public ItemData HologramObject { get; private set; }
}
