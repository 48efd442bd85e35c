using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A class for populating the card frame with the given card's type info.
/// </summary>
public class CollectableFramePopulator : MonoBehaviour
{
    /// <summary>
    /// Rarity Color to Rarity banner sprite pair
    /// </summary>
    [Serializable]
    public class RarityBannerSpriteDictionary : MelriLor.Core.Collections.SerializableDictionary<Rarity, GameObject>
    { }

    /// <summary>
    /// Enum for frame types relative to spacing used for the title
    /// </summary>
    public enum FrameType
    {
        Default,
        WithoutTitle,
        None
    };

    //Frame type
    [SerializeField]
    private FrameType m_frameType;

    //Portrait rarity image
    [SerializeField]
    Image m_portraitRarityImage;

    //Background rarity image[OPTIONAL]
    [Header("Optional")]
    [SerializeField]
    Image m_backgroundRarityImage;

    //The collection of text labels on the frame. Helps us for if the label colors overlap with the frame at some point down the road.
    [SerializeField]
    Text[] m_frameTextLabels;

    //Duplicate/New card icons
    [SerializeField]
    Image m_duplicateIcon;

    //Limited Edition trim
    [SerializeField]
    GameObject m_limitedEditionTrim;


    //Information Popup Dependencies


    //Back panel image
    [SerializeField]
    private Image m_infoPopupBackPanel;

    //Banner background image
    [SerializeField]
    private Image m_infoPopupBannerColor;

    //Statboxes behind level info and experience bar.
    [SerializeField]
    private Image[] m_infoPopupStatboxes;

    //Rarity Color to Rarity banner sprite collection
    [Header("Info Popup")]
    [SerializeField]
    private RarityBannerSpriteDictionary m_infoPopupBannerSprites = new RarityBannerSpriteDictionary();

    /// <summary>
    /// Sets up the card frame with the rarity.
    /// </summary>
    /// <param name="collectable">ICollectable</param>
    public void Populate(ICollectable collectable)
    {
        if (collectable != null)
        {
            // A null collectable falls back to Rarity.None with no limited-edition trim.
            Populate(collectable.Rarity, collectable.IsLimitedEdition);
        }
        else
        {
            Populate(Rarity.None, false);
        }
    }

    /// <summary>
    /// The rarity is given explicitly. The collectable is only used for its limited-edition flag,
    /// and null counts as not limited.
    /// </summary>
    public void Populate(Rarity rarity, ICollectable collectable)
    {
        if (collectable != null)
        {
            Populate(rarity, collectable.IsLimitedEdition);
        }
        else
        {
            Populate(rarity, false);
        }
    }

    /// <summary>
    /// Sets up the card frame with the rarity.
    /// </summary>
    /// <param name="rarity">Rarity</param>
    public void Populate(Rarity rarity, bool isLimitedEdition)
    {
        // Every visual below comes from this one rarity definition.
        var rarityDefinition = ManagerCollection.Get<CollectableVisualsManager>().GetRarityByRarity(rarity);

        // Portrait rarity
        if (m_portraitRarityImage != null)
        {
            Sprite portraitRarity = null;
            // Any type other than Default, including None, uses the frame without title space.
            if (m_frameType == FrameType.Default)
            {
                portraitRarity = rarityDefinition.DefaultFrame;
            }
            else
            {
                portraitRarity = rarityDefinition.FrameWithoutSpaceForTitle;
            }
            m_portraitRarityImage.SetImage(portraitRarity);
        }

        // Background rarity
        if (m_backgroundRarityImage != null)
        {
            var backgroundSprite = rarityDefinition.Background;
            // With no background sprite the image is hidden, not left showing the previous
            // rarity's sprite.
            if (backgroundSprite != null)
            {
                m_backgroundRarityImage.SetImage(backgroundSprite);
            }
            else
            {
                m_backgroundRarityImage.Hide();
            }
        }

        // Frame text
        if(m_frameTextLabels != null)
        {
            var labelColor = rarityDefinition.CollectableFrameTextColor;
            for(int count = 0; count < m_frameTextLabels.Length; count++)
            {
                m_frameTextLabels[count].SetColor(labelColor);
            }
        }

        // Duplicate Icon
        if (m_duplicateIcon != null)
        {
            // As with the background, a missing sprite hides the icon.
            var iconSprite = rarityDefinition.DuplicateIcon;
            if (iconSprite != null)
            {
                m_duplicateIcon.SetImage(iconSprite);
            }
            else
            {
                m_duplicateIcon.Hide();
            }
        }

        // Limited edition trim
        if(m_limitedEditionTrim != null)
        {
            // The trim never shows for Rarity.None, even when the collectable is limited edition.
            m_limitedEditionTrim.SetActive(isLimitedEdition && !(rarity == Rarity.None));
        }

        //Banner sprite. Because we don't want a banner on non-rarity cards
        foreach (var bannerSprite in m_infoPopupBannerSprites)
        {
            // Every banner is set on each call, so only the entry keyed by this rarity stays
            // active. A rarity with no entry leaves all banners hidden.
            bannerSprite.Value.SetActive(bannerSprite.Key == rarity);
        }

        // Info popup back panel color
        if (m_infoPopupBackPanel != null)
        {
            var outlinerColor = rarityDefinition.InfoPopupBackPanelColor;
            m_infoPopupBackPanel.color = outlinerColor;
        }

        // Info popup banner color
        if (m_infoPopupBannerColor != null)
        {
            var bannerColor = rarityDefinition.InfoPopupBannerColor;
            m_infoPopupBannerColor.color = bannerColor;
        }

        // Info popup stat boxes
        if (m_infoPopupStatboxes != null)
        {
            var statboxColor = rarityDefinition.InfoPopupStatBoxColor;
            for(int count = 0; count < m_infoPopupStatboxes.Length; count++)
            {
                m_infoPopupStatboxes[count].color = statboxColor;
            }
        }
    }
}
