using UnityEngine;

/// <summary>
/// The shared screen panel on which a chest's contents are shown.
/// </summary>
public class ChestGlobalPanel : MonoBehaviour
{
}
