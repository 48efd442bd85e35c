/*
 * Relays a BoxBroke call to the linked courier present's GiveReward.
 */
using UnityEngine;

public class CourierPresentBoxEvent : MonoBehaviour {

	[SerializeField]
	private CourierPresent m_courierPresent;

	public void BoxBroke()
	{
		m_courierPresent.GiveReward();
	}
}
