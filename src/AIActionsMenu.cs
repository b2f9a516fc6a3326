/*
 * Keeps the AI actions menu as a stack of levels, each level being a group of selectables. Add
 * pushes a level and hides the one beneath it. GoBack pops the top level, releases its controls
 * and shows the previous level again. Clear releases every level. Buttons go back to the object
 * pool with their listeners removed. Other selectables are handed to AdditionalActions for
 * destruction.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class AIActionsMenu
{
    /// <summary>
    /// Levels keyed by depth. Add uses the current count as the new key and GoBack removes only the
    /// top key, so the keys stay contiguous from 0.
    /// </summary>
    private Dictionary<int, AIActionsMenuItem> _items = new();

    /// <summary>
    /// Key of the top, visible level; after an Add it equals the count minus one.
    /// </summary>
    private int _currentIndex;

    private Action _onClearAction;
    private AdditionalActions _additionalActions;

    public ObjectPoolUtility ObjectPoolUtility { get; set; }

    public bool IsEmpty => _items.Count <= 0;
    public bool First => _currentIndex == 0;

    public AIActionsMenu(AdditionalActions additionalActions, Action onClearAction)
    {
        _additionalActions = additionalActions;
        _onClearAction = onClearAction;
        _currentIndex = 0;
    }

    public void Add(List<Selectable> items, bool deactivate = false)
    {
        if (items == null || items.Count <= 0)
            return;

        // Example: with levels 0 and 1 present the new key is 2, and level 1 is then hidden below
        // it.
        _currentIndex = _items.Count;

        _items.Add(_currentIndex, new AIActionsMenuItem(items, deactivate));

        // The first level has nothing beneath it to hide.
        if (_currentIndex - 1 < 0)
            return;

        DeactivateMenuItem(_currentIndex - 1);
    }

    public void GoBack()
    {
        if (_items == null || _items.Count <= 0)
            return;

        // GoBack never removes the bottom level; only Clear does.
        if (_currentIndex - 1 < 0)
            return;

        AIActionsMenuItem currentItem = _items[_currentIndex];

        currentItem.Deactivate();

        // ClearMenuItem also runs _onClearAction, so the callback fires once per popped level that
        // held selectables.
        ClearMenuItem(currentItem);

        _items.Remove(_currentIndex);

        _currentIndex--;

        // The level underneath becomes the top again and its selectables are shown.
        _items[_currentIndex].Activate();
    }

    private void DeactivateMenuItem(int index)
    {
        if (_items == null || _items.Count <= 0)
            return;

        if (_items.ContainsKey(index))
            _items[index].Deactivate();
    }

    private void ClearMenuItem(AIActionsMenuItem item)
    {
        if (item?.Items == null || item.Items.Count <= 0)
            return;

        foreach (Selectable selectable in item.Items)
        {
            // Listeners are removed so that a later use of the same pooled button does not run
            // these handlers. If ObjectPoolUtility or its Pool is null, the button is neither
            // released nor destroyed.
            if (selectable is Button button)
            {
                button.onClick.RemoveAllListeners();
                ObjectPoolUtility?.Pool?.Release(button.gameObject);
                continue;
            }

            // Non-button selectables are left in place when no AdditionalActions was given.
            if (_additionalActions != null)
                _additionalActions.DestroySelectable(selectable);
        }

        item.Clear();

        _onClearAction?.Invoke();
    }

    public void Clear()
    {
        if (_items == null || _items.Count <= 0)
            return;

        foreach (AIActionsMenuItem item in _items.Values)
        {
            ClearMenuItem(item);
        }

        // The next Add restarts keys at 0 because it derives the index from the emptied
        // dictionary.
        _items.Clear();
    }
}
