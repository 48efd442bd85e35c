/*
 * Spawns spell visual prefabs for effects and tracks the live instances so they can be ended
 * later. SpawnSpellVisuals finds the visuals entry by the effect's definition ID, falling back to
 * the spell's ID. It keeps templates whose trigger matches, turns each template's target kind into
 * spell locations, and instantiates one visual per location. Each instance is stored either under
 * its OngoingEffect or under its caster. The End methods kill visuals from those lists, and the
 * HasLiveVisualForEffect checks read them to enforce the no-repeat options.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages spell visuals. This class handles mapping spell definitions to visuals, and dynamically instantiates them.
/// </summary>
public class SpellVisualsManager : MonoBehaviour
{
	[SerializeField]
	private SpellVisualCollection m_spellVisualsData = null;

	/// <summary>
	/// Pairs the prefab with its spawned instance, so the repeat checks can compare prefabs instead
	/// of instances.
	/// </summary>
	private struct LiveVisual
	{
		public SpellVisual Template;
		public SpellVisual Instance;

		public LiveVisual(SpellVisual template, SpellVisual instance)
		{
			Template = template;
			Instance = instance;
		}
	}

	// As visual effects might not be cleaned up automatically, we need a lookup. We store these by an ongoing effect,
	// replaying the same effect should destroy effects played by the same prior instance.
	private Dictionary<OngoingEffect, List<LiveVisual>> m_spawnedVisualsByEffect = new Dictionary<OngoingEffect, List<LiveVisual>>();

	// This is used for spells that don't have an ongoing effect
	private Dictionary<ISpellCaster, List<LiveVisual>> m_spawnedVisualsByCaster = new Dictionary<ISpellCaster, List<LiveVisual>>();

	/// <summary>
	/// Reused scratch list of spawn locations, cleared for each template so no new list is
	/// allocated per spawn.
	/// </summary>
	private List<ISpellLocation> m_tempSpellLocation = new List<ISpellLocation>();

	private void AddToDictionary<T>(Dictionary<T, List<LiveVisual>> dict, T key, SpellVisualTemplateData template, SpellVisual value)
	{
		List<LiveVisual> visuals = null; ;
		if (!dict.TryGetValue(key, out visuals))
		{
			visuals = new List<LiveVisual>();
			dict[key] = visuals;
		}

		visuals.Add(new LiveVisual(template.Template, value));
	}

	/// <summary>
	/// Calls Kill on each stored instance Unity has not yet destroyed, then drops the key. Kill
	/// lets the visual wind down instead of destroying it at once.
	/// </summary>
	private void KillFromDictionary<T>(Dictionary<T, List<LiveVisual>> dict, T key)
	{
		List<LiveVisual> visuals = null;
		if (dict.TryGetValue(key, out visuals))
		{
			for (int i = 0; i < visuals.Count; i++)
			{
				if (visuals[i].Instance != null)
				{
					visuals[i].Instance.Kill();
				}
			}
			dict.Remove(key);
		}
	}

	/// <summary>
	/// Effects with a positive Id are looked up by effect and others by caster. Dead entries are
	/// pruned in place, walking backwards so RemoveAt skips none. Any remaining entry with the same
	/// prefab counts as a match.
	/// </summary>
	private bool HasLiveVisualForEffect(OngoingEffect ongoingEffect, SpellVisualTemplateData templateData)
	{
		bool result = false;

		List<LiveVisual> visuals = null;
		if (ongoingEffect.Id > 0)
		{
			m_spawnedVisualsByEffect.TryGetValue(ongoingEffect, out visuals);
		}
		else
		{
			m_spawnedVisualsByCaster.TryGetValue(ongoingEffect.Caster, out visuals);
		}

		// Identify visuals that is the same type
		if (visuals != null)
		{
			// First cleanup destroyed instances
			for (int i = visuals.Count - 1; i >= 0; i--)
			{
				if (visuals[i].Instance == null)
				{
					visuals.RemoveAt(i);
				}
			}

			for (int i = 0; i < visuals.Count; i++)
			{
				if (visuals[i].Template == templateData.Template)
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Same as the overload above, except a match also needs the instance's Target to Equal the
	/// given location, so one prefab may live once per location.
	/// </summary>
	private bool HasLiveVisualForEffect(OngoingEffect ongoingEffect, SpellVisualTemplateData templateData, ISpellLocation location)
	{
		bool result = false;

		List<LiveVisual> visuals = null;
		if (ongoingEffect.Id > 0)
		{
			m_spawnedVisualsByEffect.TryGetValue(ongoingEffect, out visuals);
		}
		else
		{
			m_spawnedVisualsByCaster.TryGetValue(ongoingEffect.Caster, out visuals);
		}

		// Identify visuals that is the same type
		if (visuals != null)
		{
			// First cleanup destroyed instances
			for (int i = visuals.Count - 1; i >= 0; i--)
			{
				if (visuals[i].Instance == null)
				{
					visuals.RemoveAt(i);
				}
			}

			for (int i = 0; i < visuals.Count; i++)
			{
				LiveVisual visual = visuals[i];
				if(visual.Template == templateData.Template && visual.Instance != null)
				{
					SpellVisual currentInstance = visual.Instance;
					ISpellLocation currentLocation = currentInstance.Target;
					if (currentLocation.Equals(location))
					{
						result = true;
						break;
					}
				}
			}
		}

		return result;
	}

	public void End(OngoingEffect ongoingEffect)
	{
		KillFromDictionary(m_spawnedVisualsByEffect, ongoingEffect);
	}

	public void EndVisualsForCaster(ISpellCaster caster)
	{
		KillFromDictionary(m_spawnedVisualsByCaster, caster);
	}

	/// <summary>
	/// Only the per-effect lists are searched; visuals stored by caster stay untouched. The
	/// backward walk keeps indices valid while killed entries are removed.
	/// </summary>
	public void EndVisualsForTarget(OngoingEffect ongoingEffect, ISpellTarget target)
	{
		List<LiveVisual> visuals = null;
		if (m_spawnedVisualsByEffect.TryGetValue(ongoingEffect, out visuals))
		{
			for (int i = visuals.Count - 1; i >= 0; i--)
			{
				LiveVisual visual = visuals[i];
				if (visual.Instance != null && visual.Instance.Target == target)
				{
					visual.Instance.Kill();
					visuals.RemoveAt(i);
				}
			}
		}
	}

	public void SpawnSpellVisuals(OngoingEffect ongoingEffect, ISpellTarget target, SpellVisualTriggers trigger, string text = "")
	{
		// Early out if environment manager is not initialised.
		if (SingletonInstance<EnvironmentManager>.Instance == null || !EnvironmentManager.IsInitialised)
		{
			return;
		}

		SpellVisualsData visualsData = m_spellVisualsData.GetDefinitionByStringId(ongoingEffect.Definition.ID, false) ??
		               m_spellVisualsData.GetDefinitionByStringId(ongoingEffect.SpellDefinition.ID, false);

		if (visualsData != null)
		{
			for (int i = 0; i < visualsData.Templates.Count; i++)
			{
				var templateData = visualsData.Templates[i];

				//Play sound on begin caster
				if (trigger == SpellVisualTriggers.BeginEffect_Caster)
				{
					Transform parentTransform;
					Vector3 soundPosition = DeterminePosition(out parentTransform, templateData, ongoingEffect.Caster);
					ManagerCollection.Get<SoundManager>().Play3DSoundType(templateData.SpellCastSound, soundPosition, false, false);
				}

				if (templateData.Trigger != trigger)
				{
					continue;
				}

				// If this is not allowed to build up, and there is already a live visual, skip creating a new one
				if (!templateData.AllowMultiplePerCaster && HasLiveVisualForEffect(ongoingEffect, templateData))
				{
					continue;
				}

				m_tempSpellLocation.Clear();
				List<ISpellLocation> spawnLocations = m_tempSpellLocation;
				switch (templateData.Target)
				{
					case SpellVisualTargets.Caster:
						{
							spawnLocations.Add(ongoingEffect.Caster);
						}
						break;
					case SpellVisualTargets.Room:
						{
							spawnLocations.Add(FloorSpellLocations.GetLocation(ongoingEffect.CastEnvironmentIndex, ongoingEffect.CastRoomIndex));
						}
						break;
					case SpellVisualTargets.CurrentRoom:
						{
							spawnLocations.Add(new FollowFloorSpellLocation(ongoingEffect.Caster));
						}
						break;
					case SpellVisualTargets.Targets:
						{
							spawnLocations.Add(target);
						}
						break;
					case SpellVisualTargets.AllRooms:
						{
							// For example, with 5 generators per group, a UI template gets rooms
							// -1 to 4 (six locations) and a non-UI template gets rooms 0 to 4.
							int roomCount = ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().MaxGeneratorsPerGroup;

							// -1 UI, 0..n normal visuals.
							for (int j = templateData.UI ? -1 : 0; j < roomCount; j++)
							{
								spawnLocations.Add(FloorSpellLocations.GetLocation(ongoingEffect.CastEnvironmentIndex, j));
							}
						}
						break;
				}

				for (int j = 0; j < spawnLocations.Count; j++)
				{
					var spawnLocation = spawnLocations[j];
					// A null location is skipped, so nothing spawns for it.
					if (spawnLocation == null)
					{
						continue;
					}

					// If this is not allowed to build up, and there is already a live visual, skip creating a new one
					if (!templateData.AllowMultiplePerTarget && HasLiveVisualForEffect(ongoingEffect, templateData, spawnLocation))
					{
						continue;
					}

					SpellVisual spawnedVisual = null;

					Transform parentTransform;
					Vector3 localPosition = DeterminePosition(out parentTransform, templateData, spawnLocation);

					spawnedVisual = Instantiate(templateData.Template, localPosition, Quaternion.identity, parentTransform);
					// Instantiate treats the position as world space, so the visual is reparented
					// without keeping its world position and then given the local position again.
					spawnedVisual.transform.SetParent(parentTransform, false);
					spawnedVisual.transform.localPosition = localPosition;

					if (spawnedVisual == null)
					{
						continue;
					}

					// A raider caster gets the visual mirrored on X when the template allows it;
					// every other spawn resets the scale to one.
					if (templateData.CanBeFlipped && ongoingEffect.Caster is Raider)
					{
						spawnedVisual.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
					}
					else
					{
						spawnedVisual.transform.localScale = Vector3.one;
					}

					spawnedVisual.Begin(spawnLocation, templateData.UI, text);
					ManagerCollection.Get<SoundManager>().Play3DSoundType(templateData.HitSound, spawnedVisual.transform.position, false, false);
					// Visuals of an effect that is actually ongoing are keyed by that effect so
					// End can find them; other visuals are keyed by caster for
					// EndVisualsForCaster.
					if (ongoingEffect.IsActuallyOngoing())
					{
						AddToDictionary(m_spawnedVisualsByEffect, ongoingEffect, templateData, spawnedVisual);
					}
					else
					{
						AddToDictionary(m_spawnedVisualsByCaster, ongoingEffect.Caster, templateData, spawnedVisual);
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches the placement in SpellVisual.Update. UI visuals sit at the origin of the room UI
	/// container. Others are lerped between the start and end locators by RoomPosition, so 0.5
	/// gives the midpoint.
	/// </summary>
	private Vector3 DeterminePosition(out Transform parentTransform, SpellVisualTemplateData data, ISpellLocation location)
	{
		Vector3 localPosition;

		IFloor floor = EnvironmentManager.GetFloor(location.RoomIndex);
		if (data.UI)
		{
			parentTransform = floor.RoomUIContainer;
			localPosition = Vector3.zero;
		}
		else
		{
			Vector3 from = floor.RaidLocators.StartLocator.localPosition;
			Vector3 to = floor.RaidLocators.EndLocator.localPosition;
			parentTransform = floor.RaidLocators.transform;
			localPosition = Vector3.Lerp(from, to, location.RoomPosition);
		}

		return localPosition;
	}

	/// <summary>
	/// Returns null when no entry has this ID.
	/// </summary>
	public Sprite GetSpellIcon(string spellId)
	{
		SpellVisualsData data = m_spellVisualsData.GetDefinitionByStringId(spellId, false);
		if(data != null)
		{
			return data.SpellIcon;
		}
		return null;
	}
}
