/*
 * Refills a dispenser from whatever the caller holds, usually after a yes/no confirmation window.
 * An empty hand asks for confirmation and then calls Refill(-1). A DispenserRefill with
 * ingredients is compared with the dispenser's first ingredient: a match asks with _title, a
 * mismatch asks with the refill title and description, and an empty dispenser is filled without
 * asking.
 */
using Sirenix.OdinInspector;
using UnityEngine;


public class RefillDispenserAction : BaseAction
{
    [ServiceLocatorComponent]
    private ModalWindowManager _modalWindowManager;

    [Header("Modal window texts")]
    [SerializeField] private I2.Loc.LocalizedString _title;
    [SerializeField] private I2.Loc.LocalizedString _titleRefil;
    [SerializeField] private I2.Loc.LocalizedString _descryptionRefil;


    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        base.Perform(playerServiceLocator, interactionItem, caller);

        // Interactions with anything other than a dispenser do nothing.
        if (!interactionItem.TryGetServiceLocatorComponent(out Dispenser dispenser, false, true)) return;

        // The empty-hand check comes first, so an empty hand never reaches the DispenserRefill
        // branch.
        if (caller.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, true, true) && itemDataContainer.ItemData is EmptyHand)
        {
            _modalWindowManager.CreateModalWindowYesNo(() => dispenser.Refill(-1), null, _title);
            return;
        }

        if (caller.TryGetServiceLocatorComponent(out DispenserRefill dispenserRefill, true, true))
        {
            // A refill with no ingredients leaves the dispenser unchanged.
            if (dispenserRefill.IngredientsParameters is null || dispenserRefill.IngredientsParameters.Count <= 0) return;
            if (dispenser.IngredientsParameters is not null && dispenser.IngredientsParameters.Count > 0)
            {
                // Only the first ingredient of each side is compared; a mismatch uses the separate
                // title and description for this case.
                if (IngredientUtilities.IsEqualTo(dispenserRefill.IngredientsParameters[0], dispenser.IngredientsParameters[0]))
                {
                    _modalWindowManager.CreateModalWindowYesNo(() => dispenser.Fill(dispenserRefill), null, _title);
                }
                else
                {
                    _modalWindowManager.CreateModalWindowYesNo(() => dispenser.Fill(dispenserRefill), null, _titleRefil, _descryptionRefil);
                }
            }
            else
            {
                // A dispenser with no ingredients is filled immediately, with no window shown.
                dispenser.Fill(dispenserRefill);
            }
        }
    }
}
