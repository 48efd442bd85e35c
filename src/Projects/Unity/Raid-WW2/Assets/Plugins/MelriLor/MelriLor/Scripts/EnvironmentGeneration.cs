/*
 * Serializable containers for environment layout settings. EnvironmentData holds shared prefabs,
 * spacing numbers and arrays of per-location and per-room data.
 */
using System;
using UnityEngine;

[Serializable]
public class EnvironmentData
{
	public GameObject BaseRoomTemplate;
	public GameObject PurchasedTemplate;
	public GameObject UnPurchasedTemplate;
	public GameObject RaidLocatorsTemplate;
	public GameObject RoomSeperatorTemplate;
	public GameObject RoomDarkenatorTemplate;
	/// <summary>
	/// Both arrays start empty rather than null, so code that walks them works on a freshly
	/// constructed instance.
	/// </summary>
	public LocationData[] Locations = new LocationData[0];
	public RoomData[] Rooms = new RoomData[0];

	public float RoomSpacing = -420;
	public int RoomSortOffset = 1000;
	public float DividerStartY = 275;
}

[Serializable]
public class LocationData
{
	public GameObject TopEnvironmentTemplate;
	public Sprite RoomSeperatorImage;
	public Color LocationTint = new Color(1,1,1,1);
}

[Serializable]
public class RoomData
{
	public GameObject RoomTemplate;
	public GameObject FacadeTemplate;

	/// <summary>
	/// The tooltip states the indexing; the array may be shorter than the number of locations.
	/// </summary>
	[Tooltip("Override the colours for each location (0 = EC, etc)")]
	public Color[] LocationColorOverrides = new Color[0];
}
