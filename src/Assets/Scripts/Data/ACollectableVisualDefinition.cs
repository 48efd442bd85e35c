/*
 * Abstract base for the visual data of a collectable item, keyed by a string id: a prefab
 * resource, three sprites and two sprite key strings, all set through serialized fields. Each
 * getter logs a warning through DKCLog when its value is missing but still returns it, so callers
 * get null rather than an exception.
 */
using UnityEngine;
using UnityEngine.Serialization;

public abstract class ACollectableVisualDefinition : DatabaseDefinition
{
    /// <summary>
    /// FormerlySerializedAs lets Unity read values saved under the field's old name, so existing
    /// assets keep their ids.
    /// </summary>
    [FormerlySerializedAs("m_monsterId")]
    [SerializeField]
    private string m_definitionId;

    [SerializeField]
    private ResourcesObject m_prefabResource;

    [SerializeField]
    private Sprite m_roundPortraitSprite;

    [SerializeField]
    private Sprite m_portraitSprite;

    [SerializeField]
    private Sprite m_fullSizeSprite;

    [SerializeField]
    private string m_roundPortraitSpriteKey;

    [SerializeField]
    private string m_portraitSpriteKey;

    public override string ID
    {
        get
        {
            return this.m_definitionId;
        }
    }

    /// <summary>
    /// The load still runs after the warning. Each access calls LoadAs again; the result is not
    /// cached here.
    /// </summary>
    public GameObject Template
    {
        get
        {
            if (!this.m_prefabResource.IsValid())
            {
                DKCLog.Warning("Missing visual prefab for visual definition {0}", this.m_definitionId);
            }
            return this.m_prefabResource.LoadAs<GameObject>(true, null);
        }
    }

    public Sprite RoundPortraitSprite
    {
        get
        {
            if (this.m_roundPortraitSprite == null)
            {
                DKCLog.Warning("Missing portrait sprite for visual definition {0}", this.m_definitionId);
            }
            return this.m_roundPortraitSprite;
        }
    }

    public Sprite PortraitSprite
    {
        get
        {
            if (this.m_portraitSprite == null)
            {
                DKCLog.Warning("Missing portrait sprite for visual definition {0}", this.m_definitionId);
            }
            return this.m_portraitSprite;
        }
    }

    public Sprite FullSizeSprite
    {
        get
        {
            if (this.m_fullSizeSprite == null)
            {
                DKCLog.Warning("Missing full size sprite for visual definition {0}", this.m_definitionId);
            }
            return this.m_fullSizeSprite;
        }
    }

    /// <summary>
    /// Only null triggers the warning, so an empty key is returned without one.
    /// </summary>
    public string RoundPortraitSpriteKey
    {
        get
        {
            if (this.m_roundPortraitSpriteKey == null)
            {
                DKCLog.Warning("Missing portrait sprite for visual definition {0}", this.m_definitionId);
            }
            return this.m_roundPortraitSpriteKey;
        }
    }

    public string PortraitSpriteKey
    {
        get
        {
            if (this.m_portraitSpriteKey == null)
            {
                DKCLog.Warning("Missing portrait sprite for visual definition {0}", this.m_definitionId);
            }
            return this.m_portraitSpriteKey;
        }
    }
}
