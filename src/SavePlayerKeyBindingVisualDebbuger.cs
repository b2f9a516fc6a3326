/*
 * Adds a red button that saves the Rewired user data store, which holds key bindings. It does
 * nothing when no store is set.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class SavePlayerKeyBindingVisualDebbuger : VisualDebugger
{
    public override void CustomStart()
    {
        base.CustomStart();

        AddButton(this, (Button button) => Save(), buttonText: "Save Key Bindings", buttonColor: Color.red);
    }

    void Save()
    {
        if (ReInput.userDataStore != null)
        {
            ReInput.userDataStore.Save();
        }
    }
}
