/*
 * Builds the credits list by walking CreditsManager's database in order and instantiating one
 * entry per definition under m_container. CreditsType chooses between the title and name
 * templates. Populate runs on every OnEnable and appends new entries without removing earlier
 * ones.
 */
using UnityEngine;

using MelriLor.Core;
using MelriLor.Localisation;

public class CreditsPopup : Popup
{
    [SerializeField] private CreditsEntry m_titleTemplate = null;
    [SerializeField] private CreditsEntry m_nameTemplate = null;

    [SerializeField] private Transform m_container = null;

    private void OnEnable()
    {
        Populate();
    }

    public void Populate()
    {
        CreditsManager creditManager = ManagerCollection.Get<CreditsManager>();
        CreditsDatabase db= creditManager.Credits;
        Localisation loc = Singleton<Localisation>.Instance;
        for (int i = 0; i < db.Count; ++i)
        {
            CreditsDefinition.Type type = db[i].CreditsType;
            if (type == CreditsDefinition.Type.Title)
            {
                // Passing false keeps the template's local layout under the container rather than
                // its world position.
                CreditsEntry entry = Instantiate(m_titleTemplate, m_container, false);
                // Only these four English section names are swapped for translated strings; any
                // other title is shown as it is written in the database.
                string toTranslate = db[i].CreditsName;
                // We need to pair the incoming strings with the strings in the localiaiton sheet.
                if (toTranslate == "Development Team")
                {
                    toTranslate = loc.Translate("CREDITS_DEVELOPMENT_TEAM");
                }
                else if (toTranslate == "Support and Publishing")
                {
                    toTranslate = loc.Translate("CREDITS_SUPPORT_PUBLISHING");
                }
                else if (toTranslate == "Special Thanks")
                {
                    toTranslate = loc.Translate("CREDITS_SPECIAL_THANKS");
                }
                else if (toTranslate == "Management")
                {
                    toTranslate = loc.Translate("CREDITS_MANAGEMENT");
                }

                entry.Populate(toTranslate);
            }
            else if(type == CreditsDefinition.Type.Copyright)
            {
                CreditsEntry entry = Instantiate(m_nameTemplate, m_container, false);
                string toTranslate =loc.Translate("CREDITS_COPYRIGHT");

                entry.Populate(toTranslate);

            }
            else
            {
                CreditsEntry entry = Instantiate(m_nameTemplate, m_container, false);
                // Any other type is a name, shown untranslated with the name template.
                entry.Populate(db[i].CreditsName);
            }
        }
    }
}
