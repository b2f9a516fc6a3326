/*
 * Base asset type whose subclasses grant a player reward as a coroutine.
 */
using Sirenix.OdinInspector;

public abstract class AQuestReward : SerializedScriptableObject
{
    public abstract System.Collections.IEnumerator AwardPlayer();
}
