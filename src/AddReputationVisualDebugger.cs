/*
 * Adds three debug buttons that raise reputation by 10, 100 or 1000 through the injected
 * reputation manager, with no notification shown but change events still raised.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddReputationVisualDebugger : VisualDebugger
{
    [ServiceLocatorComponent] ReputationManager _reputationManager;

    public override void CustomStart()
    {
        base.CustomStart();

        AddButton(this, (Button button) => AddReputation(10), buttonText: "10");
        AddButton(this, (Button button) => AddReputation(100), buttonText: "100");
        AddButton(this, (Button button) => AddReputation(1000), buttonText: "1000");
    }

    void AddReputation(int reputation)
    {
        _reputationManager.ChangeReputation(reputation, showNotification: false, callEventsOnChange: true);
    }
}
