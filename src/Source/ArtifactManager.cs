/*
 * Holds the game's relics as Artifact objects built from loaded databases. It splits them into
 * owned and not-owned lists by each artifact's saved unlock state, and keeps a separate opponent
 * list rebuilt from a remote user state. LoadData must run first, because it rebuilds m_artifacts
 * and loads both the store price table and the definition database that LoadRemoteDungeon
 * searches. LoadProfile then sorts artifacts into the two lists, and purchases and resets move
 * artifacts between them while spending the prestige currency wallet from Profile. Time updates
 * and power level sums cover owned and opponent artifacts only.
 */
using System.Collections.Generic;
using AppServer;
using Clicker.Core;
using UnityEngine;

public class ArtifactManager : MonoBehaviour, IUpdatable, IProfileDelegate, IDataLoadable
{
    /// <summary>
    /// m_artifacts holds every artifact in database order, and m_ownedArtifacts and
    /// m_notOwnedArtifacts partition it by IsUnlocked. m_opponentArtifacts holds separate instances
    /// that never appear in m_artifacts.
    /// </summary>
    private List<Artifact> m_artifacts = new List<Artifact>();
    private List<Artifact> m_notOwnedArtifacts = new List<Artifact>();
    private List<Artifact> m_ownedArtifacts = new List<Artifact>();
    private List<Artifact> m_opponentArtifacts = new List<Artifact>();
    private ArtifactStoreDatabase m_store;
    private ArtifactDatabase m_artifactsDatabase;

    private Artifact m_mostRecentPurchase;
    /// <summary>
    /// SaveUserState hands out this same list on every call and clears and refills it each time, so
    /// a caller keeping an earlier result sees its contents change.
    /// </summary>
    private List<AppServer.Relic> m_userStateResult;

    public ArtifactStoreDatabase ArtifactPrices
    {
        get
        {
            return m_store;
        }
    }

    public List<Artifact> Artifacts
    {
        get
        {
            return m_artifacts;
        }
    }

    public List<Artifact> OwnedArtifacts
    {
        get
        {
            return m_ownedArtifacts;
        }
    }

    public List<Artifact> NotOwnedArtifacts
    {
        get
        {
            return m_notOwnedArtifacts;
        }
    }
    
    public List<Artifact> OpponentArtifacts
    {
        get
        {
            return m_opponentArtifacts;
        }
    }

    public int TotalArtifactCount
    {
        get
        {
            // Counts entries in the store price table, not artifacts in m_artifacts.
            return ArtifactPrices.Count;
        }
    }

    public Artifact MostRecentPurchase
    {
        get
        {
            return m_mostRecentPurchase;
        }
    }

    public int NextArtifactCost
    {
        get
        {
            // The price depends only on how many artifacts are owned, not on which one is bought.
            // With 3 owned, the cost is store entry 3's UnlockCost, and once the owned count
            // reaches the table length the cost is 0.
            return OwnedArtifacts.Count >= ArtifactPrices.Count ? 0 : ArtifactPrices[OwnedArtifacts.Count].UnlockCost;
        }
    }

    public uint TotalArtifactsLevel()
    {
        uint totalLevel = 0u;
        // Only owned artifacts contribute, and an empty owned list gives 0.
        for (int i = 0; i < m_ownedArtifacts.Count; i++)
        {
            totalLevel += (uint)m_ownedArtifacts[i].Level;
        }
        return totalLevel;
    }

    public Artifact GetArtifactByID(string id)
    {
        // Linear search over all artifacts, owned or not, returning the first ID match or null
        // when nothing matches.
        for (int i = 0; i < m_artifacts.Count; i++)
        {
            if (m_artifacts[i].Definition.ID == id)
            {
                return m_artifacts[i];
            }
        }
        return null;
    }

    public float CalculateRelicPowerLevel()
    {
        return CalculateRelicPowerLevel(m_ownedArtifacts);
    }

    public float CalculateOpponentRelicPowerLevel()
    {
        return CalculateRelicPowerLevel(m_opponentArtifacts);
    }

    private float CalculateRelicPowerLevel(List<Artifact> relics)
    {
        float powerLevel = 0f;
        // Adds each artifact's DeterminePowerLevel, so an empty list gives 0.
        for (int i = 0; i < relics.Count; i++)
        {
            powerLevel += relics[i].DeterminePowerLevel();
        }
        return powerLevel;
    }

    public void UpdateTime(double deltaTime)
    {
        // Not-owned artifacts receive no time updates here.
        for (int i = 0; i < m_ownedArtifacts.Count; i++)
        {
            m_ownedArtifacts[i].UpdateTime(deltaTime);
        }
        for (int j = 0; j < m_opponentArtifacts.Count; j++)
        {
            m_opponentArtifacts[j].UpdateTime(deltaTime);
        }
    }

    /// <summary>
    /// The body is empty, so a call here leaves every artifact unchanged.
    /// </summary>
    public void AddTime(double deltaTime)
    {
    }

