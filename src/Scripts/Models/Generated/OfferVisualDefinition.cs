/*
 * Links an offer visual ID to a prefab resource and a set of tags; each read of Template calls
 * LoadAs on the resource.
 */
using System;
using UnityEngine;

[Serializable]
public class OfferVisualDefinition : DatabaseDefinition
{
	public override string ID { get { return m_id; } }

	public GameObject Template {
		get
		{ 
			// An invalid resource only logs a warning; LoadAs is still called and its result
			// returned.
			if(!m_prefabResource.IsValid())
			{
				DKCLog.Warning("Missing visual prefab for visual definition {0}", m_id);
			}
			return m_prefabResource.LoadAs<GameObject>();
		}
	}

	public OfferVisualTag Tags
	{
		get
		{
			return m_tags;
		}
	}

	[SerializeField]
	private string m_id = null;
	[SerializeField]
	private ResourcesObject m_prefabResource = null;
	[SerializeField, EnumFlags]
	private OfferVisualTag m_tags = 0;
}
