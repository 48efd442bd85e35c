/*
 * Abstract floor base class: subclasses supply the raid locators, the UI containers and raider tap
 * handling. Both OnRoomTapped overloads route to the virtual TapRoom, whose default hides defender
 * selection and returns false.
 */
using UnityEngine;

public abstract class AFloor : MonoBehaviour, IFloor
{
	public abstract RaidLocators RaidLocators { get; }
	public abstract Transform DamageNumberContainer { get; }
	public abstract Transform RoomUIContainer { get; }
	
	public abstract bool TapRaiders(Vector3 tappedScreenPosition);


	public void OnRoomTapped()
	{
		// Callers without a position get a zero vector.
		OnRoomTapped(new Vector3());
	}
	
	public void OnRoomTapped(Vector3 tappedScreenPosition)
	{
		TapRoom(tappedScreenPosition);
	}
	
	public virtual bool TapRoom(Vector3 tappedScreenPosition)
	{
		EnvironmentManager.UI.HideDefenderSelect();
	    return false;
	}

}
