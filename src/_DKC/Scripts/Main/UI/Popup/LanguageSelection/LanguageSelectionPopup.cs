/*
 * Builds one LanguageToggle per language from the Localisation singleton when the popup wakes,
 * marks the current language active and sizes the container to fit the rows. Choosing a toggle
 * raises its OnLanguageSelected, which this popup handles by lighting only the chosen toggle and
 * switching the global language.
 */
using System;
using System.Collections.Generic;
using MelriLor;
using MelriLor.Core;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectionPopup : Popup
{
    [SerializeField]
    private GameObject m_languageTemplate;

    [SerializeField]
    private RectTransform m_container;

    private List<LanguageToggle> m_languages;

    protected override void Awake()
    {
        base.Awake();
        
        m_languages = new List<LanguageToggle>();

        List<Localisation.Language> languages = Singleton<Localisation>.Instance.Languages;
        for(int i = 0; i < languages.Count; i++)
        {
            Localisation.Language lang = languages[i];
            var entry = UnityEngine.Object.Instantiate(m_languageTemplate);
            entry.transform.SetParent(m_container, false);
            entry.name = lang.LanguageNameLocalisationKey;

            // The active check compares the resource name, which is the same value SetLanguage
            // stores as the toggle's Language.
            bool active = lang.ResourceName == Singleton<Localisation>.Instance.CurrentLanguage;

            LanguageToggle toggle = entry.GetComponent<LanguageToggle>();
            toggle.SetLanguage(lang.LanguageNameLocalisationKey, lang.ResourceName);
            toggle.SetActive(active);
            toggle.OnLanguageSelected += OnLanguageSelected;
            m_languages.Add(toggle);            
        }

        VerticalLayoutGroup layout = m_container.GetComponent<VerticalLayoutGroup>();

        // Height is computed from the template row height plus spacing and padding: 4 rows of 60
        // with spacing 10 and padding 20 top and bottom gives 240 + 30 + 40 = 310.
        float height = m_languages.Count * ((RectTransform)m_languageTemplate.transform).rect.height;
        height += (m_languages.Count - 1) * layout.spacing;
        height += layout.padding.top;
        height += layout.padding.bottom;

        m_container.sizeDelta = new Vector2(m_container.sizeDelta.x, height);
    }

    public void OnLanguageSelected(string language)
    {
        for(int i = 0; i < m_languages.Count; i++)
        {
            // Matches on resource name, so with unique names only the chosen toggle stays active.
            m_languages[i].SetActive(m_languages[i].Language == language);
        }

        Singleton<Localisation>.Instance.SetLanguage(language);
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public override void Close()
    {
        base.Close();
    }
}
