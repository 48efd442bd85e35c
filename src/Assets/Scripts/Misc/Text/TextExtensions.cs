using UnityEngine;
using UnityEngine.UI;
using MelriLor.Localisation;

/// <summary>
/// The Text class is an extension class for arrays of Unity.UI.Text
/// It allows passing Text [] pieces of text to all Unity.UI.Text
/// </summary>
public static class TextExtensions
{
    public static void SetText(this Text[] texts, string text)
    {
        // Each element goes through the null-checked single-item overload, so null entries are
        // skipped, but the array itself must not be null.
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].SetText(text);
        }
    }

    public static void SetLocalisedText(this Text[] texts, string text)
    {
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].SetLocalisedText(text);
        }
    }


    /// <summary>
    /// Extension methods for arrays of MelriLor.UI.SmartText
    /// It allows passing pieces of text to all MelriLor.UI.SmartText
    /// </summary>
    public static void SetText(this MelriLor.UI.SmartText[] texts, string text)
    {
        // Null entries are skipped by the single-item overload; the array must not be null.
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].SetText(text);
        }
    }

    public static void SetLocalisedText(this MelriLor.UI.SmartText[] texts, string text)
    {
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].SetLocalisedText(text);
        }
    }
}
