/*
 * Catalogue entry for one packaging decal; SetGuid fills the Guid only when it is empty, so saved
 * layouts keep matching it.
 */
using System;
using UnityEngine;

[Serializable]
public class PackagingElementInfo
{
    #region Variables

    public Material DecalMaterial;
    public Sprite Icon;
    [Range(0, 5)] public int ReputationLevel;
    
    [SerializeField]
    public string Guid;

    public void SetGuid()
    {
        if ( !string.IsNullOrEmpty(Guid)) return;
        Guid = System.Guid.NewGuid().ToString();
    }
    
    bool _guidIsEmpty => string.IsNullOrEmpty(Guid);
    
    [Range(1, 10)]
    public int PlaceCost = 1;

    #endregion
}
