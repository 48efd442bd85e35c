using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// The areas of the game the tutorial opens to the player one by one, with the badge and call to action each shows.
/// Which areas are open is saved with the profile.
/// </summary>
public class GameAreaManager : MonoBehaviour, IProfileDelegate
{
    private class GameAreaState : IGameAreaState
    {
        public GameAreaState(GameAreas area)
        {
            GameArea = area;
        }

        public GameAreas GameArea { get; private set; }

        public bool IsAvailable { get; set; }

        public BadgeTypes Badge { get; set; }

        public int BadgeCount { get; set; }

        public bool IsCTA { get; set; }
    }

    private const string k_profileKey = "areas";

    private Dictionary<GameAreas, GameAreaState> m_areas = new Dictionary<GameAreas, GameAreaState>();

    public event Action<IGameAreaState> OnGameAreaUpdated;

    public IGameAreaState GetArea(GameAreas area)
    {
        return GetState(area);
    }

    public void UnlockArea(GameAreas area)
    {
        GameAreaState state = GetState(area);
        if (!state.IsAvailable)
        {
            state.IsAvailable = true;
            SingletonInstance<Profile>.Instance.QueueSave(this);
            Updated(state);
        }
    }

    public void UnlockAll()
    {
        foreach (GameAreas area in Enum.GetValues(typeof(GameAreas)))
        {
            UnlockArea(area);
        }
    }

    /// <summary>Shows a badge (with a count, or -1 for none) on the area's button.</summary>
    public void BadgeArea(GameAreas area, BadgeTypes badge, int count = -1)
    {
        GameAreaState state = GetState(area);
        if (state.Badge != badge || state.BadgeCount != count)
        {
            state.Badge = badge;
            state.BadgeCount = count;
            Updated(state);
        }
    }

    /// <summary>Turns the call to action on the area's button on or off.</summary>
    public void CTAArea(GameAreas area, bool isCTA)
    {
        GameAreaState state = GetState(area);
        if (state.IsCTA != isCTA)
        {
            state.IsCTA = isCTA;
            Updated(state);
        }
    }

    private GameAreaState GetState(GameAreas area)
    {
        GameAreaState state;
        if (!m_areas.TryGetValue(area, out state))
        {
            state = new GameAreaState(area);
            m_areas.Add(area, state);
        }
        return state;
    }

    private void Updated(GameAreaState state)
    {
        if (OnGameAreaUpdated != null)
        {
            OnGameAreaUpdated(state);
        }
    }

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        ListValue unlocked = KeyValueStorage.GrabList(k_profileKey);
        unlocked.BulkClear();
        foreach (GameAreaState state in m_areas.Values)
        {
            if (state.IsAvailable)
            {
                unlocked.BulkAdd(Convert.ToInt32(state.GameArea));
            }
        }
        unlocked.FinishBulk();
    }

    public void LoadProfile()
    {
        foreach (GameAreaState state in m_areas.Values)
        {
            state.IsAvailable = false;
        }

        ListValue unlocked;
        KeyValueStorage.TryGetKeyValue(k_profileKey, out unlocked);
        foreach (Value value in unlocked)
        {
            int area = value;
            GetState((GameAreas)Enum.ToObject(typeof(GameAreas), area)).IsAvailable = true;
        }
    }

    public void PostLoadProfile()
    {
        foreach (GameAreaState state in m_areas.Values)
        {
            Updated(state);
        }
    }

    #endregion
}
