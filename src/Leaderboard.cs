using UnityEngine;

/// <summary>
/// The leaderboard panel on the handbook's statistics page.
/// </summary>
public class Leaderboard : MonoBehaviour
{
}