    public void LoadData(IDataLoader loader)
    {
        // The owned and not-owned lists are cleared because the artifact objects are about to be
        // replaced, and LoadProfile must run afterward to fill them again.
        m_ownedArtifacts.Clear();
        m_notOwnedArtifacts.Clear();
        SpellDatabase spellDatabase = ManagerCollection.Get<CharacterManager>().SpellDatabase;
        SpellEffectDatabase spellEffectDatabase = ManagerCollection.Get<CharacterManager>().SpellEffectDatabase;
        ArtifactVisualDatabase artifactVisualDatabase = loader.Load<ArtifactVisualDatabase>("Data/ArtifactVisualDatabase");
        for (int i = 0; i < m_artifacts.Count; i++)
        {
            // Old instances stop their effects and are recycled before the list is cleared, so a
            // reload does not leave earlier artifacts running.
            m_artifacts[i].StopAllEffects();
            m_artifacts[i].Recycle();
        }
        m_artifacts.Clear();
        m_artifactsDatabase = loader.Load<ArtifactDatabase>("Data/ArtifactDatabase");
        // Builds one Artifact per database entry, in database order, all sharing the character
        // manager's spell databases and the loaded visual database.
        for (int j = 0; j < m_artifactsDatabase.Count; j++)
        {
            Artifact item = new Artifact(m_artifactsDatabase[j], spellDatabase, spellEffectDatabase, artifactVisualDatabase);
            m_artifacts.Add(item);
        }
        m_store = loader.Load<ArtifactStoreDatabase>("Data/ArtifactStoreDatabase");
    }

    /// <summary>
    /// Each remote relic id is looked up by string id and loaded with the user's level. If any id
    /// has no definition, it returns false at once, and m_opponentArtifacts keeps only the relics
    /// built before that one. LoadData must already have set m_artifactsDatabase.
    /// </summary>
    public bool LoadRemoteDungeon(UserState userState)
    {
        SpellDatabase spellDatabase = ManagerCollection.Get<CharacterManager>().SpellDatabase;
        SpellEffectDatabase spellEffectDatabase = ManagerCollection.Get<CharacterManager>().SpellEffectDatabase;
        int level = userState.level;
        m_opponentArtifacts.Clear();
        for (int i = 0; i < userState.rel.Count; i++)
        {
            AppServer.Relic relic = userState.rel[i];
            ArtifactDefinition definitionByStringId = m_artifactsDatabase.GetDefinitionByStringId(relic.id, true);
            if (definitionByStringId == null)
            {
                return false;
            }
            // Opponent artifacts are built with a null visual database.
            Artifact artifact = new Artifact(definitionByStringId, spellDatabase, spellEffectDatabase, null);
            artifact.LoadRemoteDungeonState(relic, level);
            m_opponentArtifacts.Add(artifact);
        }
        return true;
    }

    public void RestoreLocalDungeon()
    {
        // Resets and discards only the opponent artifacts, leaving the local owned and not-owned
        // lists untouched.
        for (int i = 0; i < m_opponentArtifacts.Count; i++)
        {
            m_opponentArtifacts[i].ResetArtifact();
        }
        m_opponentArtifacts.Clear();
    }

    public string Id
    {
        get
        {
            // The class name serves as the storage context key that Profile pushes around this
            // delegate's save and load.
            return GetType().Name;
        }
    }

    public void SaveProfile()
    {
        // Every artifact is saved, not just the owned ones.
        for (int i = 0; i < m_artifacts.Count; i++)
        {
            m_artifacts[i].SaveProfile();
        }
    }

    public void LoadProfile()
    {
        m_ownedArtifacts.Clear();
        m_notOwnedArtifacts.Clear();
        // Rebuilds the partition from each artifact's freshly loaded IsUnlocked flag, so both
        // lists keep m_artifacts order.
        for (int i = 0; i < m_artifacts.Count; i++)
        {
            m_artifacts[i].LoadProfile();
            if (m_artifacts[i].IsUnlocked)
            {
                m_ownedArtifacts.Add(m_artifacts[i]);
            }
            else
            {
                m_notOwnedArtifacts.Add(m_artifacts[i]);
            }
        }
    }

    public void PostLoadProfile()
    {
        for (int i = 0; i < m_artifacts.Count; i++)
        {
            m_artifacts[i].PostLoadProfile();
        }
    }

    public void SaveUserState(out List<AppServer.Relic> result)
    {
        if (m_userStateResult == null)
        {
            m_userStateResult = new List<AppServer.Relic>(m_ownedArtifacts.Count);
        }
        result = m_userStateResult;
        m_userStateResult.Clear();
        // Writes one Relic holding id and level per owned artifact, and not-owned artifacts are
        // left out.
        for (int i = 0; i < m_ownedArtifacts.Count; i++)
        {
            Artifact artifact = m_ownedArtifacts[i];
            AppServer.Relic relic = new AppServer.Relic();
            string id = artifact.Definition.ID;
            relic.id = id;
            relic.lvl = artifact.Level;
            m_userStateResult.Add(relic);
        }
    }

