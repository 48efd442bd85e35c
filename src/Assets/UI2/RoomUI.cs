/*
 * Drives one dungeon room's visuals, audio and taps. `Initialise` must run first: it caches child
 * components, sets tutorial target ids and subscribes to the environment-index and multi-buy
 * events. The generator at this room's index is bound only when the environment-index event fires.
 * After that, its count and level events switch between the purchased and unpurchased states, the
 * darkening, the ambient sound and the upgrade rarity visuals. The PvP and defense setup calls
 * override these visuals and mark the room as away from its own dungeon, so count changes are
 * ignored until the matching return call rebuilds the state from the generator.
 */
using System;
using System.Collections.Generic;
using Clicker.Core;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class RoomUI : AFloor
{
    private RoomUIPurchasedState m_purchasedState = null;
    private RoomUIUnpurchasedState m_unpurchasedState = null;
    private EnvironmentDarkenator m_darkenator = null;
    private Animator m_content3DAnimator = null;
    private Animator m_pvpRewardAnimator = null;
    private AudioProducer m_audioController = null;
    private RaidLocators m_raidLocators = null;

    [SerializeField]
    private TutorialVisualTarget m_NUFTarget = null;

    [SerializeField]
    private TutorialVisualTarget m_NUFBiggerTarget = null;

    private CurrencyGenerator m_generator = null;
    private Transform m_roomParentUI = null;
    private List<RoomUpgradeElement> m_roomUpgradeComponents = new List<RoomUpgradeElement>();
    private TapDamageManager m_tapDamageManager = null;
    private RaidManager m_raidManager = null;

    /// <summary>
    /// Stays -1 until `Initialise` runs. It is also added to `SceneList` to pick the ambient sound
    /// and compared with a raid's reached room index.
    /// </summary>
    private int m_generatorIndex = -1;
    /// <summary>
    /// False while PvP or defense setup owns the room visuals. `OnCountChanged` ignores every count
    /// change while it is false.
    /// </summary>
    private bool m_inOwnDungeon = true;

    [SerializeField]
    private Animator m_animator = null;

    public int Index { get { return m_generatorIndex; } }

    public RoomUIPurchasedState PurchasedState { get { return m_purchasedState; } }

    public AudioProducer SoundController { get { return m_audioController; } }

    public override Transform DamageNumberContainer
    {
        get { return transform; }
    }

    public override RaidLocators RaidLocators
    {
        get { return m_raidLocators; }
    }

    public override Transform RoomUIContainer { get { return m_roomParentUI; } }

    public void Initialise(int index)
    {
        m_generatorIndex = index;
        m_purchasedState = GetComponentInChildren<RoomUIPurchasedState>();
        m_unpurchasedState = GetComponentInChildren<RoomUIUnpurchasedState>();
        m_darkenator = GetComponentInChildren<EnvironmentDarkenator>();

        // Requires a child named "3D". The warning only covers the case where no Animator exists
        // beneath that child.
        m_content3DAnimator = transform.Find("3D").GetComponentInChildren<Animator>();
        if (m_content3DAnimator == null)
        {
            DKCLog.Warning("No Animator within 3D room for room " + index);
        }

        m_audioController = transform.Find("3D").GetComponentInChildren<AudioProducer>();
        if (m_audioController == null)
        {
            DKCLog.Warning("No AudioProducer within 3D room for room " + index);
        }

        // This animator plays the key, points and room-lost triggers below. Each of those calls
        // checks `isInitialized` first.
        m_pvpRewardAnimator = transform.Find("2D/PVPReward").GetComponentInChildren<Animator>();

        m_roomParentUI = transform.Find("2D/RoomUI");
        if (m_roomParentUI == null)
        {
            DKCLog.Error("No UI Parent in room " + index);
        }

        // The ids embed the index, so room 3 gets "room_3" and "room_bigger_3".
        m_NUFTarget.SetTargetId("room_" + index);
        m_NUFBiggerTarget.SetTargetId("room_bigger_" + index);

        var hitArea = transform.Find("2D/RoomHitArea").GetComponent<HitArea>();
        // The hit area gets an id such as "room_hit_area_3".
        hitArea.gameObject.RequireComponent<TutorialVisualTarget>().SetTargetId("room_hit_area_" + index);

        // The generator is bound and prices are refreshed only through these two subscriptions.
        // Nothing in this class removes them.
        SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged += OnEnvironmentIndexChanged;
        EnvironmentManager.Context.OnMultiBuyValueChanged += UpdatePrices;
    }

    public void InitialiseLocators(RaidLocators locators)
    {
        m_raidLocators = locators;
    }

    /// <summary>
    /// Hides both purchase states and the darkening but leaves the audio untouched.
    /// `ReturningFromPvP` needs a bound generator to restore the state.
    /// </summary>
    public void GoingToPvP()
    {
        m_inOwnDungeon = false;
        m_purchasedState.SetActive(false);
        m_unpurchasedState.SetActive(false);
        m_darkenator.SetActive(false);
    }

    public void ReturningFromPvP()
    {
        m_inOwnDungeon = true;
        ChangePurchasedState(m_generator.IsPurchased);
    }

    /// <summary>
    /// During defense setup the purchased state is shown whether or not the room has been bought.
    /// </summary>
    public void EnteringDefenseSetup()
    {
        m_inOwnDungeon = false;
        m_purchasedState.SetActive(true);
        m_unpurchasedState.SetActive(false);
        m_darkenator.SetActive(false);
    }

    public void ExitingDefenseSetup()
    {
        m_inOwnDungeon = true;
        ChangePurchasedState(m_generator.IsPurchased);
    }

    /// <summary>
    /// With `pointsOnly` the animator gets "PointsOnly" and the no-key sound plays; otherwise
    /// "KeyGained" with the key sound. The sound plays even when the animator is not initialised.
    /// </summary>
    public void OnKeyGained(bool pointsOnly = false)
    {
        if (pointsOnly)
        {
            if (m_pvpRewardAnimator.isInitialized)
            {
                m_pvpRewardAnimator.SetTrigger("PointsOnly");
            }

            ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.RaidPVPPointNoKey);
        }
        else
        {
            if (m_pvpRewardAnimator.isInitialized)
            {
                m_pvpRewardAnimator.SetTrigger("KeyGained");
            }
            ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.RaidPVPKey);
        }
    }

    public void OnRoomDestroyed()
    {
        if (m_pvpRewardAnimator.isInitialized)
        {
            m_pvpRewardAnimator.SetTrigger("RoomLost");
        }
    }

    public void ResetAnimation()
    {
        if (m_pvpRewardAnimator.isInitialized)
        {
            m_pvpRewardAnimator.Play("KeyDefault");
        }
    }

    private void UpdatePrices()
    {
        m_purchasedState.RefreshPriceOnPurchaseButton();
        m_unpurchasedState.RefreshPriceOnPurchaseButton();
    }

    /// <summary>
    /// Unsubscribes from the previous generator before rebinding, so the room never reacts to two
    /// generators. It then initialises both state panels, syncs audio and visibility, and applies
    /// rarity with `fromEvent` false.
    /// </summary>
    private void OnEnvironmentIndexChanged()
    {
        if (m_generator != null)
        {
            m_generator.OnCountChanged -= OnCountChanged;
            m_generator.OnLevelChanged -= OnLevelChanged;
        }

        var generatorList = EnvironmentManager.CurrencyGeneratorList;
        m_generator = generatorList.GetGenerator(m_generatorIndex);

        if (m_generator == null)
        {
            DKCLog.Error("Room missing generator! " + name + " - " + m_generatorIndex);
        }

        if (m_generator != null)
        {
            m_generator.OnCountChanged += OnCountChanged;
            m_generator.OnLevelChanged += OnLevelChanged;

            m_purchasedState.Initialise(m_generator);
            m_unpurchasedState.Initialise(m_generator);

            // `ChangePurchasedState` calls `ToggleAudio` again; that second call returns early
            // because `SoundsEnabled` already matches.
            ToggleAudio(m_generator.IsPurchased);
            ChangePurchasedState(m_generator.IsPurchased);

            RefreshRoomRarity(m_generator.CurrentLevel.Rarity, false);
        }
    }

    /// <summary>
    /// Four cases. 0→0 re-reads `IsPurchased`. 0→n, for example a first purchase 0→1, shows the
    /// purchased state and plays the level-up. n→0 shows the unpurchased state. n→m only plays the
    /// level-up.
    /// </summary>
    private void OnCountChanged(int oldCount, int newCount)
    {
        if(m_inOwnDungeon)
        {
            if(oldCount == 0 && newCount == 0)
            {
                ChangePurchasedState(m_generator.IsPurchased);
            }
            else if(oldCount == 0 && newCount > 0)
            {
                ChangePurchasedState(true);

                m_purchasedState.OnRoomLeveledUp(oldCount, newCount);
            }
            else if(oldCount > 0 && newCount == 0)
            {
                ChangePurchasedState(false);
            }
            else
            {
                m_purchasedState.OnRoomLeveledUp(oldCount, newCount);
            }
        }
    }

    /// <summary>
    /// The darkening is active exactly when the room is not purchased.
    /// </summary>
    private void ChangePurchasedState(bool isPurchased)
    {
        m_purchasedState.SetActive(isPurchased);
        m_unpurchasedState.SetActive(!isPurchased);
        m_darkenator.SetActive(!isPurchased);
        ToggleAudio(isPurchased);
    }

    /// <summary>
    /// Returns early when there is no `AudioProducer` or the enabled state already matches, so the
    /// looping scene sound is not restarted. The sound key is `SceneList` offset by the room index.
    /// </summary>
    private void ToggleAudio(bool active)
    {
        if(SoundController == null)
        {
            return;
        }

        if(active == SoundController.SoundsEnabled)
        {
            return;
        }

        SoundController.SoundsEnabled = active;
        if (active == true)
        {
            SoundController.PlaySound((SFXAudioKey.SceneList + m_generatorIndex), true, true);
        }
        else
        {
            SoundController.StopAllSounds();
        }
    }

    /// <summary>
    /// A null old level counts as a level change. The room shakes when the rarity differs, with a
    /// missing old level treated as Bronze: old null → new Bronze gives a rarity refresh without a
    /// shake. The shake is gated on the PvP reward animator being initialised.
    /// </summary>
    private void OnLevelChanged(CurrencyGeneratorLevelDefinition oldLevel, CurrencyGeneratorLevelDefinition newLevel)
    {
        if (oldLevel == null || oldLevel.Level != newLevel.Level)
        {
            m_purchasedState.OnRoomRarityLeveledUp(oldLevel, newLevel);
            RefreshRoomRarity(newLevel.Rarity, true);
        }

        var oldRarity = oldLevel != null ? oldLevel.Rarity : CurrencyGeneratorRarity.Bronze;
        if (oldRarity != newLevel.Rarity && m_pvpRewardAnimator.isInitialized)
        {
            m_animator.SetTrigger("RoomShake");
        }
    }

    /// <summary>
    /// Collects the upgrade elements, inactive ones included, only on the first call.
    /// `TapRoomGoblins` reuses this list and returns false until it is filled.
    /// </summary>
    private void RefreshRoomRarity(CurrencyGeneratorRarity rarity, bool fromEvent)
    {
        if (m_roomUpgradeComponents.Count == 0)
        {
            GetComponentsInChildren(true, m_roomUpgradeComponents);
        }

        for (int i = 0; i < m_roomUpgradeComponents.Count; i++)
        {
            m_roomUpgradeComponents[i].SetCurrentRarity(rarity, fromEvent);
        }
    }

    /// <summary>
    /// Runs the base tap first. Raiders take priority, and goblins are poked only when no raider
    /// was hit.
    /// </summary>
    public override bool TapRoom(Vector3 tappedScreenPosition)
    {
        base.TapRoom(tappedScreenPosition);

        if (TapRaiders(tappedScreenPosition))
        {
            return true;
        }

        if (TapRoomGoblins(tappedScreenPosition))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Refuses the tap when there are no upgrade elements, outside the own dungeon, when the room
    /// is unbought, or when an active raid in this environment has reached this room. For example,
    /// `RoomIndexReached` 2 blocks rooms 0 to 2, but room 3 stays pokeable.
    /// </summary>
    private bool TapRoomGoblins(Vector3 screenPosition)
    {
        if (m_roomUpgradeComponents.Count == 0)
        {
            return false;
        }

        if (!EnvironmentManager.IsInOwnDungeon)
        {
            return false;
        }

        if (m_generator.Count == 0)
        {
            return false;
        }

        if (m_raidManager == null)
        {
            m_raidManager = ManagerCollection.Get<RaidManager>();
        }

        var raid = m_raidManager.GetCurrentRaid();
        if (RaidManager.IsActive(raid))
        {
            if (raid.Environment.Index == EnvironmentManager.CurrentEnvironmentIndex)
            {
                if (raid.RoomIndexReached >= m_generatorIndex)
                {
                    return false;
                }
            }
        }

        // The room's position is used if the ray does not hit the plane.
        Vector3 pokePoint = transform.position;

        var camera = SingletonInstance<Cameras>.Instance.EnvironmentCamera;

        screenPosition = new Vector3(screenPosition.x, screenPosition.y, camera.nearClipPlane);

        var ray = camera.ScreenPointToRay(screenPosition);

        // The plane passes through the first element's parent, with its normal opposite to that
        // parent's forward.
        var plane = new Plane(-m_roomUpgradeComponents[0].transform.parent.forward, m_roomUpgradeComponents[0].transform.parent.position);

        var distance = 0f;
        if (plane.Raycast(ray, out distance))
        {
            pokePoint = ray.GetPoint(distance);
        }

        for (int i = 0; i < m_roomUpgradeComponents.Count; i++)
        {
            var upgradeElement = m_roomUpgradeComponents[i];
            if (!upgradeElement.gameObject.activeInHierarchy)
            {
                continue;
            }

            if (upgradeElement.TapBounds == null)
            {
                continue;
            }

            var bounds = upgradeElement.TapBounds.GetBounds();
            // Pinning z to the bounds' minimum reduces the check to x and y against each element's
            // bounds.
            pokePoint.z = bounds.min.z;

            if (bounds.Contains(pokePoint))
            {
                // The first element that contains the point wins. The tap counts only if a sound
                // source was returned.
                AudioSource source = ManagerCollection.Get<SoundManager>().PlayPokeSound(upgradeElement.GoblinTapSound);
                return (source != null);
            }
        }

        return false;
    }

    /// <summary>
    /// Fetches the `TapDamageManager` lazily and keeps it. The tap is resolved against this room's
    /// locators and index.
    /// </summary>
    public override bool TapRaiders(Vector3 tappedScreenPosition)
    {
        if (m_tapDamageManager == null)
        {
            m_tapDamageManager = ManagerCollection.Get<TapDamageManager>();
        }

        return m_tapDamageManager.TryTap(tappedScreenPosition, RaidLocators, Index);
    }
}
