/*
 * Hands the attached heatable item to a serialized heater and clears it on detach; with no heater
 * set, items can be neither attached nor detached here.
 */
using System.Linq;
using UnityEngine;

public class HeatableDropItemTarget : DropItemTarget<IHeatable>
{
    [SerializeField]
    private Heater _heater = null;

    public override bool TryAttachContainer(IDroppableOnTarget droppableOnTarget, PickupAction pickupAction, bool setParent = false)
    {
        if (_heater == null)
        {
            return false;
        }

        if(!base.TryAttachContainer(droppableOnTarget, pickupAction))
        {
            return false;
        }

        // Takes the first heatable entry in the set, which may not be the one just attached when
        // several items are present.
        var item = _items.FirstOrDefault(itemOnTarget => itemOnTarget.Droppable is IHeatable)?.Droppable as IHeatable;
        if(item is null)
        {
            return false;
        }
        _heater.SetHeatable(item);

        return true;
    }

    protected override void DetachContainer(PickupAction pickupAction)
    {
        if (_heater == null)
        {
            return;
        }

        base.DetachContainer(pickupAction);

        // Clears the heater after the base detach, even when the action had no entry.
        _heater.ClearHeatable();
    }
}