    public bool UpgradeArtifact(Artifact artifact)
    {
        // A locked artifact is rejected before the wallet is touched, and LevelArtifact runs only
        // after Spend succeeds.
        if (!artifact.IsUnlocked)
        {
            return false;
        }
        if (!Profile.Instance.GetWallet(Currency.PrestigeCurrency).Spend(artifact.NextUpgradeCost, EconomyTracking.Context.Relic_Upgrade))
        {
            return false;
        }
        bool result = LevelArtifact(artifact);
        return result;
    }

    /// <summary>
    /// Never touches the wallet, so a caller either pays beforehand, as UpgradeArtifact does, or
    /// levels for free. After a successful LevelUp it saves the artifact, notifies the mission
    /// tracker, flushes the save queue with a cloud save requested, and tracks progress.
    /// </summary>
    public bool LevelArtifact(Artifact artifact)
    {
        bool levelledUp = artifact.LevelUp();
        if (!levelledUp)
        {
            return false;
        }
        artifact.SaveProfile();
        ManagerCollection.Get<MissionManager>().Tracker.OnArtifactUpgraded();
        Profile.Instance.ProcessSaveQueueNow(true, false);
        Tracking.TrackProgress(Tracking.ProgressionType.Relics, artifact.Definition.ID, artifact.Level);
        return true;
    }

    public bool PurchaseArtifact(Artifact artifact)
    {
        if (artifact.IsUnlocked)
        {
            return false;
        }
        // Charges NextArtifactCost, the price set by the owned count, whichever not-owned artifact
        // is passed.
        if (!Profile.Instance.GetWallet(Currency.PrestigeCurrency).Spend(NextArtifactCost, EconomyTracking.Context.Relic_Purchase))
        {
            return false;
        }
        bool result = UnlockArtifact(artifact);
        return result;
    }

    /// <summary>
    /// Lists change only when Buy succeeds. On success the artifact moves from not-owned to owned,
    /// is saved, a dungeon submission is queued, missions are notified, saves are flushed with a
    /// cloud save requested, and progress is tracked.
    /// </summary>
    public bool UnlockArtifact(Artifact artifact)
    {
        bool flag = artifact.Buy();
        if (!flag)
        {
            return false;
        }
        m_ownedArtifacts.Add(artifact);
        m_notOwnedArtifacts.Remove(artifact);
        artifact.SaveProfile();
        ManagerCollection.Get<OnlineServiceManager>().QueueSubmitDungeon();
        ManagerCollection.Get<MissionManager>().Tracker.OnArtifactPurchased();
        Profile.Instance.ProcessSaveQueueNow(true, false);
        Tracking.TrackProgress(Tracking.ProgressionType.Relics, artifact.Definition.ID, artifact.Level);
        return true;
    }

    public Artifact PurchaseNewArtifact()
    {
        int count = m_ownedArtifacts.Count;
        List<Artifact> list = new List<Artifact>();
        // Cleared first so that the method returns null when no candidate qualifies or the
        // purchase fails.
        m_mostRecentPurchase = null;
        for (int i = 0; i < m_notOwnedArtifacts.Count; i++)
        {
            // Only not-owned artifacts whose RelicCountPrerequisite is at most the owned count are
            // candidates. For example, with 2 owned, an artifact with prerequisite 3 is excluded.
            if (count >= m_notOwnedArtifacts[i].Definition.RelicCountPrerequisite)
            {
                list.Add(m_notOwnedArtifacts[i]);
            }
        }
        if (list.Count > 0)
        {
            Artifact random = WeightUtil.GetRandom(list);
            bool flag = PurchaseArtifact(random);
            if (flag)
            {
                m_mostRecentPurchase = random;
            }
        }
        Artifact mostRecentPurchase = m_mostRecentPurchase;
        return mostRecentPurchase;
    }

    internal void DEBUG_UnlockAll()
    {
        // Unlocks without spending currency, and only Buy's result decides whether each artifact
        // changes lists.
        for (int i = 0; i < Artifacts.Count; i++)
        {
            UnlockArtifact(Artifacts[i]);
        }
    }

    internal void DEBUG_ResetAll()
    {
        // Iterates backwards so that RemoveAt does not shift unvisited entries.
        for (int i = m_ownedArtifacts.Count - 1; i >= 0; i--)
        {
            Artifact artifact = m_ownedArtifacts[i];
            artifact.ResetArtifact();
            m_ownedArtifacts.RemoveAt(i);
            m_notOwnedArtifacts.Add(artifact);
        }
    }

    internal void ResetArtifact(Artifact a)
    {
        // Only unlocked artifacts are reset and moved back to not-owned, and locked ones are left
        // alone.
        if (a.IsUnlocked)
        {
            a.ResetArtifact();
            m_ownedArtifacts.Remove(a);
            m_notOwnedArtifacts.Add(a);
        }
    }
}
