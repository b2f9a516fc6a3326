// Stand-in for TMPro.TMP_InputField (TextMeshPro): holds the typed text, shows it in its text component and fires its edit events.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();

        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public SubmitEvent onEndEdit => m_OnEndEdit;
        public SubmitEvent onSubmit => m_OnSubmit;

        public string text
        {
            get => m_Text;
            // The string is stored as given; TextMeshPro's setter also applies the field's
            // character limit and content-type validation first.
            set
            {
                value ??= "";
                if (value == m_Text) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
