using System.Globalization;

namespace MelriLor.Localisation
{
    /// <summary>
    /// The cultures numbers are written in: English, and that of the current language.
    /// </summary>
    public static class LocalisationCultureInfo
    {
        private const string ENGLISH_CULTURE = "en-US";

        private static readonly System.Globalization.CultureInfo s_englishCultureInfo = Create(ENGLISH_CULTURE);
        private static System.Globalization.CultureInfo s_cultureInfo = s_englishCultureInfo;

        public static System.Globalization.CultureInfo EnglishCultureInfo
        {
            get { return s_englishCultureInfo; }
        }

        public static System.Globalization.CultureInfo CultureInfo
        {
            get { return s_cultureInfo; }
        }

        internal static void SetCulture(string cultureName)
        {
            s_cultureInfo = string.IsNullOrEmpty(cultureName) || cultureName == ENGLISH_CULTURE ? s_englishCultureInfo : Create(cultureName);
        }

        private static System.Globalization.CultureInfo Create(string cultureName)
        {
            try
            {
                return System.Globalization.CultureInfo.GetCultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                return System.Globalization.CultureInfo.InvariantCulture;
            }
        }
    }
}
