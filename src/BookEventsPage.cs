/*
 * Book page for world events. While the page is open, it redraws the countdown on each counter
 * change. On each event change it rebuilds the newspaper for the current event and the past-events
 * list. Opening subscribes and draws once; closing unsubscribes, so a closed page gets no updates.
 */
using UnityEngine;
using TMPro;
using System;

public class BookEventsPage : BaseBookPage
{
    [ServiceLocatorComponent] private WorldEventsManager _worldEventsManager;

    [SerializeField] private TextMeshProUGUI _counterText;
    [SerializeField] private Transform _contentSpawnPoint;
    [SerializeField] private Transform _pastEventsListContent;

    [SerializeField] private PastEventItem _pastEventItemPrefab;

    private TimeSpan _eventTimeSpan;
    private string _eventTimeConverted = string.Empty;

    public override void OpenPage()
    {
        base.OpenPage();

        _worldEventsManager.OnCounterValueChange += OnCounterValueChange;
        _worldEventsManager.OnEventChange += SetNewEvent;

        // Drawn immediately because the events report only later changes.
        SetNewEvent();
        SetCounter(_worldEventsManager.CounterValue);
    }

    public override void ClosePage()
    {
        base.ClosePage();

        _worldEventsManager.OnCounterValueChange -= OnCounterValueChange;
        _worldEventsManager.OnEventChange -= SetNewEvent;
    }

    private void OnCounterValueChange()
    {
        SetCounter(_worldEventsManager.CounterValue);
    }

    private void SpawnNewspaperPage()
    {
        if (_worldEventsManager.CurrentEvent == null)
            return;

        // The current event supplies its own newspaper prefab, and it is filled with that event's
        // name and description.
        NewspaperPage newspaperPage = Instantiate(_worldEventsManager.CurrentEvent.NewspaperPagePrefab, _contentSpawnPoint);
        newspaperPage.InitializeNewspaperPage(_worldEventsManager.CurrentEvent.EventName, _worldEventsManager.CurrentEvent.EventDescription);
    }

    private void SpawnPastEvents()
    {
        foreach (string eventGuid in _worldEventsManager.PastEventsList)
        {
            BaseWorldEvent baseWorldEvent = _worldEventsManager.FindEventByGuid(eventGuid);

            PastEventItem pastEventItem = Instantiate(_pastEventItemPrefab, _pastEventsListContent);
            pastEventItem.Initialize(baseWorldEvent);
        }
    }

    private void SetNewEvent()
    {
        // Old children are cleared first so repeated event changes do not stack pages.
        ClearContent();
        SpawnNewspaperPage();
        SpawnPastEvents();
    }

    private void SetCounter(int counterValue)
    {
        // The counter is in seconds and shown as total minutes and seconds: 125 gives "02 : 05",
        // and minutes are not wrapped at 60, so 3700 gives "61 : 40".
        _eventTimeSpan = TimeSpan.FromSeconds(counterValue);
        _eventTimeConverted = string.Format("{0:00} : ", (int)_eventTimeSpan.TotalMinutes) +
        string.Format("{0:00}", _eventTimeSpan.Seconds);

        _counterText.text = _eventTimeConverted;
    }

    private void ClearContent()
    {
        // Only active objects are found, since includeInactive is left false.
        NewspaperPage[] children = _contentSpawnPoint.GetComponentsInChildren<NewspaperPage>();
        if (children.Length > 0)
        {
            foreach (NewspaperPage child in children)
                Destroy(child.gameObject);
        }

        PastEventItem[] pastEventItems = _pastEventsListContent.GetComponentsInChildren<PastEventItem>();
        if (pastEventItems.Length > 0)
        {
            foreach (PastEventItem pastEventItem in pastEventItems)
                Destroy(pastEventItem.gameObject);
        }
    }
}
