using MelriLor.Core;
using UnityEngine;

namespace MelriLor.Localisation
{
    /// <summary>
    /// Sprites that differ per language: Resources/Localisation/Images/&lt;language&gt;/&lt;key&gt;, else the default language's.
    /// </summary>
    public class LocalisationImage
    {
        private const string IMAGE_FOLDER = "Localisation/Images/";
        private const string DEFAULT_LANGUAGE = "English";

        public static LocalisationImage Instance
        {
            get { return Singleton<LocalisationImage>.Instance; }
        }

        public Sprite Translate(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            string language = Localisation.Instance.CurrentLanguage;
            Sprite sprite = Resources.Load<Sprite>(IMAGE_FOLDER + language + "/" + key);
            if (sprite == null && language != DEFAULT_LANGUAGE)
            {
                sprite = Resources.Load<Sprite>(IMAGE_FOLDER + DEFAULT_LANGUAGE + "/" + key);
            }
            if (sprite == null)
            {
                DKCLog.Warning("LocalisationImage: no sprite for key {0}", key);
            }
            return sprite;
        }
    }
}
