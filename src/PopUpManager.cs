using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows pop-ups one at a time. A queued pop-up waits until nothing else holds the player and holds
/// the player while open; a direct one goes to the front and opens as soon as no pop-up is open.
/// A pop-up added once is unlocked in the encyclopedia and, unless mandatory, not shown again.
/// </summary>
public class PopUpManager : MonoBehaviour, IServiceLocatorComponent, IAwake, IUpdateable
{
    [SerializeField] private PopUpSystem _popUpSystem;

    [ServiceLocatorComponent] private WindowManager _windowManager;

    private readonly BlockingWindowOpener<PopUp> _windowOpener = new();
    private readonly List<QueuedPopUp> _queue = new();
    private readonly HashSet<PopUp> _unlockedPopUps = new();
    private PopUp _shownPopUp;
    private bool _shownDirectly;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled => true;

    /// <summary>
    /// Every pop-up of the scene, shown or not.
    /// </summary>
    public PopUp[] PopUps => _popUpSystem.PopUps;

    public void CustomAwake()
    {
        _popUpSystem.Initialize();
    }

    public void CustomUpdate()
    {
        TryShowNext();
    }

    public void AddPopUpToBlockingQueue(PopupType popupType, bool checkUnique = true, bool queueBlock = true)
    {
        // None names no pop-up (the more-info pop-up has no type of its own).
        if (popupType == PopupType.None)
            return;
        PopUp popUp = PopUps?.FirstOrDefault(item => item.PopupType == popupType);
        AddPopUpToBlockingQueue(popUp, doDirectly: !queueBlock, mandatory: !checkUnique);
    }

    public void AddPopUpToBlockingQueue(PopUp popUp, bool doDirectly = false, bool mandatory = false)
    {
        if (popUp == null)
            return;

        if (!mandatory && (CheckPopupIsUnlocked(popUp) || _queue.Any(item => item.PopUp == popUp)))
            return;

        UnlockPopup(popUp);
        Enqueue(new QueuedPopUp(popUp, doDirectly, null));
    }

    /// <summary>
    /// Queues the more-info pop-up with a page for each of the container's ingredients.
    /// </summary>
    public void AddPopUpToBlockingQueue(List<IngredientParameters> ingredientParameters, ItemData containerItemData)
    {
        PopUpMoreInfo popUpMoreInfo = PopUps?.OfType<PopUpMoreInfo>().FirstOrDefault();
        if (popUpMoreInfo == null)
            return;

        Enqueue(new QueuedPopUp(popUpMoreInfo, false,
            created => ((PopUpMoreInfo)created).InitializeIngredients(ingredientParameters, containerItemData)));
    }

    public bool CheckPopupIsUnlocked(PopUp popUp)
    {
        return _unlockedPopUps.Contains(popUp);
    }

    public void UnlockAllPopups()
    {
        foreach (PopUp popUp in PopUps)
            UnlockPopup(popUp);
    }

    /// <summary>
    /// Called by the shown pop-up when its window closes: gives the player back and shows the next.
    /// </summary>
    public void OnPopUpClosed(PopUp popUp)
    {
        if (_shownPopUp == null || popUp != _shownPopUp)
            return;

        _shownPopUp = null;
        if (!_shownDirectly)
            _windowOpener.UnblockPlayer();

        TryShowNext();
    }

    private void UnlockPopup(PopUp popUp)
    {
        if (_unlockedPopUps.Add(popUp))
            popUp.Unlock();
    }

    private void Enqueue(QueuedPopUp queuedPopUp)
    {
        if (queuedPopUp.Direct)
            _queue.Insert(0, queuedPopUp);
        else
            _queue.Add(queuedPopUp);

        TryShowNext();
    }

    private void TryShowNext()
    {
        if (_shownPopUp != null || _queue.Count == 0)
            return;

        QueuedPopUp next = _queue[0];
        PopUp created;
        if (next.Direct)
        {
            if (_windowManager == null)
                return;
            created = _windowManager.CreateWindow(next.PopUp).GetComponent<PopUp>();
        }
        else
        {
            // Stays queued while something else holds the player.
            _windowOpener.OnOpenWindow(next.PopUp, out created);
            if (created == null)
                return;
        }

        _queue.RemoveAt(0);
        _shownPopUp = created;
        _shownDirectly = next.Direct;
        created.ChangeToPage(0);
        next.Initialize?.Invoke(created);
    }

    private class QueuedPopUp
    {
        public readonly PopUp PopUp;
        public readonly bool Direct;
        public readonly Action<PopUp> Initialize;

        public QueuedPopUp(PopUp popUp, bool direct, Action<PopUp> initialize)
        {
            PopUp = popUp;
            Direct = direct;
            Initialize = initialize;
        }
    }
}
