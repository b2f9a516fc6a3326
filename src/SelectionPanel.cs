/*
 * When enabled, collects every SelectionSwitch below the panel, inactive ones included, and has
 * each load its list. On a change notification, it refreshes the matching switch and every switch
 * after it in that order, so later switches follow changes made to earlier ones.
 */
using UnityEngine;
using TMPro;

public class SelectionPanel : MonoBehaviour
{
    [SerializeField]
    private SelectionSwitch[] _selectionSwitches;

    private void OnEnable()
    {
        _selectionSwitches = GetComponentsInChildren<SelectionSwitch>(true);

        foreach (var selectionSwitch in _selectionSwitches)
        {
            selectionSwitch.GetListByTypeOfSwitch();
        }
    }

    public void SelectionSwitchChangesNotifier(SwitchType switchType)
    {
        // Changes to either shape type cause no refresh.
        if (switchType == SwitchType.ShapeOfPartOfObject || switchType == SwitchType.ShapeObject)
        {
            return;
        }

        // index ends one past the first matching switch. With switches A, B, C, D and a match on B
        // it is 2, so C and D refresh next; with no match it equals the length and nothing more
        // runs.
        int index = 0;
        foreach (var selectionSwitch in _selectionSwitches)
        {
            index++;
            if (selectionSwitch.SwitchType == switchType)
            {
                selectionSwitch.RefreshListUnderType(switchType);
                break;
            }
        }

        if (index < _selectionSwitches.Length)
        {
            for (int i = index; i < _selectionSwitches.Length; i++)
            {
                _selectionSwitches[i].RefreshListUnderType(_selectionSwitches[i].SwitchType);
            }
        }
    }
}
