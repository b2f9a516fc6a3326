/*
 * Shows a newspaper page by assigning two localized strings as the title and description text.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class NewspaperPage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _description;
    
    public void InitializeNewspaperPage(LocalizedString title, LocalizedString description)
    {
        _title.text = title;
        _description.text = description;
    }
}
