/*
 * Wraps a serializable padlock list and reports whether any non-null entry is locked; an empty
 * list reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PadlockList
{
    [SerializeField]
    private List<Padlock> _padlocks = new List<Padlock>();

    public List<Padlock> Padlocks => _padlocks;

    public bool IsAnyPadlockLocked()
    {
        return _padlocks.Any(padlock => padlock != null && padlock.Locked);
    }
}
