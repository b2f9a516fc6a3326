// Stand-in for I2.Loc.Localize (I2 Localization): writes its term's translation into the label on its object, again on each language change.
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField] private string mTerm = "";

        public string Term { get => mTerm; set => SetTerm(value); }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        private void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        private void OnDisable() => LocalizationManager.OnLocalizeEvent -= OnLocalize;

        private void OnLocalize()
        {
            if (!isActiveAndEnabled || string.IsNullOrEmpty(mTerm)) return;
            TMP_Text label = GetComponent<TMP_Text>();
            if (label != null) label.text = LocalizationManager.GetTranslation(mTerm);
        }
    }

    public class TermsPopup : PropertyAttribute
    {
        public TermsPopup(string filter = null) { }
    }
}
