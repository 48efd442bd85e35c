using UnityEngine;
using UnityEngine.UI;

namespace MelriLor.Localisation
{
    /// <summary>
    /// Shows the translation of a key (and {0}... parameters) on its object's Text/SmartText, on enable and on language change.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocaliseText : MonoBehaviour
    {
        [SerializeField]
        private string m_key = null;

        private object[] m_parameters = null;

        // The text this component last wrote: a text set since by other code is not overwritten on enable or language change.
        private string m_localisedText = null;

        public object[] Parameters
        {
            get { return m_parameters; }
            set
            {
                m_parameters = value;
                OnLocalise();
            }
        }

        private void OnEnable()
        {
            Localisation.OnLanguageChangedEvent += OnLanguageChanged;
            Refresh();
        }

        private void OnDisable()
        {
            Localisation.OnLanguageChangedEvent -= OnLanguageChanged;
        }

        private void OnDestroy()
        {
            Localisation.OnLanguageChangedEvent -= OnLanguageChanged;
        }

        public void SetKey(string key)
        {
            m_key = key;
            OnLocalise();
        }

        internal void SetKey(string key, object[] parameters)
        {
            m_key = key;
            m_parameters = parameters;
            OnLocalise();
        }

        /// <summary>
        /// Writes the translation of the key with the current parameters to the text.
        /// </summary>
        public void OnLocalise()
        {
            if (string.IsNullOrEmpty(m_key))
            {
                return;
            }

            Text text = GetComponent<Text>();
            if (text == null)
            {
                return;
            }

            string value = m_parameters != null && m_parameters.Length > 0
                ? Localisation.Instance.TranslateWithParameter(m_key, m_parameters)
                : Localisation.Instance.Translate(m_key);
            text.text = value;
            m_localisedText = text.text;
        }

        private void OnLanguageChanged()
        {
            Refresh();
        }

        private void Refresh()
        {
            Text text = GetComponent<Text>();
            if (text != null && m_localisedText != null && text.text != m_localisedText)
            {
                return;
            }
            OnLocalise();
        }
    }
}
