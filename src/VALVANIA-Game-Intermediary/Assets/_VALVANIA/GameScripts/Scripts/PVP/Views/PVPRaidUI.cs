/*
 * Drives the PVP raid screen: a top bar with the opponent's name, emblem, crown, score and timer,
 * and two rows of portraits for queued raiders and spell cards. Start subscribes to every
 * portrait's Clicked event, and Update ticks each portrait's timer unless the raid manager says to
 * pause. EnableUI fills the portraits from the current PvP raid and then syncs the spell card
 * effect objects with the cards now queued; DisableUI empties every portrait. A valid click spawns
 * a raider or fires a spell card and puts that row on cooldown, while an invalid one only smooths
 * the environment view to the room reached.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PVPRaidUI : MonoBehaviour {
    
    [Header("Top bar")]
    [SerializeField] private GameObject m_topContainer = null;
    [SerializeField] private Text m_raidTimerText = null;
    [SerializeField] private Text m_titleText = null;
    [SerializeField] private Text m_scoreText = null;
    [SerializeField] private GameObject m_raidCrown = null;
    [SerializeField] private Clickable m_pauseButton = null;
    [SerializeField] private GameObject m_keysContainer = null;
    [SerializeField] private GameObject m_spellCardEffectsContainer = null;
    [SerializeField] private Image m_emblemImage = null;
    [SerializeField] private Sprite[] m_emblems = null;

    [Header("Raiding Queue")]
    [SerializeField] private PVPMonsterPortrait[] m_raiderQueue = null;
    [SerializeField] private PVPSpellCardPortrait[] m_spellCardQueue = null;
    
    /// <summary>
    /// Holds at most one live effect per spell card definition in the queue. This UI creates each
    /// one from the card's effect template and destroys it once no portrait holds that definition.
    /// </summary>
    [SerializeField] private List<SpellCardEffect> m_spellCardEffects = new List<SpellCardEffect>();

    void OnEnable() {
        // Re-checked on each enable, so the keys area reflects the energy manager's current answer
        // every time the screen reappears.
        bool canEarnKeys = ManagerCollection.Get<EnergyManager>().CanEarnMoreKeys();
        m_keysContainer.SetActive( canEarnKeys );
    }

    public void Start() {
        for ( int i = 0; i < m_raiderQueue.Length; ++i ) {
            m_raiderQueue[ i ].Clicked += HandleRaiderSlotClicked;
        }
        for ( int i = 0; i < m_spellCardQueue.Length; ++i ) {
            m_spellCardQueue[ i ].Clicked += HandleSpellCardSlotClicked;
        }
    }

    public void Update() {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        // Timers freeze while the raid should pause. Delta time is read once, so both rows advance
        // by the same amount.
        if ( false == raidManager.RaidShouldPause() ) {
            float deltatime = Time.deltaTime;
            for ( int i = 0; i < m_raiderQueue.Length; ++i ) {
                m_raiderQueue[ i ].UpdateTimer( deltatime );
            }
            for ( int i = 0; i < m_spellCardQueue.Length; ++i ) {
                m_spellCardQueue[ i ].UpdateTimer( deltatime );
            }
        }
    }

    public void EnableUI() {
        PVPAttackRaidManager pvpAttackRaidManager = ManagerCollection.Get<OnlineServiceManager>().AttackRaidManager;
        string opponentName = pvpAttackRaidManager.GetOpponentName();
        m_titleText.SetText( opponentName );
        int opponentLevel = pvpAttackRaidManager.GetOpponentLevel();
        // Maps level 1 to the first emblem and clamps at both ends. For example, with 5 emblems,
        // level 7 gives Clamp(6, 0, 4) = 4, and level 0 gives 0.
        int emblemIndex = Mathf.Clamp( opponentLevel - 1, 0, m_emblems.Length - 1 );
        m_emblemImage.sprite = m_emblems[ emblemIndex ];
        m_raidCrown.SetVisible( pvpAttackRaidManager.GetOpponentSubscribed() );
        SingletonInstance<UserInterfaceManager>.Instance.SetInRemoteDungeon( true );
        // Must run before RefreshSpellCardEffects, because the refresh reads the portrait Items
        // that this sets.
        UpdateSpawnQueueUI();
        
        RefreshSpellCardEffects();
    }

    /// <summary>
    /// Works in two passes. The first destroys effects whose definition no longer sits in any
    /// portrait. The second gives each filled portrait an effect, reusing one with a matching
    /// definition or creating it from the card's template, and then reinitialises it with that
    /// portrait's card.
    /// </summary>
    private void RefreshSpellCardEffects() {
        // Walks backwards so that removing entry i does not shift entries not yet visited.
        for( int i = m_spellCardEffects.Count - 1; i >= 0; i-- ) {
            bool hasCardInQueue = false;
            for ( int j = 0; j < m_spellCardQueue.Length; ++j ) {
                if ( null != m_spellCardQueue[ j ].Item && m_spellCardQueue[ j ].Item.Definition == m_spellCardEffects[ i ].Definition ) {
                    hasCardInQueue = true;
                    break;
                }
            }
            
            
            // Don't have the card anymore, clean up
            if ( false == hasCardInQueue ) {
                Destroy( m_spellCardEffects[ i ].gameObject );
                m_spellCardEffects.Remove( m_spellCardEffects[ i ] );
            }
        }
        
        for( int i = 0; i < m_spellCardQueue.Length; ++i ) {
            PVPSpellCardPortrait portrait = m_spellCardQueue[ i ];
            if ( null == portrait.Item ) {
                continue;
            }
            
            SpellCardEffect effect = null;
            // Portraits holding the same definition share one effect, so a later portrait's
            // Initialize call overrides the earlier one's.
            for ( int j = m_spellCardEffects.Count - 1; j >= 0; j-- ) {
                if ( m_spellCardEffects[ j ].Definition == portrait.Item.Definition ) {
                    effect = m_spellCardEffects[ j ];
                    break;
                }
            }
            if ( null == effect ) {
                SpellCardVisualDefinition visualDefinition = portrait.Item.VisualDefinition;
                GameObject effectTemplate = visualDefinition.EffectTemplate;
                effect = Instantiate( effectTemplate ).GetComponent<SpellCardEffect>();
                // Passing false keeps the template's local position, rotation and scale relative
                // to the container.
                effect.transform.SetParent( m_spellCardEffectsContainer.transform, false );
                m_spellCardEffects.Add( effect );
            }
            effect.Initialize( portrait.Item );
        }
    }

    public void DisableUI() {
        // Passing null to a spell card portrait deactivates it, so after this the spell row shows
        // nothing.
        for ( int i = 0; i < m_raiderQueue.Length; ++i ) {
            m_raiderQueue[ i ].SetItem( null );
        }
        for ( int i = 0; i < m_spellCardQueue.Length; ++i ) {
            m_spellCardQueue[ i ].SetItem( null );
        }
        SingletonInstance<UserInterfaceManager>.Instance.SetInRemoteDungeon( false );
    }

    public void UpdateScore() {
        PVPRaid raid = ManagerCollection.Get<RaidManager>().GetCurrentPvPRaid();
        // RoomIndexReached is -1 until a room is reached, so the clamp shows 0 instead.
        int score = Mathf.Max( 0, raid.RoomIndexReached );
        SetScore( score );

        // Splits the remaining time into minutes and seconds. For example, 125.7 gives minuteTime
        // 2 and seconds FloorToInt(5.7) = 5, which displays as "2:05".
        int minuteTime = Mathf.FloorToInt( raid.TimeRemaining / 60f );
        float minuteSeconds = minuteTime * 60f;
        int seconds = Mathf.FloorToInt( raid.TimeRemaining - minuteSeconds );
        m_raidTimerText.text = $"{minuteTime}:{seconds:00}";
        m_raidTimerText.Show();
    }

    public void SetScore( int score ) {
        m_scoreText.SetText( score.ToString() );
    }

    private void HandleRaiderSlotClicked( PVPMonsterPortrait portrait ) {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        
        // A slot that is cooling down, already triggered or empty does not spawn anything; the
        // click only smooths the view to the furthest room reached.
        if ( portrait.SendCooldownRemainingSeconds > 0
             || portrait.HasBeenTriggered
             || null == portrait.Item ) {
            Raid raid = raidManager.GetCurrentPvPRaid();
            SingletonInstance<EnvironmentManager>.Instance.SmoothToRoom( raid.RoomIndexReached, .2f );
            return;
        }

        // When the spawn fails the view refocuses as well. The poke sound plays on both success
        // and failure, and Item is known to be non-null by this point.
        bool success = raidManager.SpawnPvPRaider( portrait.Item );
        if ( success ) {
            portrait.OnTriggered();
            // Every raider portrait, including the one just used, goes into cooldown, so only one
            // raider can be sent per cooldown.
            EnterRaiderCoolDown();
        } else {
            Raid raid = raidManager.GetCurrentPvPRaid();
            SingletonInstance<EnvironmentManager>.Instance.SmoothToRoom( raid.RoomIndexReached, .2f );
        }
        ManagerCollection.Get<CollectionSoundManager>().PlayPokeSound( portrait.Item, CollectionAudioKey.Poke, false, false );
    }
    
    private void EnterRaiderCoolDown() {
        for ( int i = 0; i < m_raiderQueue.Length; ++i ) {
            m_raiderQueue[ i ].EnterCooldown();
        }
    }

    private void HandleSpellCardSlotClicked( PVPSpellCardPortrait portrait ) {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        
        if ( portrait.SendCooldownRemainingSeconds > 0
             || portrait.HasBeenTriggered
             || null == portrait.Item ) {
            Raid raid = raidManager.GetCurrentPvPRaid();
            SingletonInstance<EnvironmentManager>.Instance.SmoothToRoom( raid.RoomIndexReached, .2f );
            return;
        }

        // Fires every effect matching the clicked card's definition before the portrait is marked
        // triggered.
        for ( int i = 0; i < m_spellCardEffects.Count; ++i ) {
            if ( m_spellCardEffects[ i ].Definition == portrait.Item.Definition ) {
                m_spellCardEffects[ i ].TriggerEffect();
            }
        }
        
        portrait.OnTriggered();

        // Each card that is still untriggered and filled enters cooldown, which clears the flag.
        // For example, with two cards, clicking the first puts the second on cooldown; clicking
        // the second later finds none left, so the whole row is emptied and hidden.
        bool enterCoolDown = true;
        for ( int i = 0; i < m_spellCardQueue.Length; ++i ) {
            if ( false == m_spellCardQueue[ i ].HasBeenTriggered
                 && null != m_spellCardQueue[ i ].Item ) {
                m_spellCardQueue[ i ].EnterCooldown();
                enterCoolDown = false;
            }
        }
        if ( enterCoolDown ) {
            // Disable all once these have gone on cooldown
            for ( int i = 0; i < m_spellCardQueue.Length; ++i ) {
                m_spellCardQueue[ i ].SetItem( null );
            }
        }
    }

    private void UpdateSpawnQueueUI() {
        PVPRaid raid = ManagerCollection.Get<RaidManager>().GetCurrentPvPRaid();
        // Outside a raiding state the portraits keep whatever they held before.
        if ( RaidManager.IsRaiding( raid ) ) {
            int spawnQueueCount = raid.RaidingParty.SpawnQueueCount();
            // n caps the loop at the portrait count. With 2 queued characters and 4 portraits,
            // slots 0 and 1 are filled and the next loop clears slots 2 and 3. A queue longer than
            // the row shows only its first entries.
            for ( int i = 0, n = Mathf.Min( spawnQueueCount, m_raiderQueue.Length ); i < n; ++i ) {
                m_raiderQueue[ i ].SetItem( raid.RaidingParty.GetCharacterInSpawnQueue( i ) );
            }

            for ( int i = spawnQueueCount; i < m_raiderQueue.Length; ++i ) {
                m_raiderQueue[ i ].SetItem( null );
            }
            
            for ( int i = 0; i < m_spellCardQueue.Length; ++i ) {
                if ( i < raid.SpellCards.Count ) {
                    m_spellCardQueue[ i ].SetItem( raid.SpellCards[ i ] );
                } else {
                    m_spellCardQueue[ i ].SetItem( null );
                }
            }
        }
    }

    /// <summary>
    /// Regaining focus is routed through OnApplicationPause(false), so returning to the app, by
    /// focus or by resume, opens the pause popup.
    /// </summary>
    void OnApplicationFocus(bool focus) {
        if ( focus ) {
            OnApplicationPause( !focus );
        }
    }

    /// <summary>
    /// Runs on resume (pause false), not on suspend.
    /// </summary>
    private void OnApplicationPause( bool pause ) {
        if ( false == pause ) {
            Pause();
        }
    }

    public void Pause() {
        SceneTransitionManager sceneTransitionManager = ManagerCollection.Get<SceneTransitionManager>();
        sceneTransitionManager.ShowPopup( PopupType.PvPBattlePause );
    }
}
