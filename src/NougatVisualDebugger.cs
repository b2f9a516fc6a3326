/*
 * Builds debug buttons that unlock AI functions through the AI upgrade manager: one button unlocks
 * all functions, then there is one button for each AIFunctionType value except None. No unlock
 * buttons are added when the manager was not injected. Each per-function button goes through
 * Unlock, which checks again for None and for a missing manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NougatVisualDebugger : VisualDebugger
{
    [ServiceLocatorComponent] AIUpgradeManager _aiUpgradeManager;

    public override void CustomStart()
    {
        base.CustomStart();

        if (_aiUpgradeManager == null)
            return;

        AddButton(this, (Button button) => UnlockAllFunctions(), buttonText: "Unlock All Functions", buttonColor: Color.green);

        // Button order follows the order in which Enum.GetValues yields the values.
        foreach (AIFunctionType aiFunctionType in System.Enum.GetValues(typeof(AIFunctionType)))
        {
            if (aiFunctionType == AIFunctionType.None)
                continue;

            CreateUnlockButtonAction("AI Functions", aiFunctionType);
        }
    }

    void CreateUnlockButtonAction(string cardPath, AIFunctionType aiFunction)
    {
        // The label reads "Unlock AI Functions >>", and the function's name is passed as
        // textOnChildObject.
        AddButton(this, (Button button) => Unlock(aiFunction), buttonText: "Unlock " + cardPath + " >>", textOnChildObject: aiFunction.ToString());
    }

    void CreateUnlockButtonAction(string cardPath, HashSet<AIFunctionType> aiFunction)
    {
       
        // The set must not be empty, because First() throws on an empty sequence. Only the first
        // enumerated function is named on the button, but every function in the set is unlocked.
        AddButton(this, (Button button) => Unlock(aiFunction), buttonText: "Unlock " + cardPath + " >>", textOnChildObject: aiFunction.First().ToString());
    }

    void UnlockAllFunctions()
    {
        if (_aiUpgradeManager == null)
            return;

        _aiUpgradeManager.UnlockAllFunctions();
    }

    void Unlock(HashSet<AIFunctionType> aiFunctions)
    {
        if (aiFunctions == null || aiFunctions.Count <= 0)
            return;

        if (_aiUpgradeManager == null)
            return;

        foreach (AIFunctionType function in aiFunctions)
        {
            Unlock(function);
        }        
    }

    void Unlock(AIFunctionType aiFunction)
    {
        if (aiFunction == AIFunctionType.None)
            return;

        if (_aiUpgradeManager == null)
            return;

        _aiUpgradeManager.UnlockFunction(aiFunction);
    }
}
