using System.Collections;
using UnityEngine;

/// <summary>
/// This is a quest reward that will set a list of objects active and a list of objects inactive.
/// </summary>
[CreateAssetMenu(fileName = "QuestReward Set Objects Active", menuName = "ScriptableObjects/Quests/Rewards/Set Objects Active")]
public class QuestRewardSetObjectsActive : AQuestReward
{
    [SerializeField] private TransformVariable[] _objectsToActivate = null;
    [SerializeField] private TransformVariable[] _objectsToDeactivate = null;

    /// <inheritdoc cref="AQuestReward"/>
    public override IEnumerator AwardPlayer()
    {
        // Activation runs before deactivation, so an object listed in both ends up inactive.
        foreach (TransformVariable objectToActivate in _objectsToActivate)
        {
            // Each TransformVariable must already hold a scene transform when the reward runs.
            objectToActivate.Value.gameObject.SetActive(true);
        }

        foreach (TransformVariable objectToDeactivate in _objectsToDeactivate)
        {
            objectToDeactivate.Value.gameObject.SetActive(false);
        }
        yield break;
    }
}
