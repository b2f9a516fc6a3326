/*
 * Reward that locks each padlock in one list, then unlocks each in the other, finishing in the
 * coroutine's first step.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestReward Padlock", menuName = "ScriptableObjects/Quests/Rewards/Padlock Toggler")]
public class QuestRewardPadlockToggler : AQuestReward
{
    [SerializeField] private Padlock[] _padlocksToLock = null;
    [SerializeField] private Padlock[] _padlocksToUnlock = null;

    public override IEnumerator AwardPlayer()
    {
        foreach(Padlock padlockToLock in _padlocksToLock)
        {
            padlockToLock.Lock();
        }

        // Unlocking runs after locking, so a padlock listed in both arrays ends unlocked.
        foreach(Padlock padlockToUnlock in _padlocksToUnlock)
        {
            padlockToUnlock.Unlock();
        }

        yield break;
    }
}
