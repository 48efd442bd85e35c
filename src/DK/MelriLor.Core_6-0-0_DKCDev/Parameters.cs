using System;
using System.Globalization;
using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Facts about this device and install that the framework reports with its requests.
    /// </summary>
    public static class Parameters
    {
        private const string k_securityScoreKey = "MelriLor.Parameters.SecurityScore";
        private const string k_advertisingIdKey = "MelriLor.Parameters.AdvertisingID";
        private const string k_defaultLanguage = "en";
        private const string k_defaultLocale = "US";

        /// <summary>Cheat flags found on this device; kept in PlayerPrefs so they outlive a profile reset.</summary>
        public static int SecurityScore
        {
            get
            {
                return PlayerPrefs.GetInt(k_securityScoreKey, 0);
            }
            set
            {
                if (value != SecurityScore)
                {
                    PlayerPrefs.SetInt(k_securityScoreKey, value);
                }
            }
        }

        /// <summary>The device's language as a two-letter code ("en").</summary>
        public static string Language
        {
            get
            {
                switch (UnityEngine.Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        return "en";
                    case SystemLanguage.French:
                        return "fr";
                    case SystemLanguage.German:
                        return "de";
                    case SystemLanguage.Italian:
                        return "it";
                    case SystemLanguage.Japanese:
                        return "ja";
                    case SystemLanguage.Korean:
                        return "ko";
                    case SystemLanguage.Portuguese:
                        return "pt";
                    case SystemLanguage.Russian:
                        return "ru";
                    case SystemLanguage.Spanish:
                        return "es";
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.ChineseTraditional:
                        return "zh";
                }
                string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                return string.IsNullOrEmpty(language) || language == "iv" ? k_defaultLanguage : language;
            }
        }

        /// <summary>The device's region as a two-letter code ("US"), from the current culture.</summary>
        public static string Locale
        {
            get
            {
                string name = CultureInfo.CurrentCulture.Name;
                int dash = name.LastIndexOf('-');
                if (dash >= 0 && dash < name.Length - 1)
                {
                    string region = name.Substring(dash + 1);
                    if (region.Length == 2)
                    {
                        return region.ToUpperInvariant();
                    }
                }
                return k_defaultLocale;
            }
        }

        /// <summary>The install's advertising identifier: made once and kept in PlayerPrefs.</summary>
        public static string AdvertisingID
        {
            get
            {
                string id = PlayerPrefs.GetString(k_advertisingIdKey, string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                    PlayerPrefs.SetString(k_advertisingIdKey, id);
                }
                return id;
            }
        }
    }
}
