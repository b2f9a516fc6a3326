/*
 * Returns whatever Transform the shared TransformVariable asset currently holds, and ignores the
 * service locator argument.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestTargetFinder TransformVariable", menuName = "ScriptableObjects/Quests/Target Finders/Transform Variable")]
public class QuestTargetFinderTransformVariable : AQuestTargetFinder
{
    [SerializeField]
    private TransformVariable _transformVariable;

    public override Transform FindObject(ServiceLocator sceneServiceLocator)
    {
        return _transformVariable.Value;
    }
}
