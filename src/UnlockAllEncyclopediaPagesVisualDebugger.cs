/*
 * Adds one button that asks the pop-up manager to unlock all pop-ups. No button is added when the
 * manager is not injected, and the action checks for it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockAllEncyclopediaPagesVisualDebugger : VisualDebugger
{
    [ServiceLocatorComponent] protected PopUpManager _popUpManager;

    public override void CustomStart()
    {
        base.CustomStart();

        if (_popUpManager == null)
            return;

        AddButton(this, (Button button) => UnlockAllPages(), buttonText: "Unlock All Pages");
    }

    void UnlockAllPages()
    {
        if (_popUpManager == null)
            return;

        _popUpManager.UnlockAllPopups();
    }
}
