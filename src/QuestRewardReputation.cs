using System.Collections;
using UnityEngine;

/// <summary>
/// Quest reward class to add a reward of reputation upon completion of a quest.
/// </summary>
[CreateAssetMenu(fileName = "QuestReward Reputation", menuName = "ScriptableObjects/Quests/Rewards/Reputation")]
public class QuestRewardReputation : AQuestReward
{
    [SerializeField]
    private int _rewardReputation;

    public override IEnumerator AwardPlayer()
    {
        // With no scene locator or no reputation manager, the reward does nothing and still
        // finishes.
        if (!SceneServiceLocator.Instance)
            yield break;

        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out ReputationManager reputationManager))
            yield break;

        // The stored amount is passed unchanged. SetReward replaces it for every later award from
        // this asset.
        reputationManager.ChangeReputation(_rewardReputation);
    }

    /// <summary>
    /// Sets the reputation reward to a new amount.
    /// </summary>
    /// <param name="reputation">New reputation reward amount.</param>
    public void SetReward(int reputation)
    {
        _rewardReputation = reputation;
    }
}
