/*
 * Drives a room's animator from the generator's level. ForceCurrentState, used on Initialise and
 * re-enable, clears pending triggers and snaps to the current rarity with ForceState set.
 * CheckUpgrade fires Upgrade on a rarity change and 2xSpeed on a star-count change, clearing
 * ForceState so those transitions play. Both do nothing until the animator is initialised.
 */
using UnityEngine;
using Clicker.Core;

public class RoomUpgradeAnim : MonoBehaviour 
{
	[SerializeField] private Animator	m_animator;

	private CurrencyGenerator m_generator;
	private CurrencyGeneratorRarity m_roomRarity;
	private int m_lastStars = -1;

#region Methods

	public void Initialise( CurrencyGenerator generator )
	{
		m_generator = generator;

		ForceCurrentState();
	}

	private void OnEnable()
	{
		if( m_generator != null )
		{
			ForceCurrentState();
		}
	}

	private void ForceCurrentState()
	{
		// The cached rarity and stars are only set here once the animator is initialised, so
		// CheckUpgrade compares against them.
		if( m_animator.isInitialized )
		{
			m_animator.ResetTrigger( "2xSpeed" );
			m_animator.ResetTrigger( "Upgrade" );
			m_animator.SetBool( "ForceState", true );
			m_animator.SetInteger( "Rarity", (int)m_generator.CurrentLevel.Rarity );
			m_roomRarity = m_generator.CurrentLevel.Rarity;
			m_lastStars = m_generator.CurrentLevel.StarCount;
		}
	}

	public void CheckUpgrade()
	{
		if( m_animator.isInitialized )
		{
			if( m_roomRarity != m_generator.CurrentLevel.Rarity )
			{
				m_animator.SetTrigger( "Upgrade" );
				m_animator.SetBool( "ForceState", false );
				m_animator.SetInteger( "Rarity", (int)m_generator.CurrentLevel.Rarity );
				m_roomRarity = m_generator.CurrentLevel.Rarity;
			}
			if( m_lastStars != m_generator.CurrentLevel.StarCount )
			{
				m_animator.SetTrigger( "2xSpeed" );
				m_animator.SetBool( "ForceState", false );
				m_lastStars = m_generator.CurrentLevel.StarCount;
			}
		}
	}

	#endregion
}
