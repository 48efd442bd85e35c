/*
 * Visual data for one artifact: its id, a direct sprite reference and a sprite key string. Unlike
 * ACollectableVisualDefinition, these getters log no warnings.
 */
using System;
using UnityEngine;

[Serializable]
public class ArtifactVisualDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_artifactId;

    [SerializeField]
    private Sprite m_artifactSprite;

    [SerializeField]
    private string m_artifactSpriteKey;

    public override string ID
    {
        get
        {
            return this.m_artifactId;
        }
    }

    public Sprite Sprite
    {
        get
        {
            return this.m_artifactSprite;
        }
    }

    public string SpriteKey
    {
        get
        {
            return this.m_artifactSpriteKey;
        }
    }
}
