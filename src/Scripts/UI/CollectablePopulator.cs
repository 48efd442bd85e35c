using System.Collections;
using MelriLor;
using MelriLor.Core;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A class for populating the collectable card front options on a popup with the corresponding card's info.
/// </summary>
public class CollectablePopulator : MonoBehaviour
{
    /// <summary>
    /// Name of the card
    /// </summary>
    [SerializeField]
    Text m_nameText;

    /// <summary>
    /// Current card level
    /// </summary>
    [SerializeField]
    Text m_levelText;

    /// <summary>
    /// Card type. Described at the top of the frame (just under the name box)
    /// </summary>
    [SerializeField]
    Text m_typeLabelText;

    /// <summary>
    /// Card portrait
    /// </summary>
    [SerializeField]
    Image m_iconImage;

    /// <summary>
    /// Localised image. We can't have three images on the card so this is used elsewhere than portrait images
    /// </summary>
    [SerializeField] private LocaliseImage m_iconImageLocalised;

    /// <summary>
    /// New card badge
    /// </summary>
    [SerializeField]
    GameObject m_newBadge;

    /// <summary>
    /// Duplicate bar populator [OPTIONAL]
    /// </summary>
    [Header("Optional")]
    [SerializeField]
    CollectableDuplicateDisplay m_duplicateBarPopulator;

    /// <summary>
    /// Card frame populator
    /// </summary>
    [SerializeField]
    CollectableFramePopulator m_framePopulator;

    /// <summary>
    /// The collectable the card is based off. This is useful for when the user clicks on the card itself to pull up the info on it.
    /// </summary>
    ICollectable m_collectable = null;

    private void Awake()
    {
        // If no LocaliseImage is assigned, the one on the portrait image's object is used.
        if (m_iconImageLocalised == null && m_iconImage !=null)
        {
            m_iconImageLocalised = m_iconImage.GetComponent<LocaliseImage>();
        }
    }

