/*
 * Hides this object when the linked padlock unlocks and shows it when it locks, subscribing in
 * Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class DoorToUnlock : MonoBehaviour
{
    [SerializeField] private Padlock _padlock;

    private void Awake()
    {
        _padlock.OnUnlock += Unlock;
        _padlock.OnLock += Lock;
    }

    private void Lock(Padlock a)
    {
        gameObject.SetActive(true);
    }

    private void Unlock(Padlock a)
    {
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _padlock.OnUnlock -= Unlock;
        _padlock.OnLock -= Lock;
    }
}
