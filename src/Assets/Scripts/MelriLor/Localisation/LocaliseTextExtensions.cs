using UnityEngine.UI;

namespace MelriLor.Localisation
{
    /// <summary>
    /// Puts a key (and parameters) on a Text's LocaliseText, adding one if needed, so the text follows the language.
    /// </summary>
    public static class LocaliseTextExtensions
    {
        public static void SetText(Text text, string key, object[] parameters)
        {
            if (text == null)
            {
                return;
            }

            LocaliseText localise = text.GetComponent<LocaliseText>();
            if (localise == null)
            {
                localise = text.gameObject.AddComponent<LocaliseText>();
            }
            localise.SetKey(key, parameters);
        }

        /// <summary>
        /// New parameters for the key the text already shows; a text without a key is used as the format itself.
        /// </summary>
        public static void SetParams(this Text text, params object[] parameters)
        {
            if (text == null)
            {
                return;
            }

            LocaliseText localise = text.GetComponent<LocaliseText>();
            if (localise != null)
            {
                localise.Parameters = parameters;
                return;
            }

            if (parameters != null && parameters.Length > 0)
            {
                try
                {
                    text.text = string.Format(LocalisationCultureInfo.CultureInfo, text.text, parameters);
                }
                catch (System.FormatException)
                {
                    DKCLog.Warning("SetParams: cannot format \"{0}\"", text.text);
                }
            }
        }
    }
}
