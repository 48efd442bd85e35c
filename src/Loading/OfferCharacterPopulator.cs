/*
 * Shows a limited-time offer's character reward: headers, duplicate count, portrait, rarity,
 * badges, skills and a 3D actor or spell card. Populate sets the offer texts and resolves the
 * collectable, then ShowCollectable builds the display. It stores the collectable, the actor's
 * animator and the bounds used for clicks. Those fields are later read by the click handlers,
 * which play attack, trigger or special animations with their sounds. A repeated call with the
 * same collectable only refreshes the portrait, rarity and duplicate icon.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Audio;
using MelriLor.Localisation;

public class OfferCharacterPopulator : MonoBehaviour
{
    [SerializeField]
    private Image m_characterImage;
    [SerializeField]
    private LocaliseImage m_characterImageLocalised;

    [SerializeField]
    private Text m_offerHeader;
    [SerializeField]
    private Text m_bundleHeader;
    [SerializeField]
    private Transform m_monsterDisplayContainer;
    [SerializeField]
    private CharacterBounds m_clickableBounds;

    [SerializeField]
    private MonsterRarityImage      m_monsterRarity;
    [SerializeField]
    private Image                   m_duplicateIcon;
    [SerializeField]
    private Text                    m_duplicateText;
    [SerializeField]
    private Text                    m_characterNameText;

    [SerializeField]
    private MonsterSkillsDisplay    m_characterSkillDisplay;

    [SerializeField]
    private Text                    m_flavourText;

    [SerializeField]
    private Badge                   m_newBadge;

    [SerializeField]
    private GameObject              m_limitedEditionBadge;
    [SerializeField]
    private Text                    m_limitedEditionBadgeText;

    /// <summary>
    /// The collectable currently displayed; ShowCollectable compares it with the new one to decide
    /// whether to rebuild the actor.
    /// </summary>
    private ICollectable m_collectable;

    /// <summary>
    /// Set only when a template actor is created, and required by both click handlers before they
    /// animate anything.
    /// </summary>
    private CharacterAnimator       m_selectedCharacterAnimator;

    /// <summary>
    /// Area that a click must fall inside to trigger the animations, either the actor's own bounds
    /// or the serialized default.
    /// </summary>
    private CharacterBounds         m_activeClickableBounds;


    private StandaloneSpellCard     m_standaloneSpellCard;
    

    /// <summary>
    /// When no localised image is assigned, it is looked up on the portrait image, so it can still
    /// be passed on when the portrait is set.
    /// </summary>
    private void Awake()
    {
        // default to getting the localised text from the image itself
        if (m_characterImageLocalised == null && m_characterImage != null)
        {
            m_characterImageLocalised = m_characterImage.GetComponent<LocaliseImage>();
        }
    }

    public void Populate(CharacterReward characterReward, LimitedTimeOffer offer)
    {
        // Without an offer, no headers are set and the collectable stays null, so ShowCollectable
        // clears the display state and returns.
        if (offer != null)
        {
            m_offerHeader.SetLocalisedText(offer.EventData.EventHeaderKey);
        }


        ICollectable collectable = null;
        if (offer != null)
        {
            // The collectable is found from the offer's reward type and the reward ID, so both
            // headers depend on the offer being present.
            collectable = ICollectableUtils.GetCollectable(offer.EventData.RewardType, characterReward.ID);
            m_bundleHeader.SetLocalisedText(offer.BundleData.BundleHeaderKey, Localisation.Instance.Translate(LocalisationStrings.GetCollectableName(collectable)));
        }

        if (m_duplicateText != null)
        {
            // For a reward with 3 duplicates the text reads "x3".
            m_duplicateText.SetText(string.Format("x{0}", characterReward.Duplicates));
        }

        ShowCollectable(collectable);
    }

    public void OnDestroy()
    {

    }

    /// <summary>
    /// Returns at once when there is no display container, leaving the stored collectable
    /// unchanged.
    /// </summary>
    void ShowCollectable(ICollectable collectable)
    {
        if (m_monsterDisplayContainer == null)
        {
            return;
        }

        // Clickable bounds are reset whenever something was shown before, so old bounds are not
        // used while the new display is built.
        if (m_collectable != null)
        {
            m_activeClickableBounds = null;
        }

        ICollectable oldCollectable = m_collectable;
        m_collectable = collectable;

        if (collectable == null)
        {
            // Null means we're setting up the table to show nothing
            return;
        }

        m_newBadge.SetVisible(collectable.IsNew);

        CollectableVisualsManager visMan = ManagerCollection.Get<CollectableVisualsManager>();
        ACollectableVisualDefinition visDef = visMan.GetVisualsByCollectable(m_collectable);
        RarityVisualDefinition rarDef = visMan.GetRarityByRarity(m_collectable.Rarity);

        if (visDef != null)
        {
            CollectablePopulator.SetPortraitImage(visDef.PortraitSprite, visDef.PortraitSpriteKey, m_characterImage, m_characterImageLocalised);
        }

        if (m_monsterRarity != null)
        {
            m_monsterRarity.SetRarity(m_collectable.Rarity);
        }

        if (m_duplicateIcon != null)
        {
            m_duplicateIcon.SetImage(rarDef.DuplicateIcon);
        }
        
        // Rebuilding is skipped for the same collectable, so the name, skills, badges and actor
        // from the earlier call stay as they are.
        if (collectable == oldCollectable)
        {
            return;
        }
       
        m_characterNameText.SetLocalisedText(LocalisationStrings.GetCollectableName(m_collectable));
        m_characterNameText.SetColor(rarDef.NameTextColor);
        BetterOutline outline = m_characterNameText.GetComponent<BetterOutline>();
        if (outline != null)
        {
            outline.effectColor = rarDef.NameTextOutlineColor;
        }

        if (m_characterSkillDisplay != null)
        {
            // Only defenders, traps and spell cards have a skill panel; any other collectable type
            // hides it.
            if (m_collectable is Defender)
            {
                m_characterSkillDisplay.Show();
                m_characterSkillDisplay.SetDefender(m_collectable as Defender);
            }
            else if (m_collectable is Trap)
            {
                m_characterSkillDisplay.Show();
                m_characterSkillDisplay.SetTrap(m_collectable as Trap);
            }
            else if (m_collectable is SpellCard)
            {
                m_characterSkillDisplay.Show();
                m_characterSkillDisplay.SetSpellCard(m_collectable as SpellCard);
            }
            else
            {
                m_characterSkillDisplay.Hide();
            }
        }

        if (m_limitedEditionBadge != null)
        {
            // The badge shows for limited edition or still-locked collectables. The text below
            // prefers the limited edition wording when both hold.
            m_limitedEditionBadge.SetVisible(m_collectable.IsLimitedEdition || !m_collectable.IsUnlocked);

        }

        if (m_limitedEditionBadgeText != null)
        {
            if (m_collectable.IsLimitedEdition)
            {
                m_limitedEditionBadgeText.SetLocalisedText(LocalisationStrings.LimitedEdition, Localisation.Instance.Translate(LocalisationStrings.GetRarity(m_collectable.Rarity)), Localisation.Instance.Translate(LocalisationStrings.GetCollectableType(m_collectable)));
            }
            else if (!m_collectable.IsUnlocked)
            {
                m_limitedEditionBadgeText.SetLocalisedText(LocalisationStrings.EarlyAccess, Localisation.Instance.Translate(LocalisationStrings.GetRarity(m_collectable.Rarity)), Localisation.Instance.Translate(LocalisationStrings.GetCollectableType(m_collectable)));

            }
        }


        // destroy any existing monster in this slot
        foreach (Transform child in m_monsterDisplayContainer.transform)
        {
            Destroy(child.gameObject);
        }

        if (m_standaloneSpellCard != null)
        {
            Destroy(m_standaloneSpellCard);
            m_standaloneSpellCard = null;
        }

        if (visDef.Template != null)
        {
            //Create new actor
            GameObject instance = GameObject.Instantiate(visDef.Template);
            instance.transform.SetParent(m_monsterDisplayContainer, false);
            
            CharacterBounds cBounds = instance.GetComponentInChildren<CharacterBounds>();
            
            // The actor's own bounds are used unless it has none or asks for the default offer
            // bounds, in which case the serialized bounds are used.
            m_activeClickableBounds = cBounds ?? m_clickableBounds;
            if (m_activeClickableBounds.UseDefaultLTOBounds)
            {
                m_activeClickableBounds = m_clickableBounds; // use default LTO bounds
            }
            
            if (cBounds != null)
            {
                // An actor with bounds is moved by their offer-specific offset; without bounds it
                // stays at the container's origin.
                instance.transform.localPosition = cBounds.GetLTOOffset();
            }

            m_selectedCharacterAnimator = instance.GetComponentInChildren<CharacterAnimator>();

            CharacterSpriteOffsetter spriteOffsetter = instance.GetComponentInChildren<CharacterSpriteOffsetter>();
            if (spriteOffsetter != null)
            {
                spriteOffsetter.enabled = false;
            }

            // Moves the actor onto the UI layer and sorting layer so it draws with the interface.
            CollectableVisualsManager.SortInFront(instance, Layers.UI, SortingLayers.UI, 0);
        }
        else if (m_collectable is SpellCard)
        {
            m_standaloneSpellCard = GameObject.Instantiate(visMan.StandaloneSpellCard);
            m_standaloneSpellCard.transform.SetParent(m_monsterDisplayContainer, false);
            m_standaloneSpellCard.transform.localPosition = Vector3.zero;

            m_activeClickableBounds = m_clickableBounds;

            m_standaloneSpellCard.Initialise(m_collectable as SpellCard);
            m_standaloneSpellCard.Show();
        }

    }

    /// <summary>
    /// Converts a screen position into a point on the display plane and animates the actor if that
    /// point falls inside the active bounds.
    /// </summary>
    public void _OnPortraitInfoClicked(Vector3 screenPosition)
    {
        if (m_activeClickableBounds != null && m_selectedCharacterAnimator != null)
        {
            //Cast the ray from the input adjusting the z to be near the camera or we wont collide with anything
            Vector3 mousePos = transform.position;
            Camera cam = Cameras.Instance.UICamera;
            // The z coordinate is set to the camera's near clip plane before the ray is built from
            // the screen point.
            screenPosition = new Vector3(screenPosition.x, screenPosition.y, cam.nearClipPlane);
            Ray ray = cam.ScreenPointToRay(screenPosition);

            //Build plane based on the monster display container
            Plane plane = new Plane(m_monsterDisplayContainer.forward, m_monsterDisplayContainer.position);

            //Raycast to get correct UI position
            float distance;
            if (plane.Raycast(ray, out distance))
            {
                mousePos = ray.GetPoint(distance);
            }

            //Get the clickable bounds
            Bounds bounds = m_activeClickableBounds.GetBounds();

            //Clamp the z of the touch position
            Vector3 checkPos = mousePos;
            // Setting z to the bounds' centre means only the x and y of the click decide whether
            // it is inside.
            checkPos.z = bounds.center.z;

            //Check this position is inside the correct bounds
            bool isInside = bounds.Contains(checkPos);

            //Play effect and trigger if not in progress already
            if (isInside && !m_selectedCharacterAnimator.IsCurrentState("Attack") && !m_selectedCharacterAnimator.IsCurrentState("Trigger"))
            {
                m_selectedCharacterAnimator.Attack();
                m_selectedCharacterAnimator.Trigger();
                ManagerCollection.Get<CollectionSoundManager>().PlayAttackSoundForCollectable(m_collectable, true);
            }
        }
    }

    /// <summary>
    /// Needs only an animator, so it works without any clickable bounds being set.
    /// </summary>
    public void _OnActiveSkillClicked()
    {
        if (m_selectedCharacterAnimator != null)
        {
            m_selectedCharacterAnimator.Special();
            ManagerCollection.Get<CollectionSoundManager>().PlayPokeSound(m_collectable, CollectionAudioKey.SpecialAttack);
        }
    }

    public void OnClose()
    {
    }
}
