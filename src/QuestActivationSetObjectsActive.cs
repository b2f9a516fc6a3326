/*
 * Applies this quest activation behaviour by switching on every object in one serialized list and
 * switching off every object in the other. Activations run before deactivations, so an object
 * listed in both ends up inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestActivation Set Objects Active", menuName = "ScriptableObjects/Quests/Activation Behaviours/Set Objects Active")]
public class QuestActivationSetObjectsActive : AQuestActivationBehaviour
{
    [SerializeField] private TransformVariable[] _objectsToActivate;
    [SerializeField] private TransformVariable[] _objectsToDeactivate;
    public override IEnumerator ExecuteBehaviour()
    {
        foreach (TransformVariable transformVariable in _objectsToActivate)
        {
            transformVariable.Value.gameObject.SetActive(true);
        }

        foreach (TransformVariable transformVariable in _objectsToDeactivate)
        {
            transformVariable.Value.gameObject.SetActive(false);
        }

        // All work happens in the first step, so the coroutine finishes at once.
        yield break;
    }
}
