/*
 * Shows a quest title by handing a localization term to an I2 Localize component.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class QuestTitleUI : MonoBehaviour
{
    [SerializeField] private Localize _nameLocalize;
    [SerializeField] private TMP_Text _nameText;

    private void Start()
    {
        
    }

    public void SetQuestTitle(LocalizedString localizedString)
    {
        // Only the term is set, and Localize then supplies the translated text.
        _nameLocalize.Term = localizedString.mTerm;
    }
}
