using UnityEngine;

/// <summary>
/// The visuals of the collectables: their portraits and prefabs, the rarity frames and colours, and the standalone spell card.
/// </summary>
public class CollectableVisualsManager : MonoBehaviour
{
    [SerializeField]
    private RarityVisualCollection m_rarityVisuals;

    [SerializeField]
    private StandaloneSpellCard m_standaloneSpellCard;

    private RarityVisualDefinition m_defaultRarityVisuals = new RarityVisualDefinition();

    public StandaloneSpellCard StandaloneSpellCard
    {
        get { return m_standaloneSpellCard; }
    }

    public RarityVisualDefinition GetRarityByRarity(Rarity rarity)
    {
        RarityVisualDefinition visuals = m_rarityVisuals != null ? m_rarityVisuals.GetVisualDefintionByRarity(rarity) : null;
        return visuals ?? m_defaultRarityVisuals;
    }

    public ACollectableVisualDefinition GetVisualsByCollectable(ICollectable collectable)
    {
        Defender defender = collectable as Defender;
        if (defender != null)
        {
            return ManagerCollection.Get<CharacterManager>().FindVisualsFromDefinition(defender.Definition);
        }

        Trap trap = collectable as Trap;
        if (trap != null)
        {
            return trap.Visuals;
        }

        SpellCard spellCard = collectable as SpellCard;
        if (spellCard != null)
        {
            return spellCard.VisualDefinition;
        }
        return null;
    }

    // Puts a collectable's visual on a layer and in front of the UI it is shown in
    public static void SortInFront(GameObject root, int layer, string sortingLayerName, int sortingOrder)
    {
        if (root == null)
        {
            return;
        }

        Transform[] transforms = root.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < transforms.Length; i++)
        {
            transforms[i].gameObject.layer = layer;
        }

        Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingOrder += sortingOrder;
        }

        Canvas[] canvases = root.GetComponentsInChildren<Canvas>(true);
        for (int i = 0; i < canvases.Length; i++)
        {
            canvases[i].sortingLayerName = sortingLayerName;
            canvases[i].sortingOrder += sortingOrder;
        }
    }
}
