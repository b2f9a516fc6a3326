using UnityEngine;

/// <summary>
/// The settings menu: the SettingsWindow objects under it are its windows.
/// </summary>
public class SettingsMenuUI : MonoBehaviour
{
}
