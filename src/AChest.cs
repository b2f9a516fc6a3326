/*
 * Abstract chest container that, after the base start-up, builds its slot list from
 * _amountOfSlots.
 */
using UnityEngine;

public abstract class AChest : AItemContainer
{
    #region Public variables

    public ChestGlobalPanel _chestGlobalPanel;

    #endregion

    #region Public virtual methods

    public override void CustomStart()
    {
        base.CustomStart();
        
        CreateListOfSlots(_amountOfSlots);
    }

    #endregion
}
