// The host's scenes: what Unity would load from the scene files, built here from the game's own components.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Player
{
    public static class SceneBuilders
    {
        // The boot scene's manager prefabs, one a manager, in the order App creates them. The leaderboard event and
        // PVP attack managers are children of the online service manager's prefab (its fields point at them).
        private static readonly Type[] s_managers =
        {
            typeof(Profile), typeof(Clicker.Core.DataManager), typeof(Clicker.Core.UpdatableManager), typeof(RestrictionsManager),
            typeof(Clicker.Core.CurrencyGeneratorManager), typeof(GameAreaManager), typeof(PrestigeManager), typeof(OnlineServiceManager),
            typeof(SceneTransitionManager), typeof(CharacterManager), typeof(TrapManager),
            typeof(SpellCardManager), typeof(ArtifactManager), typeof(CharacterEffectManager), typeof(ChestManager),
            typeof(SpellVisualsManager), typeof(RaidManager), typeof(RewardManager), typeof(DefenseSetupManager),
            typeof(AuditManager), typeof(AudioManager), typeof(MusicManager), typeof(SoundManager),
            typeof(LifetimeStats), typeof(MissionManager), typeof(BackButtonManager), typeof(IntroPopupManager),
            typeof(AchievementManager), typeof(InboxManager), typeof(PresentManager), typeof(DamageNumberUI.DamageNumbersManager),
            typeof(CollectionSoundManager), typeof(LeaderboardManager), typeof(NotificationsManager), typeof(RateGameTrigger),
            typeof(CreditsManager), typeof(TutorialManager), typeof(TrophyManager), typeof(DatabaseManager), typeof(FreeChestManager),
            typeof(StarManager), typeof(TapDamageManager), typeof(AdvertisingManager), typeof(PurchaseManager),
            typeof(AppStorePurchaseManager), typeof(SubscriptionManager), typeof(MonthlyCardManager), typeof(InvestorManager),
            typeof(MonthlyGemCardManager), typeof(MonthlyInvestmentManager), typeof(LimitedTimeOfferManager),
            typeof(MiscValuesManager), typeof(SuperChargerManager), typeof(FullScreenDarkenator), typeof(InputManager),
            typeof(ChestRewardManager), typeof(CharacterAssignmentManager), typeof(DKCShareManager),
            typeof(EnableNotificationsTrigger), typeof(PoolManager), typeof(SecurityScoreManager), typeof(PlayerLevel),
            typeof(EnergyManager), typeof(RaidChestManager), typeof(FomoStoreManager), typeof(CollectableVisualsManager),
            typeof(DailyLoginManager), typeof(RemoteSettingsManager), typeof(ChestCapManager), typeof(WheelCapManager),
            typeof(AutoTapManager)
        };

        // Each popup the code opens, and the popup class its scene holds.
        private static readonly Dictionary<PopupType, Type> s_popups = new Dictionary<PopupType, Type>
        {
            { PopupType.Store, typeof(StorePopup) }, { PopupType.PvPHub, typeof(PVPHubPopupNew) },
            { PopupType.Prestige, typeof(PrestigeMenuScreen) }, { PopupType.Settings, typeof(SettingsPopup) },
            { PopupType.RateGame, typeof(RateGamePopup) }, { PopupType.EnableNotifications, typeof(EnableNotificationsPopup) },
            { PopupType.DailyRewards, typeof(DailyRewardsPopup) }, { PopupType.DefenderSelect, typeof(DefenderSelection) },
            { PopupType.ArtifactConjured, typeof(ArtifactConjuredPopup) }, { PopupType.ChestInfo, typeof(ChestInfoPopup) },
            { PopupType.ChestSummary, typeof(ChestOpenScreen) }, { PopupType.CloudConflict, typeof(CloudConflictPopup) },
            { PopupType.CollectableInfo, typeof(CollectableInfoPopup) }, { PopupType.CourierIVI, typeof(CourierPopup) },
            { PopupType.Credits, typeof(CreditsPopup) }, { PopupType.EnergyBonus, typeof(EnergyBonusPopup) },
            { PopupType.EnergyPurchase, typeof(EnergyPurchasePopup) }, { PopupType.ErrorMessage, typeof(GenericErrorPopup) },
            { PopupType.ExitConfirmation, typeof(ExitConfirmationPopup) }, { PopupType.LanguageSelection, typeof(LanguageSelectionPopup) },
            { PopupType.LimitedTimeOffer, typeof(LimitedTimeOfferPopup) }, { PopupType.LimitedTimeEvent, typeof(LimitedTimeOfferPopup) }, { PopupType.NotEnoughGems, typeof(NotEnoughGemsPopup) },
            { PopupType.NotEnoughRaidKeys, typeof(NotEnoughRaidKeysPopup) }, { PopupType.OfferwallLoadingPopup, typeof(OfferwallLoadingPopup) },
            { PopupType.PVPNameEntry, typeof(PVPNameEntryPopup) }, { PopupType.PvPAttackResults, typeof(AttackResultsPopup) },
            { PopupType.PvPBattlePause, typeof(PVPBattlePausePopup) }, { PopupType.PvPConflict, typeof(PVPConflictPopup) },
            { PopupType.PvPDefenseResults, typeof(DefenseResultsPopup) }, { PopupType.PvPMatchmaking, typeof(PVPMatchmakingPopup) },
            { PopupType.PvPTournamentResults, typeof(TopEmployeeEventResultPopup) }, { PopupType.RaidSummary, typeof(RaidSummaryScreen) },
            { PopupType.SuperCharger, typeof(SuperChargerPopup) }, { PopupType.ThankYou, typeof(ThankYouPopup) },
            { PopupType.WelcomeBackMessage, typeof(WelcomeBackMessagePopup) }, { PopupType.MonthlyCardUpsell, typeof(MonthlyCardUpsellPopup) },
            { PopupType.Debug, typeof(DebugMenuPopup) },
            { PopupType.Mission, typeof(DailyLoginPopup) }
        };

        // The popup types the game's code reads as sections (CurrentSectionType, CurrentSection): the bottom and top bars'
        // screens, and the welcome back message during which purchases wait.
        private static readonly HashSet<PopupType> s_sections = new HashSet<PopupType>
        {
            PopupType.Store, PopupType.PvPHub, PopupType.Prestige, PopupType.Settings, PopupType.WelcomeBackMessage
        };

        private const string RequestFailedScene = "RequestFailedPopup";

        public static void Register()
        {
            Engine.RegisterScene("AppStart", BuildAppStart);
            Engine.RegisterScene("Game", GameScene.Build);
            UnitScenes.AddSpellCardEffects();
            StoreScenes.AddOfferVisuals();
            Engine.RegisterScene(RequestFailedScene, scene => Engine.Place(RequestFailedScene, null, typeof(RequestFailedPopup)));
            foreach (KeyValuePair<PopupType, Type> popup in s_popups)
            {
                Type popupClass = popup.Value;
                Engine.RegisterScene(popup.Key.ToString(), scene => BuildPopup(popupClass));
            }
        }

        // A popup scene: the popup on a canvas. It has no open/close animation here, so it closes at once.
        private static void BuildPopup(Type popupClass)
        {
            GameObject root = Engine.Place(popupClass.Name, null, typeof(Canvas), popupClass);
            SetField(root.GetComponent<Popup>(), "m_popAnimator", null);
            SettingsScenes.Build(root);
            if (popupClass == typeof(PVPHubPopupNew))
            {
                PvPScenes.BuildHub(root.GetComponent<PVPHubPopupNew>());
                ChestScenes.BuildKeyChest(root.GetComponentInChildren<PVPHubRaidingTab>(true));
            }
            if (popupClass == typeof(DebugMenuPopup))
            {
                DebugScenes.BuildMenu(root.GetComponent<DebugMenuPopup>());
            }
            PrestigeScenes.Build(root.GetComponent<Popup>());
            if (popupClass == typeof(PVPMatchmakingPopup))
            {
                PvPScenes.BuildMatchmaking(root.GetComponent<PVPMatchmakingPopup>());
            }
            if (popupClass == typeof(NotEnoughGemsPopup))
            {
                UnitScenes.BuildNotEnoughGems(root.GetComponent<NotEnoughGemsPopup>());
            }
            if (popupClass == typeof(DefenderSelection))
            {
                UnitScenes.BuildDefenderSelect(root.GetComponent<DefenderSelection>());
            }
            if (popupClass == typeof(CollectableInfoPopup))
            {
                UnitScenes.BuildCollectableInfo(root.GetComponent<CollectableInfoPopup>());
            }
            if (popupClass == typeof(StorePopup))
            {
                StoreScenes.BuildStore(root.GetComponent<StorePopup>());
            }
            if (popupClass == typeof(ThankYouPopup))
            {
                StoreScenes.BuildThankYou(root.GetComponent<ThankYouPopup>());
            }
            DailyScenes.BuildPopup(root.GetComponent<Popup>());
            PvPScenes.Build(root.GetComponent<Popup>());
            if (popupClass == typeof(ChestOpenScreen))
            {
                ChestScenes.BuildSummary(root.GetComponent<ChestOpenScreen>());
            }
            if (popupClass == typeof(ChestInfoPopup))
            {
                ChestScenes.BuildInfo(root.GetComponent<ChestInfoPopup>());
            }
        }

        // The scene transition manager's lists of screens and popups, as set in its prefab: each section is seen with both
        // bars, as the dungeon is; a popup leaves them as they are.
        private static void ConfigureSceneTransitions(SceneTransitionManager manager)
        {
            var screens = new List<SceneTransitionManager.ScreenName>
            {
                new SceneTransitionManager.ScreenName { Name = "AppStart", Type = SceneTransitionManager.ScreenType.Loading },
                new SceneTransitionManager.ScreenName { Name = "Game", Type = SceneTransitionManager.ScreenType.Game }
            };
            var popups = new List<SceneTransitionManager.PopupName>();
            var sections = new List<SceneTransitionManager.PopupName>();
            foreach (PopupType type in s_popups.Keys)
            {
                bool section = s_sections.Contains(type);
                (section ? sections : popups).Add(new SceneTransitionManager.PopupName { Name = type.ToString(), Type = type, Sorting = SceneTransitionManager.PopupSort.InfrontUiFrame,
                    UIState = section ? SceneTransitionManager.UIState.ShowBothBars : SceneTransitionManager.UIState.DontChange });
            }
            SetField(manager, "m_screens", screens);
            SetField(manager, "m_popups", popups);
            SetField(manager, "m_sections", sections);
        }

        private static void BuildAppStart(Scene scene)
        {
            var prefabs = new List<GameObject>();
            foreach (Type type in s_managers)
            {
                GameObject prefab = type == typeof(OnlineServiceManager)
                    ? Engine.CreatePrefab(type.Name, type, typeof(RemoteConfigManager))
                    : Engine.CreatePrefab(type.Name, type);
                if (type == typeof(OnlineServiceManager))
                {
                    Engine.AddChild(prefab, "PCubedManager", typeof(MelriLor.PCubed.PCubedManager));
                    Engine.AddChild(prefab, "ServerManager", typeof(ServerManager));
                }
                if (type == typeof(SceneTransitionManager))
                {
                    ConfigureSceneTransitions(prefab.GetComponent<SceneTransitionManager>());
                }
                if (type == typeof(OnlineServiceManager))
                {
                    SetField(prefab.GetComponent<OnlineServiceManager>(), "m_requestFailedPopupScene", RequestFailedScene);
                }
                if (type == typeof(PresentManager))
                {
                    PresentFactory factory = prefab.GetComponentInChildren<PresentFactory>(true);
                    SetField(factory, "m_courierPresentTemplate", CourierPrefab(typeof(BasicCourierPresent)));
                    SetField(factory, "m_iviCourierPresentTemplate", CourierPrefab(typeof(IVIPresent)));
                }
                if (type == typeof(TapDamageManager))
                {
                    // The tap flash's images, one an animation it cycles through
                    TapDamageAnimator visuals = prefab.GetComponentInChildren<TapDamageAnimator>(true);
                    SetField(visuals, "m_images", PvPScenes.Slots<UnityEngine.UI.Image>(visuals.gameObject, "TapImage", 3));
                }
                if (type == typeof(AudioManager))
                {
                    ConfigureEnvironmentSounds(prefab.GetComponent<AudioManager>());
                }
                SettingsScenes.ConfigureManager(prefab);
                TutorialScenes.BuildViews(prefab);
                AssignDataAssets(prefab);
                if (type == typeof(SpellVisualsManager))
                {
                    UnitScenes.SetSpellVisuals(prefab.GetComponent<SpellVisualsManager>());
                }
                prefabs.Add(prefab);
            }
            SettingsScenes.PlaceSplash();
            Engine.Place("Initialisation", null);
            GameObject app = Engine.Place("App", null, typeof(App), typeof(TimeManager), typeof(DKCCloudSaveHelper));
            SetField(app.GetComponent<App>(), "m_managersToCreate", prefabs);
        }

        // A courier's prefab.
        private static BasePresent CourierPrefab(Type courierType)
        {
            return DailyScenes.SetUpCourier((BasePresent)Engine.CreatePrefab(courierType.Name, courierType).GetComponent(courierType));
        }

        // The audio manager's ambient sound per location, as set in its prefab.
        private static void ConfigureEnvironmentSounds(AudioManager manager)
        {
            Type entryType = typeof(AudioManager).GetNestedType("EnvironmentSound", BindingFlags.NonPublic);
            var sounds = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entryType));
            foreach (EnvironmentIndex environment in Enum.GetValues(typeof(EnvironmentIndex)))
            {
                object entry = Activator.CreateInstance(entryType, true);
                entryType.GetField("Environment").SetValue(entry, environment);
                entryType.GetField("Sound").SetValue(entry, SFXAudioKey.SceneList);
                sounds.Add(entry);
            }
            SetField(manager, "m_environmentSounds", sounds);
        }

        // A database the scene points at is the shipped asset of its type, where there is one (src/Resources/Data).
        private static void AssignDataAssets(GameObject root)
        {
            foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
                        {
                            Object asset = Resources.Load("Data/" + field.FieldType.Name, field.FieldType);
                            if (asset != null)
                            {
                                field.SetValue(component, asset);
                            }
                        }
                    }
                }
            }
        }

        // Sets a serialized field as the scene file would.
        private static void SetField(object target, string name, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
        }
    }
}
