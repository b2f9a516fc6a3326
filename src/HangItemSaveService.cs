/*
 * Saves whether an item hangs by reading its rigidbody's kinematic flag, and on load restores that
 * flag with gravity set to its opposite.
 */
using UnityEngine;

public class HangItemSaveService : ItemAdditionalSaveService<HangItemSaveData>
{
    [SerializeField] private Rigidbody _rigidBody;
    
    protected override HangItemSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info.IsHang = _rigidBody.isKinematic;
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        // E.g. IsHang false turns gravity on and kinematic off, so the item falls; a null or
        // other-type save leaves it hanging.
        if (save is HangItemSaveData hangItemSaveData)
        {
            _rigidBody.useGravity = !hangItemSaveData.IsHang;
            _rigidBody.isKinematic = hangItemSaveData.IsHang;
        }
        else
        {
            _rigidBody.useGravity = false;
            _rigidBody.isKinematic = true;
        }
        
        base.Initialize(save);
    }
}
