/*
 * Runs a timed cycle of world events. Initialize starts either the start event (no save) or the
 * saved event with its remaining countdown, and ChangeEvent runs the old event's out action and
 * the new event's in action before starting a Counter coroutine. Counter lowers CounterValue once
 * per second and, at zero, moves to the start event during the tutorial or to a weighted random
 * event allowed by the current reputation level. Replaced event guids pile up in PastEventsList,
 * which Initialize creates and which, with the current guid and countdown, is written to SaveData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObbeRelLogger;
using SaveSystem;
using UnityEngine;
using LogType = ObbeRelLogger.LogType;

public class WorldEventsManager : MonoBehaviour, IServiceLocatorComponent, ISaveable<SaveData>, ILogger
{
    #region Serialize Fields

    [ServiceLocatorComponent]
    private NotificationsSystem _notificationsSystem;

    [ServiceLocatorComponent]
    private ReputationManager _reputationManager;

    [ServiceLocatorComponent]
    private TutorialManager _tutorialManager;

    [SerializeField] private BaseWorldEvent _startEvent;
    [SerializeField] private BaseWorldEvent[] _worldEvents;
    
    #endregion

    #region Private Fields

    private BaseWorldEvent _currentEvent;
    private Coroutine _counter;
    [field: ServiceLocatorComponent]
    public Logger Logger { get; set; } = null;

    #endregion
    
    #region Public Properties

    public ServiceLocator MyServiceLocator { get; set; }

    public BaseWorldEvent CurrentEvent => _currentEvent;
    public int CounterValue { get; private set; } = 0;
    public List<string> PastEventsList { get; private set; }

    #endregion
    
    #region Public Action
    
    public Action OnCounterValueChange;
    public Action OnEventChange;

    #endregion
    
    #region MonoBehaviours

    void Start()
    {
        ((ILogger)this).TryRegisterLogger();
    }

    #endregion
    #region Private Methods
    
    /// <summary>
    /// The weight is drawn between 0 and the sum over all events, then the shuffled allowed events
    /// add their weights until the running sum reaches the draw; e.g. allowed weights 2 then 3 with
    /// a draw of 2.5 give 2 (skip) and then 5 (picked).
    /// </summary>
    private BaseWorldEvent DrawWeightedEvent()
    {
        Logger?.Log(LogType.Log, "World Events Manager", this, "Trying to draw new event...");
        
        BaseWorldEvent result = null;
        
        // A pass picks nothing when the draw exceeds the summed weights of the allowed events,
        // since weightSum counts every event; the loop then redraws, and it ends with null only
        // when no event is allowed.
        while (result == null) 
        {
            float weightSum = _worldEvents.Sum(worldEvent => worldEvent.Weight);
            float drawnWeight = UnityEngine.Random.Range(0, weightSum);
            float runningWeight = 0;

            if(!GetWorldEventsForReputationLevel(_reputationManager.ReputationLevel, out List<BaseWorldEvent> filteredEvents))
            {
                Logger?.Log(LogType.Log, "World Events Manager", this, "No events for current reputation level");
                return null;
            }

            filteredEvents.Shuffle();

            foreach (BaseWorldEvent worldEvent in filteredEvents) 
            {
                runningWeight += worldEvent.Weight;
                // Strict comparison means a draw exactly equal to the running sum selects this
                // event.
                if (drawnWeight > runningWeight)
                    continue;

                result = worldEvent;
                break;
            }
        }
        Logger?.Log(LogType.Log, "World Events Manager", this, $"Drawn new event: {result.EventName}");
        return result;
    }

    /// <summary>
    /// Keeps events whose ReputationLevel is at or below the given level, so level 1 with events at
    /// levels 0 and 2 yields one event; an empty result returns false.
    /// </summary>
    private bool GetWorldEventsForReputationLevel(int reputationLevel, out List<BaseWorldEvent> worldEvents)
    {
        Logger?.Log(LogType.Log, "World Events Manager", this, $"Trying to get events for reputation level: {reputationLevel}");
        worldEvents = _worldEvents.Where(worldEvent => worldEvent.ReputationLevel <= reputationLevel).ToList();
        if (worldEvents.Count <= 0)
        {
            Logger?.Log(LogType.Log, "World Events Manager", this, $"No events for reputation level: {reputationLevel}");
            return false;
        }
        Logger?.Log(LogType.Log, "World Events Manager", this, $"Found {worldEvents.Count} events for reputation level: {reputationLevel}");
        return worldEvents.Count > 0;
    }
    #endregion
    /// <summary>
    /// A counterValue of 0 starts the event's full EventTime, while a nonzero value resumes a saved
    /// countdown. A null event only stops the countdown, leaving the current event and CounterValue
    /// as they were.
    /// </summary>
    private void ChangeEvent(BaseWorldEvent newEvent, int counterValue = 0)
    {
        if (newEvent == null)
        {
            Logger?.Log(LogType.Error, "World Events Manager", this, "New event is null! " +
                                                                       "Setting counter to 0 and " +
                                                                       "stopping the coroutine.");
            if (_counter != null)
                StopCoroutine(_counter);
            return;
        }
        if (_currentEvent != null)
        {
            Logger?.Log(LogType.Log, "World Events Manager", this, $"Change Event from: {_currentEvent.EventName} to: {newEvent.EventName}");
            // The out action runs even when the same event restarts, but only a different event is
            // added to PastEventsList.
            _currentEvent.EventActionOut.Invoke();
            if(_currentEvent != newEvent)
                PastEventsList.Add(_currentEvent.Guid);
        }
        else
        {
            Logger?.Log(LogType.Log, "World Events Manager", this, $"Change Event to: {newEvent.EventName}");
        }

        // Replaying the same event, as the tutorial does with the start event, sends no
        // notification.
        if(_currentEvent != newEvent) 
            _notificationsSystem.SendSideNotification(TranslationKeys.NewEvent, NotificationType.Information);

        _currentEvent = newEvent;
        _currentEvent.EventActionIn.Invoke();

        // Stopping the previous countdown keeps a single Counter running.
        if(_counter != null)
            StopCoroutine(_counter);
        
        // A saved value of 42 resumes at 42 seconds; a saved 0 cannot be told apart from a fresh
        // start and gets the full EventTime.
        _counter = StartCoroutine(Counter(counterValue == 0 ? _currentEvent.EventTime : counterValue));
        OnEventChange?.Invoke();
    }

    /// <summary>
    /// With eventTime 3, OnCounterValueChange fires at 2, 1 and 0, one second apart, before the
    /// next event is chosen; a value of 0 or less moves on at once.
    /// </summary>
    private IEnumerator Counter(int eventTime)
    {
        CounterValue = eventTime;
        while (CounterValue > 0)
        {
            yield return new WaitForSeconds(1);
            CounterValue--;
            OnCounterValueChange?.Invoke();
        }

        if (_tutorialManager.IsTutorial)
        {
            ChangeEvent(_startEvent, 0);
            yield break;
        }
        // When no event suits the reputation level, null reaches ChangeEvent, which stops the
        // countdown and keeps the finished event current.
        ChangeEvent(DrawWeightedEvent(), 0);
    }

    public BaseWorldEvent FindEventByGuid(string guid)
    {
        // Returns null when no event has the guid.
        return _worldEvents.FirstOrDefault(item => item.Guid == guid);
    }

    #region ISaveable

    public SaveData CollectData(SaveData data)
    {
        // Assigns the same list object, so guids added later also appear in this SaveData.
        data.PastEventsGuid = PastEventsList;
        // Without a current event, CurrentEventGuid keeps whatever value data already had.
        if (_currentEvent != null)
            data.CurrentEventGuid = _currentEvent.Guid;
        
        data.CurrentCounterValue = CounterValue;
        return data;
    }

    public void Initialize(SaveData save)
    {
        if (save == null)
        {
            PastEventsList = new();
            CounterValue = 0;
            ChangeEvent(_startEvent, 0);
            return;
        }
        
        // The saved list object is reused and added to directly.
        PastEventsList = save.PastEventsGuid;
        int counterValue = save.CurrentCounterValue;

        BaseWorldEvent currentWorldEvent = FindEventByGuid(save.CurrentEventGuid);

        // An unknown guid leaves no event or countdown running, though the past list is restored.
        if(currentWorldEvent == null)
            return;
        
        ChangeEvent(currentWorldEvent, counterValue);
        
    }

    #endregion
}
