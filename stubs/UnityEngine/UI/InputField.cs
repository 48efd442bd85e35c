// Stand-in for Unity's UnityEngine.UI.InputField: keeps the text, applies the limit and validator, calls listeners; no keyboard.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private int m_CharacterLimit;

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private OnValidateInput m_OnValidateInput;

        public OnChangeEvent onValueChanged => m_OnValueChanged;

        public OnValidateInput onValidateInput
        {
            get { return m_OnValidateInput; }
            set { m_OnValidateInput = value; }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string input = value ?? string.Empty;
                if (m_Text == input)
                {
                    return;
                }
                int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, input.Length) : input.Length;
                if (m_OnValidateInput != null)
                {
                    string result = string.Empty;
                    for (int i = 0; i < count; i++)
                    {
                        char c = m_OnValidateInput(result, result.Length, input[i]);
                        if (c != '\0')
                        {
                            result += c;
                        }
                    }
                    m_Text = result;
                }
                else
                {
                    m_Text = input.Substring(0, count);
                }
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // The field the player tapped last, which the on-screen keyboard types into.
        internal static InputField Focused;

        public void ActivateInputField()
        {
            Focused = this;
        }

        // Done pressed on the keyboard: editing ends with the text as it is.
        internal void EndEdit()
        {
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
