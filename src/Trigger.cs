/*
 * Abstract base for a trigger that holds the action and optional condition given by an observer,
 * plus a comparison type; subclasses implement Dispose and Reset.
 */
using System;

public abstract class Trigger
{
    public bool IsTriggered { get; protected set;}
    public Func<bool> TriggerAction { get; protected set;}
    public Func<bool> TriggerCondition { get; protected set;}
    public ComparisonType ComparisonType { get;  protected set; }

    protected AIController AIController { get; set; }

    protected  bool _isEqual;
    protected  bool _isNotEqual;
    protected  bool _isLess;
    protected  bool _isGreater;
    protected  bool _isLessOrEqual;
    protected  bool _isGreaterOrEqual;
    public abstract void Dispose();
    public abstract void Reset(bool isTriggered);
}