    /// <summary>
    /// Sets up the card front info for the given collectable.
    /// </summary>
    /// <param name="collectable">ICollectable</param>
    public void Populate(ICollectable collectable)
    {
        // This is kept for ShowBadge and _CardPressed, which both do nothing until it is set.
        m_collectable = collectable;

        var name = GetLocalisedStringFromCollectable(m_collectable);
        m_nameText.SetText(name);

        // Populate needs a non-null collectable, because Level, IsNew and IsOwned are read from it
        // directly.
        int level = m_collectable.Level;
        m_levelText.SetText(level.ToStringStandard());

        // Set frame
        m_framePopulator.Populate(m_collectable);

        // Set collectable type label
        if (m_typeLabelText != null)
        {
            // For types other than these three, the label keeps whatever text it had before.
            if (m_collectable is Defender)
            {
                m_typeLabelText.SetLocalisedText(LocalisationStrings.Staff);
            }
            else if (m_collectable is Trap)
            {
                m_typeLabelText.SetLocalisedText(LocalisationStrings.Trap);
            }
            if(m_collectable is SpellCard)
            {
                m_typeLabelText.SetLocalisedText(LocalisationStrings.Spell);
            }
        }

        // Set portrait image
        var visuals = ManagerCollection.Get<CollectableVisualsManager>().GetVisualsByCollectable(m_collectable);

        // Without visuals, the portrait keeps the previous sprite.
        if (visuals != null)
        {
            SetPortraitImage(visuals.PortraitSprite, visuals.PortraitSpriteKey, m_iconImage, m_iconImageLocalised);
        }

        // Show the new icon only if the collectable is new
        ShowBadge(m_collectable.IsNew);

        // Set duplicate bar[OPTIONAL]
        if (m_collectable.IsOwned)
        {
            // Level text visibility follows ownership only when a duplicate bar is assigned.
            // Otherwise it is left as it is.
            if (m_duplicateBarPopulator != null)
            {
                m_duplicateBarPopulator.gameObject.SetActive(true);
                m_duplicateBarPopulator.Initialise(m_collectable, -1);
                m_levelText.gameObject.SetActive(true);
            }
        }
        else
        {
            if (m_duplicateBarPopulator != null)
            {
                m_duplicateBarPopulator.gameObject.SetActive(false);
                m_levelText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A non-empty key takes the localised path, preferring the LocaliseImage component. A null or
    /// empty key disables that component and sets the plain sprite, which requires portraitImage to
    /// be non-null.
    /// </summary>
    public static void SetPortraitImage(Sprite nonLocalisedSprite, string key, Image portraitImage, LocaliseImage portraitImageLocalised)
    {
        if (!string.IsNullOrEmpty(key))
        {
            if (portraitImageLocalised != null)
            {

                // This is re-enabled because an earlier call with an empty key may have disabled
                // it. OnLocalise applies the new key straight away.
                portraitImageLocalised.enabled = true;
                portraitImageLocalised.Key = key;
                portraitImageLocalised.OnLocalise();
            }
            else if (portraitImage != null)
            {
                portraitImage.SetImage(LocalisationImage.Instance.Translate(key));
            }
        }
        else
        {
            if (portraitImageLocalised != null)
            {
                portraitImageLocalised.enabled = false;
            }

            portraitImage.SetImage(nonLocalisedSprite);
        }
    }

    /// <summary>
    /// Displays or hides the "New" badge
    /// </summary>
    /// <param name="show">Should show the new card badge</param>
    public void ShowBadge(bool show)
    {
        // The badge is ignored when no badge object is assigned or before Populate has run.
        if (m_newBadge == null || m_collectable == null)
            return;
        m_newBadge.SetActive(show);
    }

    //A helper method to get a localised string from a given collectable. 
    //Ideally we'd just have a name string on the card, but that would require a lot of refactoring
    private string GetLocalisedStringFromCollectable(ICollectable collectable)
    {
        // The name stays empty for collectable types other than the three below.
        var name = string.Empty;

        //Get the right localisation string based on what type of collectable this is
        if (collectable is Defender)
        {
            name = LocalisationStrings.GetCharacterName(collectable.Id);
        }
        else if (collectable is SpellCard)
        {
            name = LocalisationStrings.GetSpellCardName(collectable.Id);
        }
        else if (collectable is Trap)
        {
            name = LocalisationStrings.GetTrapName(collectable.Id);
        }

        //try to localise the string
        var localisedString = Localisation.Instance.Translate(name);

        //Return the localised string, or at least unlocalised if localisation failed
        return localisedString;
    }
        
    /// <summary>
    /// Called when a card has been pressed. Loads up the information popup with default options. (Could be changed to specify on the way in so we can get the popup options on the card itself)
    /// </summary>
    public void _CardPressed()
    {
        // Presses before Populate are ignored.
        if (m_collectable == null)
        {
            return;
        }

        // The coroutine runs on this component, so deactivating its object stops it.
        StartCoroutine(DisplayCollectableInfo());
    }

    /// <summary>
    /// Displays the collectable info.
    /// </summary>
    public IEnumerator DisplayCollectableInfo()
    {
        // The scene transition manager
        var sceneManager = ManagerCollection.Get<SceneTransitionManager>();

        // Load the collectable popup
        yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.CollectableInfo));

        // Get the collectable popup
        var infoPopup = sceneManager.GetCurrentPopup<CollectableInfoPopup>();
        // If the current popup is not a CollectableInfoPopup, nothing is populated.
        if (infoPopup == null)
        {
            yield break;
        }

        // Populate with defender data
        if (infoPopup != null)
        {
            if (m_collectable is Defender)
            {
                // Every card type opens with SelectMenu.FomoStore, whatever screen the card is on.
                infoPopup.PopulateDefender(null, m_collectable as Defender, SelectMenu.FomoStore, null, null);
            }
            else if (m_collectable is SpellCard)
            {
                infoPopup.PopulateSpellCard(null, m_collectable as SpellCard, SelectMenu.FomoStore, null);
            }
            else if (m_collectable is Trap)
            {
                infoPopup.PopulateTrap(null, m_collectable as Trap, SelectMenu.FomoStore, null);
            }
        }
    }
}
