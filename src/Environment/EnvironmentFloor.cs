/*
 * Top environment floor that sends screen taps to presents, raiders and the raid timer, using the
 * raid manager's locators.
 */
using UnityEngine;

public class EnvironmentFloor : AFloor
{
	#region IFloor
	public override RaidLocators RaidLocators
	{
		get { return EnvironmentManager.EnvironmentRaidManager.RaidLocators; }
	}

	public override Transform DamageNumberContainer
	{
		get { return transform; }
	}

    [SerializeField]
    private Transform m_roomUIContainer;
	public override Transform RoomUIContainer
	{
        get { return m_roomUIContainer; }
	}
	
	/// <summary>
	/// After the base call, handlers are tried in order and the first one that takes the tap ends
	/// the search. False means none did.
	/// </summary>
	public override bool TapRoom(Vector3 tappedScreenPosition)
	{
		base.TapRoom(tappedScreenPosition);
        
		if (ManagerCollection.Get<PresentManager>().PresentAreaTapped(tappedScreenPosition))
		{
			return true;
		}
        
		if (TapRaiders(tappedScreenPosition))
		{
			return true;
		}

		if (EnvironmentManager.RaidTimer.TryTappingRaidTimer(tappedScreenPosition))
		{
			return true;
		}

		return false;
	}
	
	public override bool TapRaiders(Vector3 tappedScreenPosition)
	{
        return ManagerCollection.Get<TapDamageManager>().TryTap(tappedScreenPosition, RaidLocators, -1);
	}
	#endregion
}
