/*
 * Builds a vertical stack of rooms from EnvironmentData and reskins it for each location.
 * BuildRooms clears old rooms and creates one room per RoomData entry, with its facade, 3D model
 * and raid locators. It then adds separators, collects tintable materials and moves the camera so
 * the first room fills the view width. BuildEnvironment swaps the top scenery and separator sprite
 * for one location and applies tints. It relies on the divider and material lists that BuildRooms
 * fills, so BuildRooms must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentConstructor : MonoBehaviour
{
	[SerializeField]
	private EnvironmentData m_data = new EnvironmentData();

	[SerializeField]
	private RoomCollection m_roomParent;

	[SerializeField]
	private Transform m_roomLocatorsParent;

	[SerializeField]
	private Transform m_topEnvironmentParent;

	[SerializeField]
	private Camera m_camera;

	private List<Image> m_dividers;

	/// <summary>
	/// Holds one RoomMaterials per room, in the same order as m_data.Rooms; TintEnvironment indexes
	/// both with the same i.
	/// </summary>
	private List<RoomMaterials> m_roomMaterials = new List<RoomMaterials>();

	/// <summary>
	/// Facades and separators share this set, which takes the location's main tint and never a
	/// per-room override.
	/// </summary>
	private RoomMaterials m_globalMaterials = new RoomMaterials();

	public void ClearEnvironment()
	{
		EmptyContainer(m_topEnvironmentParent);
	}

	public void BuildEnvironment(int index)
	{
		// An out-of-range index falls back to location 0 with a warning instead of throwing.
		if (index < 0 || index >= m_data.Locations.Length)
		{
			DKCLog.Warning("Trying to build a location out of bounds! (defaulting to 0) : " + index);
			index = 0;
		}
		LocationData locationData = m_data.Locations[index];
		ClearEnvironment();
		Spawn3DChild(m_topEnvironmentParent, locationData.TopEnvironmentTemplate);
		for (int i = 0; i < m_dividers.Count; i++)
		{
			m_dividers[i].sprite = locationData.RoomSeperatorImage;
		}
		ApplyTints(index);
	}

	public void ApplyTints(int index)
	{
		if (index < 0 || index >= m_data.Locations.Length)
		{
			DKCLog.Warning("Trying to build a location out of bounds! (defaulting to 0) : " + index);
			index = 0;
		}
		LocationData locationData = m_data.Locations[index];
		TintEnvironment(index, locationData.LocationTint);
	}

	private void TintEnvironment(int locationIndex, Color mainTint)
	{
		for (int i = 0; i < m_roomMaterials.Count; i++)
		{
			Color tint = mainTint;
			RoomData roomData = m_data.Rooms[i];
			// A room's override applies only if its array covers this location: with locationIndex
			// 2, an array of length 3 uses entry 2, while length 2 keeps the main tint.
			if (locationIndex < roomData.LocationColorOverrides.Length)
			{
				tint = roomData.LocationColorOverrides[locationIndex];
			}
			m_roomMaterials[i].SetTint(tint);
		}
		m_globalMaterials.SetTint(mainTint);
	}

	public void ClearRooms()
	{
		EmptyContainer(m_roomParent.transform);
		EmptyContainer(m_roomLocatorsParent);
		m_roomMaterials.Clear();
		m_globalMaterials = new RoomMaterials();
	}

	[ContextMenu("Build Rooms")]
	public void BuildRooms()
	{
		ClearRooms();
		m_roomParent.Configure(m_data.RoomSpacing);
		for (int i = 0; i < m_data.Rooms.Length; i++)
		{
			GameObject roomObject = Object.Instantiate(m_data.BaseRoomTemplate, m_roomParent.transform);
			roomObject.name = "Room_" + i;
			RectTransform roomRect = roomObject.transform as RectTransform;
			// Rooms stack upward by RoomSpacing, e.g. a spacing of 400 puts room 2 at y 800;
			// horizontal offsets are zeroed and the width is forced to 640.
			roomRect.localPosition = new Vector3(0f, i * m_data.RoomSpacing, 0f);
			roomRect.localScale = Vector3.one;
			roomRect.localRotation = Quaternion.identity;
			roomRect.offsetMin = new Vector2(0f, roomRect.offsetMin.y);
			roomRect.offsetMax = new Vector2(0f, roomRect.offsetMax.y);
			roomRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 640f);
			Canvas roomCanvas = roomObject.GetComponent<Canvas>();
			roomCanvas.worldCamera = SingletonInstance<Cameras>.Instance.EnvironmentCamera;
			// Later rooms draw above earlier ones: with a RoomSortOffset of 10, rooms 0, 1 and 2
			// get orders 10, 20 and 30.
			roomCanvas.sortingOrder = (i + 1) * m_data.RoomSortOffset;
			RoomMaterials roomMaterials = new RoomMaterials();
			BuildRoom(roomObject, m_data.Rooms[i], roomMaterials, i);
			m_roomMaterials.Add(roomMaterials);
			RoomUI roomUI = roomObject.GetComponent<RoomUI>();
			BuildRoomLocators(i, roomUI);
			m_roomParent.AddRoom(roomUI);
		}
		BuildDividers();
		PositionCamera(m_roomParent.GetRoom(0));
	}

	/// <summary>
	/// Moves the camera along z only. tan(fov/2)·aspect is the visible half-width per unit of
	/// distance; e.g. a fov of 60 with aspect 0.5625 gives about 0.325, so an xMin of −320 needs a
	/// distance near 985 in front of the room's z.
	/// </summary>
	private void PositionCamera(RoomUI room)
	{
		RectTransform roomRect = room.GetComponent<RectTransform>();
		float xMin = roomRect.rect.xMin;
		float z = roomRect.position.z;
		float halfFovRadians = m_camera.fieldOfView * (Mathf.PI / 180f) / 2f;
		float halfWidthPerDepth = Mathf.Tan(halfFovRadians) * m_camera.aspect;
		float cameraDistance = Mathf.Abs(xMin / halfWidthPerDepth);
		float cameraZ = z - cameraDistance;
		m_camera.transform.position = new Vector3(m_camera.transform.position.x, m_camera.transform.position.y, cameraZ);
	}

	private void BuildRoomLocators(int index, RoomUI room)
	{
		Transform transform = room.transform.Find("3D");
		// The locators are spawned under the room's 3D node to take its position, then reparented;
		// SetParent keeps world position by default, so they stay at the room.
		GameObject gameObject = Spawn3DChild(transform, m_data.RaidLocatorsTemplate);
		gameObject.transform.SetParent(m_roomLocatorsParent);
		gameObject.name = "Room_" + index;
		room.InitialiseLocators(gameObject.GetComponent<RaidLocators>());
	}

	private void BuildDividers()
	{
		m_dividers = new List<Image>();
		for (int i = 0; i < m_roomParent.Count; i++)
		{
			RoomUI room = m_roomParent.GetRoom(i);
			Transform transform = room.transform.Find("2D");
			GameObject gameObject = Object.Instantiate(m_data.RoomSeperatorTemplate, transform, worldPositionStays: false);
			Transform roomUITransform = transform.Find("RoomUI");
			// Each divider goes right after RoomUI so it draws over it; the last room gets a
			// second divider at the same index, which keeps the template's own anchored position.
			int siblingIndex = roomUITransform.GetSiblingIndex() + 1;
			gameObject.transform.SetParent(transform);
			gameObject.transform.SetSiblingIndex(siblingIndex);
			m_globalMaterials.AddInTransform(gameObject.transform);
			m_dividers.Add(gameObject.GetComponent<Image>());
			(gameObject.transform as RectTransform).anchoredPosition = new Vector2(0f, 211f);
			if (i == m_roomParent.Count - 1)
			{
				gameObject = Object.Instantiate(m_data.RoomSeperatorTemplate, transform, worldPositionStays: false);
				gameObject.transform.SetParent(transform);
				gameObject.transform.SetSiblingIndex(siblingIndex);
				m_globalMaterials.AddInTransform(gameObject.transform);
				m_dividers.Add(gameObject.GetComponent<Image>());
			}
		}
	}

	private void BuildRoom(GameObject roomObject, RoomData roomData, RoomMaterials materials, int roomIndex)
	{
		Transform transform = roomObject.transform.Find("2D");
		GameObject gameObject = Spawn2DUI(transform, roomData.FacadeTemplate);
		Transform roomUITransform = transform.Find("RoomUI");
		// The facade takes RoomUI's sibling slot, which pushes RoomUI after it so the room UI
		// draws on top.
		gameObject.transform.SetSiblingIndex(roomUITransform.GetSiblingIndex());
		m_globalMaterials.AddInTransform(gameObject);
		Spawn2DUI(transform, m_data.PurchasedTemplate);
		Spawn2DUI(transform, m_data.UnPurchasedTemplate);
		Transform transform3D = roomObject.transform.Find("3D");
		Spawn3DChild(transform3D, m_data.RoomDarkenatorTemplate, resetPosition: false);
		GameObject roomModel = Spawn3DChild(transform3D, roomData.RoomTemplate);
		materials.AddInTransform(roomModel);
		// For every room except index 7, all 3D animators are set to cull completely.
		if (roomIndex != 7)
		{
			Animator[] componentsInChildren = transform3D.GetComponentsInChildren<Animator>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].cullingMode = AnimatorCullingMode.CullCompletely;
			}
		}
	}

	private GameObject Spawn3DChild(Transform parent, GameObject template, bool resetPosition = true)
	{
		GameObject gameObject = Object.Instantiate(template, parent, worldPositionStays: false);
		if (resetPosition)
		{
			gameObject.transform.localPosition = Vector3.zero;
		}
		return gameObject;
	}

	private GameObject Spawn2DUI(Transform parent, GameObject template)
	{
		GameObject gameObject = Object.Instantiate(template, parent);
		gameObject.transform.localPosition = Vector3.zero;
		// Zeroing size delta and offsets makes a stretch-anchored template fill its parent
		// exactly.
		if (gameObject.transform is RectTransform rectTransform)
		{
			rectTransform.sizeDelta = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.offsetMax = Vector2.zero;
		}
		return gameObject;
	}

	private void EmptyContainer(Transform parent)
	{
		int childCount = parent.childCount;
		// Walks the children backwards; Destroy is deferred to the end of the frame, so the
		// objects still exist until then.
		for (int i = childCount - 1; i >= 0; i--)
		{
			Object.Destroy(parent.GetChild(i).gameObject);
		}
	}
}
