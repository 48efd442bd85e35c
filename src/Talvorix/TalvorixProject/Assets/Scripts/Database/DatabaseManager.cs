using UnityEngine;

/// <summary>
/// Holds the game data that no single manager owns: the PvP raid tuning values and the tap damage levels.
/// </summary>
public class DatabaseManager : MonoBehaviour, IDataLoadable
{
    private PVPRaidValues m_pvpRaidValues = null;
    private TapDamageDatabase m_tapDamageDatabase = null;

    public PVPRaidValues PVPRaidValues
    {
        get { return m_pvpRaidValues; }
    }

    public TapDamageDatabase TapDamageDatabase
    {
        get { return m_tapDamageDatabase; }
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load(PVPRaidValues.ResourcesDataFile, ref m_pvpRaidValues);
        loader.Load(TapDamageDatabase.ResourcesDataFile, ref m_tapDamageDatabase);
    }
}
