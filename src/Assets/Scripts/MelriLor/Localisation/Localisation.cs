using MelriLor.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Localisation
{
    /// <summary>
    /// The game's strings: one "KEY=value" text file per language in Resources/Localisation/, the chosen language kept in PlayerPrefs.
    /// </summary>
    public class Localisation
    {
        [Serializable]
        public class Language
        {
            [SerializeField]
            private string m_resourceName;

            [SerializeField]
            private string m_languageNameLocalisationKey;

            [SerializeField]
            private string m_cultureName;

            public Language(string resourceName, string cultureName)
            {
                m_resourceName = resourceName;
                m_languageNameLocalisationKey = "LANGUAGE_" + resourceName.ToUpperInvariant();
                m_cultureName = cultureName;
            }

            public string ResourceName { get { return m_resourceName; } }

            public string LanguageNameLocalisationKey { get { return m_languageNameLocalisationKey; } }

            public string CultureName { get { return m_cultureName; } }
        }

        private const string DEFAULT_LANGUAGE = "English";
        private const string RESOURCE_FOLDER = "Localisation/";
        private const string LANGUAGE_PREFS_KEY = "MelriLor.Localisation.Language";

        // The languages the game knows how to show; those with a file in Resources/Localisation/ are offered.
        private static readonly Language[] s_knownLanguages = new Language[]
        {
            new Language("English", "en-US"),
            new Language("French", "fr-FR"),
            new Language("German", "de-DE"),
            new Language("Italian", "it-IT"),
            new Language("Spanish", "es-ES"),
            new Language("Portuguese", "pt-BR"),
            new Language("Russian", "ru-RU"),
            new Language("Japanese", "ja-JP"),
            new Language("Korean", "ko-KR"),
            new Language("ChineseSimplified", "zh-CN"),
            new Language("ChineseTraditional", "zh-TW"),
        };

        public static event Action OnLanguageChangedEvent;

        public static Localisation Instance
        {
            get { return Singleton<Localisation>.Instance; }
        }

        private readonly List<Language> m_languages = new List<Language>();
        private readonly Dictionary<string, Dictionary<string, string>> m_remoteStrings = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, string> m_strings = new Dictionary<string, string>();
        private Dictionary<string, string> m_defaultStrings = new Dictionary<string, string>();
        private string m_currentLanguage = DEFAULT_LANGUAGE;
        private bool m_initialised = false;

        public List<Language> Languages
        {
            get
            {
                EnsureInitialised();
                return m_languages;
            }
        }

        public string CurrentLanguage
        {
            get
            {
                EnsureInitialised();
                return m_currentLanguage;
            }
        }

        public void Initialise()
        {
            if (m_initialised)
            {
                return;
            }
            m_initialised = true;

            m_languages.Clear();
            for (int i = 0; i < s_knownLanguages.Length; i++)
            {
                if (Resources.Load<TextAsset>(RESOURCE_FOLDER + s_knownLanguages[i].ResourceName) != null)
                {
                    m_languages.Add(s_knownLanguages[i]);
                }
            }
            if (m_languages.Count == 0)
            {
                DKCLog.Error("Localisation: no language file found in Resources/{0}", RESOURCE_FOLDER);
            }

            string language = PlayerPrefs.GetString(LANGUAGE_PREFS_KEY, string.Empty);
            if (FindLanguage(language) == null)
            {
                language = Application.systemLanguage.ToString();
            }
            if (FindLanguage(language) == null)
            {
                language = DEFAULT_LANGUAGE;
            }
            Load(language);
        }

        public void InitaliseRemoteData(AssetBundle bundle)
        {
            if (bundle == null)
            {
                return;
            }
            EnsureInitialised();

            bool changed = false;
            for (int i = 0; i < m_languages.Count; i++)
            {
                string name = m_languages[i].ResourceName;
                if (!bundle.Contains(name))
                {
                    continue;
                }
                TextAsset asset = bundle.LoadAsset<TextAsset>(name);
                if (asset != null)
                {
                    m_remoteStrings[name] = Parse(asset.text);
                    changed = true;
                }
            }

            if (changed)
            {
                Load(m_currentLanguage);
                RaiseLanguageChanged();
            }
        }

        public void SetLanguage(string language)
        {
            EnsureInitialised();
            if (FindLanguage(language) == null)
            {
                DKCLog.Warning("Localisation: language {0} is not available", language);
                return;
            }

            PlayerPrefs.SetString(LANGUAGE_PREFS_KEY, language);
            PlayerPrefs.Save();

            if (language == m_currentLanguage)
            {
                return;
            }
            Load(language);
            RaiseLanguageChanged();
        }

        /// <summary>
        /// The text of the key in the current language, else in the default language, else the key itself.
        /// </summary>
        public string Translate(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            EnsureInitialised();

            string value;
            if (m_strings.TryGetValue(key, out value) || m_defaultStrings.TryGetValue(key, out value))
            {
                return value;
            }
            return key;
        }

        /// <summary>
        /// Translate then fill the {0}, {1}... placeholders with the parameters.
        /// </summary>
        public string TranslateWithParameter(string key, params object[] parameters)
        {
            string value = Translate(key);
            if (parameters == null || parameters.Length == 0)
            {
                return value;
            }

            try
            {
                return string.Format(LocalisationCultureInfo.CultureInfo, value, parameters);
            }
            catch (FormatException)
            {
                DKCLog.Warning("Localisation: cannot format {0} = \"{1}\" with {2} parameter(s)", key, value, parameters.Length);
                return value;
            }
        }

        private void EnsureInitialised()
        {
            if (!m_initialised)
            {
                Initialise();
            }
        }

        private Language FindLanguage(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            for (int i = 0; i < m_languages.Count; i++)
            {
                if (m_languages[i].ResourceName == name)
                {
                    return m_languages[i];
                }
            }
            return null;
        }

        private void Load(string language)
        {
            m_defaultStrings = LoadStrings(DEFAULT_LANGUAGE);
            m_strings = language == DEFAULT_LANGUAGE ? m_defaultStrings : LoadStrings(language);
            m_currentLanguage = language;

            Language definition = FindLanguage(language);
            LocalisationCultureInfo.SetCulture(definition != null ? definition.CultureName : null);
        }

        private Dictionary<string, string> LoadStrings(string language)
        {
            Dictionary<string, string> strings;
            TextAsset asset = Resources.Load<TextAsset>(RESOURCE_FOLDER + language);
            if (asset != null)
            {
                strings = Parse(asset.text);
            }
            else
            {
                strings = new Dictionary<string, string>();
                DKCLog.Warning("Localisation: no file Resources/{0}{1}", RESOURCE_FOLDER, language);
            }

            Dictionary<string, string> remote;
            if (m_remoteStrings.TryGetValue(language, out remote))
            {
                foreach (KeyValuePair<string, string> pair in remote)
                {
                    strings[pair.Key] = pair.Value;
                }
            }
            return strings;
        }

        // One "KEY=value" a line; blank lines and lines starting with '#' or "//" are skipped; "\n" in a value is a line break.
        private static Dictionary<string, string> Parse(string text)
        {
            var strings = new Dictionary<string, string>();
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
                {
                    continue;
                }

                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }

                string key = line.Substring(0, separator).Trim();
                string value = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
                strings[key] = value;
            }
            return strings;
        }

        private static void RaiseLanguageChanged()
        {
            if (OnLanguageChangedEvent != null)
            {
                OnLanguageChangedEvent();
            }
        }
    }
}
