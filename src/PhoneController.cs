/*
 * Phone-station part whose interaction check adds the linked station's failure reasons to the base
 * ones.
 */
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

public class PhoneController : MachinePart
{
    [SerializeField]
    private PhoneStation _phoneStation;
    
    public override bool CanBeInteractedWith(out HashSet<FailureReason> reasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        reasons = new();
        
        // The base result is ignored and only the reasons it adds count. A null station skips the
        // station check.
        base.CanBeInteractedWith(out reasons, caller, itemInHand, itemInInteraction);

        if (_phoneStation != null &&
            !_phoneStation.CanBeInteractedWith(out var stationFailureReasons))
        {
            reasons.AddRange(stationFailureReasons);
            
            return false;
        }

        return reasons.Count == 0;
    }
}
