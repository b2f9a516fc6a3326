/*
 * Base asset type whose subclasses run an activation step as a coroutine.
 */
using Sirenix.OdinInspector;

public abstract class AQuestActivationBehaviour : SerializedScriptableObject
{
    public abstract System.Collections.IEnumerator ExecuteBehaviour();
}
