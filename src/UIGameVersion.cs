/*
 * Shows the application's version number in the assigned TextMeshPro label on Awake.
 */
using TMPro;
using UnityEngine;

public class UIGameVersion : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _versionText;

    private void Awake()
    {
        _versionText.text = Application.version;
    }
}
