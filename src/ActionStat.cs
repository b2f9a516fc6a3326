using UnityEngine;

/// <summary>
/// Asset naming one action the player can perform, such as turning a machine on. Stats are
/// recorded under its Guid, and Data holds the data of the last time it was recorded.
/// </summary>
[CreateAssetMenu(fileName = "Action Stat", menuName = "ScriptableObjects/Stats/Action Stat")]
public class ActionStat : ScriptableObject
{
    [SerializeField] private string _guid;

    /// <summary>
    /// Made on first read when the asset has none, so every stat has its own key.
    /// </summary>
    public string Guid
    {
        get
        {
            if (string.IsNullOrEmpty(_guid))
                _guid = System.Guid.NewGuid().ToString();
            return _guid;
        }
    }

    /// <summary>
    /// Set by the stats manager each time the stat is recorded; null when it carried no data.
    /// </summary>
    public AActionStatData Data { get; set; }
}
