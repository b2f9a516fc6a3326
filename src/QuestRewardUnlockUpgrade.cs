using System.Collections;
using UnityEngine;

/// <summary>
/// Quest reward class to unlock an upgrade upon completion of a quest.
/// </summary>
[CreateAssetMenu(fileName = "Reward Unlock Upgrade", menuName = "ScriptableObjects/Quests/Rewards/Unlock Upgrade")]
public class QuestRewardUnlockUpgrade : AQuestReward
{
    [SerializeField] private UnlockType _upgradeToUnlock;

    public override IEnumerator AwardPlayer()
    {
        // Nothing is unlocked when the scene locator or progression manager is unavailable. The
        // reward still finishes without error.
        if (!SceneServiceLocator.Instance)
            yield break;

        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out ProgressionManager progressionManager))
            yield break;

        progressionManager.UnlockUpgrade(_upgradeToUnlock);
    }
}
