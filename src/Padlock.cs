using System;
using UnityEngine;

/// <summary>
/// A lock that quests open and close. Rewards check it through PadlockList, and doors follow it.
/// </summary>
[CreateAssetMenu(fileName = "Padlock", menuName = "ScriptableObjects/Padlock/Padlock")]
public class Padlock : ScriptableObject
{
    [SerializeField] private bool _locked = true;

    public event Action<Padlock> OnLock;
    public event Action<Padlock> OnUnlock;

    public bool Locked => _locked;

    public void Lock()
    {
        _locked = true;
        OnLock?.Invoke(this);
    }

    public void Unlock()
    {
        _locked = false;
        OnUnlock?.Invoke(this);
    }
}
