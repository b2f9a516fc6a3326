using UnityEngine;

/// <summary>
/// Asset naming one trait on an ingredient's stat chart, such as sweetness.
/// </summary>
[CreateAssetMenu(fileName = "Chocolate Stat", menuName = "ScriptableObjects/Stats/Chocolate Stat")]
public class ChocolateStat : ScriptableObject
{
}
