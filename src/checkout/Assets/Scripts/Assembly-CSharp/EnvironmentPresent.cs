/*
 * Holds the scene transforms that presents are placed against and exposes them read-only. The
 * factory spawns presents at the left or right spawn point under PresentContainer. A courier uses
 * the left floor's height as its drop target, the patrol points' x values to clamp its reward
 * text, and PresentBoxContainer as the parent of a falling box.
 */
using UnityEngine;

public class EnvironmentPresent : MonoBehaviour
{
		[SerializeField] Transform m_leftSpawn;
		[SerializeField] Transform m_rightSpawn;
		[SerializeField] Transform m_leftPatrol;
		[SerializeField] Transform m_rightPatrol;
		[SerializeField] Transform m_leftFloor;
		[SerializeField] Transform m_rightFloor;
		[SerializeField] Transform m_presentContainer;
		[SerializeField] Transform m_presentBoxContainer;

		[SerializeField] CharacterBounds m_visualBounds;

		public Transform LeftSpawnLocation
		{ get {return m_leftSpawn;}}
		public Transform RightSpawnLocation
		{ get {return m_rightSpawn;}}

		public Transform LeftPatrolLocation
		{ get {return m_leftPatrol;}}
		public Transform RightPatrolLocation
		{ get {return m_rightPatrol;}}

		public Transform LeftFloorLocation
		{ get {return m_leftFloor;}}
		public Transform RightFloorLocation
		{ get {return m_rightFloor;}}

		public Transform PresentContainer
		{ get {return m_presentContainer;}}
		public Transform PresentBoxContainer
		{ get {return m_presentBoxContainer;}}

		public CharacterBounds VisualBounds { get {return m_visualBounds;}}
}
