using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the chests (ChestDatabase), makes chests by ID and holds the chests' images and colours by type.
/// </summary>
public class ChestManager : MonoBehaviour, IDataLoadable
{
    [Serializable]
    public class ChestVisual
    {
        public ChestType Type;
        public Sprite ClosedSprite;
        public Sprite SmallSprite;
        public Color Colour = Color.white;
    }

    [Serializable]
    public class ChestVisualCollection
    {
        [SerializeField]
        private List<ChestVisual> m_visuals = new List<ChestVisual>();

        public Sprite GetClosedSpriteForChestType(ChestType type)
        {
            ChestVisual visual = Find(type);
            return visual != null ? visual.ClosedSprite : null;
        }

        public Sprite GetSmallSpriteForChestType(ChestType type)
        {
            ChestVisual visual = Find(type);
            return visual != null ? (visual.SmallSprite ?? visual.ClosedSprite) : null;
        }

        public Color GetColourForChestType(ChestType type)
        {
            ChestVisual visual = Find(type);
            return visual != null ? visual.Colour : Color.white;
        }

        private ChestVisual Find(ChestType type)
        {
            return m_visuals.Find(v => v.Type == type);
        }
    }

    [SerializeField]
    private ChestVisualCollection m_visuals = new ChestVisualCollection();

    private ChestDatabase m_database;
    private List<Chest> m_allChests = new List<Chest>();

    public ChestVisualCollection Visuals
    {
        get { return m_visuals; }
    }

    // A chest of each kind
    public List<Chest> AllChests
    {
        get
        {
            if (m_allChests.Count == 0 && m_database != null)
            {
                for (int i = 0; i < m_database.Count; i++)
                {
                    m_allChests.Add(new Chest(m_database[i]));
                }
            }
            return m_allChests;
        }
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load<ChestDatabase>(ChestDatabase.ResourcesDataFile, ref m_database);
        m_allChests.Clear();
    }

    public ChestDefinition GetChestDefinition(string chestId)
    {
        if (m_database == null || string.IsNullOrEmpty(chestId))
        {
            return null;
        }
        return m_database.GetDefinitionByStringId(chestId, true);
    }

    // A new chest of this kind, or null if there is none
    public Chest MakeChest(string chestId)
    {
        ChestDefinition definition = GetChestDefinition(chestId);
        return definition != null ? new Chest(definition) : null;
    }
}
