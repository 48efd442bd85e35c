/*
 * Adds an effect prefab reference to a collectable visual definition.
 */
using System;
using UnityEngine;

[Serializable]
public class SpellCardVisualDefinition : ACollectableVisualDefinition
{
	[SerializeField]
	private ResourcesObject m_effectTemplate;

	public GameObject EffectTemplate
	{
		get
		{
			// A reference that is not valid only logs a warning naming this definition's ID; the
			// load still runs and its result is returned.
			if (!this.m_effectTemplate.IsValid())
			{
				DKCLog.Warning("Missing visual prefab for visual definition {0}", new object[]
				{
					this.ID
				});
			}
			return this.m_effectTemplate.LoadAs<GameObject>(true, null);
		}
	}
}
