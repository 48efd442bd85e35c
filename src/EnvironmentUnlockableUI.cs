/*
 * Fills an unlock panel for one generator group. It counts the characters whose unlock location
 * matches the group's definition ID, and shows an unlock-access message only while the group lies
 * beyond the highest owned environment. It also sets the location flavour text and the base price
 * on the purchase button. Once SetGroup has supplied a group, Update switches that button between
 * call-to-action and normal each frame according to affordability.
 */
using UnityEngine;
using UnityEngine.UI;

using Clicker.Core;

public class EnvironmentUnlockableUI : MonoBehaviour
{
    [SerializeField] private Text m_unlockAccessText;
    [SerializeField] private Text m_flavourText;

    [SerializeField] private DKCButton m_purchaseDKCButton;

    private CurrencyGeneratorGroup m_currencyGeneratorGroup;

    public void SetGroup(CurrencyGeneratorGroup group)
    {
        m_currencyGeneratorGroup = group;

        // Counts the unlock database entries tied to this group, for example three matching
        // entries give 3 for the UNLOCK_DUNGEON message.
        int charactersToUnlock = 0;
        var db = ManagerCollection.Get<CharacterManager>().CharacterUnlockDatabase;
        for (int i = 0; i < db.Count; ++i)
        {
            var currentDef = db[i];
            if (currentDef.UnlockLocation == group.Definition.ID)
            {
                ++charactersToUnlock;
            }
        }

        // An index above the highest owned environment means the group is not yet reached, for
        // example highest owned 2 and index 3 shows the message.
        if (m_currencyGeneratorGroup.Index > ManagerCollection.Get<LifetimeStats>().HighestOwnedEnvironment)
        {
            m_unlockAccessText.SetVisible(true);
            m_unlockAccessText.SetLocalisedText("UNLOCK_DUNGEON", charactersToUnlock );
        }
        else
        {
            m_unlockAccessText.SetVisible(false);
        }

        // The key is built from the group index, so index 4 gives "LOCATION_4_DESCRIPTION".
        m_flavourText.SetLocalisedText(string.Format("LOCATION_{0}_DESCRIPTION", group.Index));

        string text = m_currencyGeneratorGroup.Definition.BasePrice.CurrencyToString(2, true, false);

        m_purchaseDKCButton.SetText(text);
    }

    private void Update()
    {
        // Nothing happens until SetGroup has run.
        if (m_currencyGeneratorGroup != null)
        {
            if (m_currencyGeneratorGroup.CanAfford() == true)
            {
                m_purchaseDKCButton.SetState(DKCButton.ButtonStates.CTA);
            }
            else
            {
                m_purchaseDKCButton.SetState(DKCButton.ButtonStates.Normal);
            }
        }
    }
}
