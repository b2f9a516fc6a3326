/*
 * A ScriptableObject asset, made from the editor's asset menu, that holds three lists of saved
 * layouts: chocolate shapes, packaging elements and decorating elements.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
[CreateAssetMenu(fileName = "Base Design Layouts", menuName = "ScriptableObjects/Design/Base Design Layouts")]
public class BaseDesignLayouts : ScriptableObject
{
    public List<ShapeLayoutSaveInfo> ShapeLayouts = new List<ShapeLayoutSaveInfo>();
    public List<PackagingLayoutSaveInfo> PackagingElementsLayouts = new List<PackagingLayoutSaveInfo>();
    public List<DecoratingLayoutSaveInfo> DecoratingElementsLayouts = new List<DecoratingLayoutSaveInfo>();
}
