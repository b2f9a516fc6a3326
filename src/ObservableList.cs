/*
 * Extends List<T> so that the mutating methods redeclared here invoke OnListChanged after the base
 * list has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Observer Pattern versino of List. 
/// </summary>
[Serializable]
public class ObservableList<T> : List<T>
{
    /// <summary>
    /// Because the methods below hide the base ones with new rather than overriding them, a call
    /// through a List&lt;T&gt; or IList&lt;T&gt; reference runs the base method and raises nothing.
    /// </summary>
    public Action OnListChanged = null;

    public ObservableList() : base()
    {
        
    }
    public ObservableList(Action observer) : base()
    {
        OnListChanged += observer;
    }
    public ObservableList(IEnumerable<T> collection) : base(collection)
    {

    }
    /// <summary>
    /// Unlike the observer-only constructor, this one notifies once, right after subscribing,
    /// because the list already starts with items.
    /// </summary>
    public ObservableList(IEnumerable<T> collection, Action observer) : base(collection)
    {
        OnListChanged += observer;
        OnListChanged?.Invoke();
    }
    public new void Add(T item)
    {
        base.Add(item);
        OnListChanged?.Invoke();
    }
    public new void AddRange(IEnumerable<T> collection)
    {
        base.AddRange(collection);
        OnListChanged?.Invoke();
    }
    /// <summary>
    /// The notification fires even when the item was not found and nothing was removed.
    /// </summary>
    public new void Remove(T item)
    {
        base.Remove(item);
        OnListChanged?.Invoke();
    }
    public new void RemoveAt(int index)
    {
        base.RemoveAt(index);
        OnListChanged?.Invoke();
    }
    public new void Clear()
    {
        base.Clear();
        OnListChanged?.Invoke();
    }
    public new void RemoveAll(Predicate<T> match)
    {
        base.RemoveAll(match);
        OnListChanged?.Invoke();
    }

    public new void RemoveRange(int index, int count)
    {
        base.RemoveRange(index, count);
        OnListChanged?.Invoke();
    }
    /// <summary>
    /// Returns TranslationKeys.Empty for an empty list; otherwise it joins the items' strings with
    /// no separator, so items 1 and 2 give "12".
    /// </summary>
    public override string ToString()
    {
        string value = string.Empty;

        if (Count <= 0)
        {
            value = TranslationKeys.Empty;
            return value;
        }

        foreach (T item in this)
        {
            value += item.ToString();
        }
        return value;
    }
}
