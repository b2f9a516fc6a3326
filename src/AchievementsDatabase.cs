/*
 * A database asset of Achievement entries, creatable from the asset menu; GetPath returns a new
 * empty list on each call.
 */
using System.Collections.Generic;

[UnityEngine.CreateAssetMenu(fileName = "Achievement DB", menuName = "ScriptableObjects/Achievement/Achievement DB")]
public class AchievementsDatabase : DatabaseElement<Achievement>
{
    public override List<string> GetPath()
    {
        return new List<string>();
    }
}
