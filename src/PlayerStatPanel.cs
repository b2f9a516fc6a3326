/*
 * Shows a caller-supplied string in a TextMeshPro text field assigned in the Inspector.
 */
using TMPro;
using UnityEngine;

public class PlayerStatPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _description;

    public void SetupTxt(string text) => _description.text = text;
}
