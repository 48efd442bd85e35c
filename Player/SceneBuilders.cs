// The host's scenes: what Unity would load from the scene files, built here from the game's own components.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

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

        public static void Register()
        {
            Engine.RegisterScene("AppStart", BuildAppStart);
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
                prefabs.Add(prefab);
            }
            GameObject app = Engine.Place("App", null, typeof(App), typeof(TimeManager), typeof(DKCCloudSaveHelper));
            SetField(app.GetComponent<App>(), "m_managersToCreate", prefabs);
        }

        // Sets a serialized field as the scene file would.
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
