/*
 * A single language row: SetLanguage stores the resource name and pushes the title key to every
 * name label, SetActive swaps the active and inactive visuals, and a click reports the stored name
 * through OnLanguageSelected.
 */
using System;
using MelriLor.Localisation;
using UnityEngine;

public class LanguageToggle : MonoBehaviour
{
    public Action<string> OnLanguageSelected;

    [SerializeField]
    private GameObject m_activeState;

    [SerializeField]
    private GameObject m_inactiveState;

    [SerializeField]
    private LocaliseText[] m_languageNames;

    private string m_language;

    public string Language{ get{ return m_language; } }

    public void SetLanguage(string titleKey, string language)
    {
        m_language = language;

        for(int i = 0; i < m_languageNames.Length; i++)
        {
            m_languageNames[i].SetKey(titleKey);
        }
    }

    public void SetActive(bool active)
    {
        m_activeState.SetActive(active);
        m_inactiveState.SetActive(!active);
    }

    public void OnClicked()
    {
        OnLanguageSelected(m_language);
    }
}
