/*
 * Shows a room decoration only once rarity reaches m_minRarity. When an upgrade first crosses that
 * minimum, it spawns a pooled goblin poof under the nearest ancestor named "3D", offset from the
 * element's position.
 */
using UnityEngine;

public class RoomUpgradeElement : MonoBehaviour
{
    [SerializeField] private Clicker.Core.CurrencyGeneratorRarity m_minRarity;
	[SerializeField] private CharacterBounds				m_tapBounds;
    [SerializeField] private SFXAudioKey					m_tapSound;
    [SerializeField] private Vector3 m_poofOffset = Vector3.zero;
	[SerializeField] private bool							m_usesPoof = true;

    /// <summary>
    /// Count is the starting value, so the first call with a real rarity differs from it and
    /// applies visibility.
    /// </summary>
    private Clicker.Core.CurrencyGeneratorRarity m_currentRarity = Clicker.Core.CurrencyGeneratorRarity.Count;
	public CharacterBounds TapBounds {
		get { return m_tapBounds; }
    }
	public SFXAudioKey GoblinTapSound {
		get { return m_tapSound; }
        set { m_tapSound = value; }
    }

	public void SetCurrentRarity( Clicker.Core.CurrencyGeneratorRarity rarity, bool isUpgrade )
    {
        if( m_currentRarity != rarity )
        {
			bool forwardProgress = rarity > m_currentRarity;
            bool wasEnabled = (int)m_currentRarity >= (int)m_minRarity;
            m_currentRarity = rarity;
            gameObject.SetActive( (int)m_currentRarity >= (int)m_minRarity );

            // The poof plays only for a forward upgrade that moves the element from below the
            // minimum to at or above it. Initial setup (isUpgrade false) and downgrades only
            // toggle visibility.
            if(isUpgrade && forwardProgress && wasEnabled == false && m_usesPoof && (int)m_currentRarity >= (int)m_minRarity)
            {
                Transform parent = GetPoofParent();
                GoblinPoof poof = ManagerCollection.Get<PoolManager>().CreateGoblinPoof( parent );
                poof.SetPosition( transform.position + m_poofOffset );
            }
        }
    }

    private Transform GetPoofParent()
    {
        Transform parent = transform;
        // Climbs the parent chain until it finds a transform named "3D".
        while(parent.name != "3D")
        {
            parent = parent.parent;
        }

        return parent;
    }
}
