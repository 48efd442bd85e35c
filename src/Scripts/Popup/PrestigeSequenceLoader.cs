using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks the prestige animation sequence to play (a given one, or one at random) and puts its pieces into the prestige screen.
/// </summary>
public class PrestigeSequenceLoader : MonoBehaviour
{
    [SerializeField]
    private Transform m_sequenceContainer = null;

    [SerializeField]
    private Transform m_barbContainer = null;

    [SerializeField]
    private Transform m_scrollTopContainer = null;

    [SerializeField]
    private Image m_scrollImage = null;

    private PrestigeVisualDefinition m_currentPrestige = null;
    private GameObject m_sequence = null;
    private GameObject m_barb = null;
    private GameObject m_scrollTop = null;

    public PrestigeVisualDefinition CurrentPrestige
    {
        get { return m_currentPrestige; }
    }

    public void Load(PrestigeType type)
    {
        PrestigeVisualDatabase database = ManagerCollection.Get<PrestigeManager>().VisualDatabase;
        PrestigeVisualDefinition definition = type != PrestigeType.Unknown ? database.GetDefinition(type) : null;
        if (definition == null)
        {
            definition = database.GetRandomDefinition();
        }

        if (definition == m_currentPrestige && definition != null)
        {
            return;
        }

        Unload();
        m_currentPrestige = definition;
        if (definition == null)
        {
            DKCLog.Error("PrestigeSequenceLoader: no prestige sequence to load for {0}", type);
            return;
        }

        m_sequence = Create(definition.SequenceResource, m_sequenceContainer);
        m_barb = Create(definition.BarbResource, m_barbContainer);
        m_scrollTop = Create(definition.ScrollTopResource, m_scrollTopContainer);

        if (m_scrollImage != null && definition.ScrollSprite != null)
        {
            m_scrollImage.sprite = definition.ScrollSprite;
        }
    }

    private static GameObject Create(ResourcesObject resource, Transform container)
    {
        if (resource == null || container == null || !resource.IsValid())
        {
            return null;
        }

        GameObject template = resource.LoadAs<GameObject>();
        return template != null ? Instantiate(template, container, false) : null;
    }

    private void Unload()
    {
        if (m_sequence != null)
        {
            Destroy(m_sequence);
        }
        if (m_barb != null)
        {
            Destroy(m_barb);
        }
        if (m_scrollTop != null)
        {
            Destroy(m_scrollTop);
        }
        m_sequence = null;
        m_barb = null;
        m_scrollTop = null;
    }
}
