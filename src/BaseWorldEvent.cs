/*
 * Holds the shared settings for a world event asset: an icon, a localized name and description, a
 * duration in seconds, a selection weight and a reputation level. Subclasses override EventIn and
 * EventOut. EventActionIn and EventActionOut expose those protected methods as delegates, so
 * outside code can start and end any event without knowing its type.
 */
using System;
using I2.Loc;
using UnityEngine;

public abstract class BaseWorldEvent : ScriptableObject
{
    [field:SerializeField]
    public string Guid { get; set; }

    [Header("Base Event Settings")]
    [Space(10)]
    public UIMipmap Icon;
    public LocalizedString EventName;
    public LocalizedString EventDescription;
    [SerializeField]
    [Range(0, 1800)]
    private int _eventTime;
    [Space(10)]
    [Range(0, 100)]
    [SerializeField]
    private int _weight;
    [Range(0, 5)]
    [SerializeField]
    private int _reputationLevel = 0;
    public NewspaperPage NewspaperPagePrefab;
    private TimeSpan _eventTimeSpan;

    public System.Action EventActionIn => EventIn;
    public System.Action EventActionOut => EventOut;
    public int EventTime => _eventTime;
    public int Weight => _weight;
    public int ReputationLevel => _reputationLevel;

    protected virtual void EventIn()
    {
    }

    protected virtual void EventOut()
    {
    }

    private void SetEventGuid()
    {
    }

    private string _eventTimeConverted = string.Empty;

    private void ConvertEventTime()
    {
        _eventTimeSpan = TimeSpan.FromSeconds(EventTime);
        // TotalMinutes is cut to whole minutes and Seconds is the remainder, so an event time of
        // 90 gives "1 minutes 30 seconds".
        _eventTimeConverted = (((int)_eventTimeSpan.TotalMinutes).ToString() + " minutes ") +
                              (_eventTimeSpan.Seconds + " seconds");
    }
}
