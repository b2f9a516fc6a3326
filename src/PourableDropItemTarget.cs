/*
 * Drop target that links a fillable item placed on it to a PouringController. Attaching hands the
 * first IFillable among the target's items to the controller, and detaching clears it. Both
 * overrides do nothing when no controller is assigned.
 */
using DG.Tweening;
using NobleConnection.ClampedValues;
using System.Linq;
using UnityEngine;

public class PourableDropItemTarget : DropItemTarget<IFillable>
{
    [SerializeField] private PouringController _pouringController;

    public override bool TryAttachContainer(IDroppableOnTarget droppableOnTarget, PickupAction pickupAction, bool setParent = false)
    {
        if (_pouringController == null)
        {
            return false;
        }

        if (!base.TryAttachContainer(droppableOnTarget, pickupAction))
        {
            return false;
        }

        // Returns false when no attached item is fillable, even though the base call has already
        // attached it.
        if (_items.FirstOrDefault(itemOnTarget => itemOnTarget.Droppable is IFillable)?.Droppable is not IFillable iFillable)
        {
            return false;
        }

        _pouringController.SetFillable(iFillable);

        return true;
    }

    protected override void DetachContainer(PickupAction pickupAction)
    {
        if (_pouringController == null)
        {
            return;
        }

        base.DetachContainer(pickupAction);

        _pouringController.ClearFillable();
    }

}
