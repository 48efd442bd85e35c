/*
 * Holds one prestige visual, with its animation resources, scroll sprites, text ID, animator
 * override, sound and frame timing. The prestige type decides whether the visual belongs to the
 * restricted-region set that PrestigeVisualDatabase filters on. Each asset getter logs a warning
 * when its field is missing or invalid but still returns the field, so callers must handle null or
 * invalid values themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PrestigeVisualDefinition : DatabaseDefinition
{
	public PrestigeVisualDefinition()
	{
	}

	public override string ID
	{
		get
		{
			return this.m_prestigeId;
		}
	}

	public PrestigeType PrestigeType
	{
		get
		{
			return this.m_prestigeType;
		}
	}

	public bool AvailableInRestrictedRegions
	{
		get
		{
			// This depends only on the enum's underlying integer. For example, a value of 90 is in
			// the restricted-region set and 89 is not, so renumbering PrestigeType moves visuals
			// between the sets.
			return (int)this.m_prestigeType > 89;
		}
	}

	public int MaxFrames
	{
		get
		{
			return this.m_maxFrames;
		}
	}

	public List<float> SkipTimeFrames
	{
		get
		{
			return this.m_skipTimeFrames;
		}
	}

	public ResourcesObject SequenceResource
	{
		get
		{
			// IsValid is checked only to log a warning, and the resource is returned whether or
			// not it is valid.
			if (!this.m_templatePrefabResource.IsValid())
			{
				DKCLog.Warning("Missing scroll animation visual prefab for visual definition {0}", new object[]
				{
					this.m_prestigeId
				});
			}
			return this.m_templatePrefabResource;
		}
	}

	public ResourcesObject BarbResource
	{
		get
		{
			if (!this.m_barbPrefabResource.IsValid())
			{
				DKCLog.Warning("Missing barb visual prefab for visual definition {0}", new object[]
				{
					this.m_prestigeId
				});
			}
			return this.m_barbPrefabResource;
		}
	}

	public Sprite ScrollSprite
	{
		get
		{
			// The Unity null check is true for both an unassigned and a destroyed Sprite. In
			// either case a warning is logged and null is returned.
			if (this.m_scrollSprite == null)
			{
				DKCLog.Warning("Missing scroll sprite visual prefab for visual definition {0}", new object[]
				{
					this.m_prestigeId
				});
			}
			return this.m_scrollSprite;
		}
	}

	public Sprite ScrollStampedSprite
	{
		get
		{
			if (this.m_scrollStampedSprite == null)
			{
				DKCLog.Warning("Missing scroll stamped sprite visual prefab for visual definition {0}", new object[]
				{
					this.m_prestigeId
				});
			}
			return this.m_scrollStampedSprite;
		}
	}

	public ResourcesObject ScrollTopResource
	{
		get
		{
			if (!this.m_scrollTopResource.IsValid())
			{
				DKCLog.Warning("Missing scroll top visual prefab for visual definition {0}", new object[]
				{
					this.m_prestigeId
				});
			}
			return this.m_scrollTopResource;
		}
	}

	public string ScrollTextID
	{
		get
		{
			// Both null and empty count as missing here. The value is still returned as is.
			if (string.IsNullOrEmpty(this.m_scrollTextID))
			{
				DKCLog.Warning("Missing scrollText visual prefab for visual definition {0}", new object[]
				{
					this.m_prestigeId
				});
			}
			return this.m_scrollTextID;
		}
	}

	public AnimatorOverrideController AnimationOverride
	{
		get
		{
			if (this.m_animationOverride == null)
			{
				DKCLog.Warning("Missing animation override visual prefab for visual definition {0}", new object[]
				{
					this.m_animationOverride
				});
			}
			return this.m_animationOverride;
		}
	}

	public SFXAudioKey PrestigeSound
	{
		get
		{
			// SFXAudioKey.None is treated as unassigned, and None is still returned to the caller.
			if (this.m_prestigeSound == SFXAudioKey.None)
			{
				DKCLog.Warning("Missing sound clip visual prefab for visual definition {0}", new object[]
				{
					this.m_prestigeSound
				});
			}
			return this.m_prestigeSound;
		}
	}

	[SerializeField]
	private string m_prestigeId;

	[SerializeField]
	private PrestigeType m_prestigeType;

	[SerializeField]
	private string m_scrollTextID;

	[SerializeField]
	private AnimatorOverrideController m_animationOverride;

	[SerializeField]
	private SFXAudioKey m_prestigeSound;

	[SerializeField]
	private Sprite m_scrollSprite;

	[SerializeField]
	private Sprite m_scrollStampedSprite;

	[SerializeField]
	private ResourcesObject m_templatePrefabResource;

	[SerializeField]
	private ResourcesObject m_barbPrefabResource;

	[SerializeField]
	private ResourcesObject m_scrollTopResource;

	[SerializeField]
	private int m_maxFrames;

	/// <summary>
	/// This is handed out by reference through SkipTimeFrames, so callers who change it change this
	/// definition.
	/// </summary>
	[SerializeField]
	private List<float> m_skipTimeFrames;
}
