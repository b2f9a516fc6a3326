/*
 * Holds one menu level as its own copy of a selectable list, shown or hidden together by toggling
 * each one's GameObject. The list is emptied once the menu has released the controls.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class AIActionsMenuItem
{
    private AIActionsMenu _menu;

    public List<Selectable> Items { get; }

    public AIActionsMenuItem(List<Selectable> items, bool deactivate = false)
    {
        // Copied so later changes to the caller's list do not alter this level.
        Items = new List<Selectable>(items);

        if (deactivate)
            ToggleSelectables(false);
    }

    public void Activate() => ToggleSelectables(true);
    public void Deactivate() => ToggleSelectables(false);

    private void ToggleSelectables(bool state)
    {
        if (Items == null || Items.Count <= 0)
            return;

        foreach (Selectable button in Items)
        {
            button.gameObject.SetActive(state);
        }
    }

    public void Clear()
    {
        if (Items == null || Items.Count <= 0)
            return;

        // Only the list is emptied; the GameObjects themselves are released or destroyed by the
        // menu beforehand.
        Items.Clear();
    }
}
