using UnityEngine;
using UnityEngine.UI;

namespace MelriLor.Localisation
{
    /// <summary>
    /// Shows the sprite of a key for the current language on the Image of its object, when enabled and whenever the language changes.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class LocaliseImage : MonoBehaviour
    {
        [SerializeField]
        private string m_key = null;

        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        private void OnEnable()
        {
            Localisation.OnLanguageChangedEvent += OnLocalise;
            OnLocalise();
        }

        private void OnDisable()
        {
            Localisation.OnLanguageChangedEvent -= OnLocalise;
        }

        private void OnDestroy()
        {
            Localisation.OnLanguageChangedEvent -= OnLocalise;
        }

        public void OnLocalise()
        {
            if (string.IsNullOrEmpty(m_key))
            {
                return;
            }

            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.sprite = LocalisationImage.Instance.Translate(m_key);
            }
        }
    }
}
