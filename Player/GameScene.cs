// The Game scene, as the scene file holds it: the cameras, the dungeon (the scroll view with the EnvironmentManager,
// whose EnvironmentConstructor builds the rooms from its room prefabs), the user interface (top bar with the wallet,
// bottom bar, raid overlays) and the scene's small singletons. Built from the game's own components.
using System;
using System.Collections.Generic;
using System.Reflection;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class GameScene
    {
        // The dungeon's layout: rooms 420 units apart downwards, 640 wide (EnvironmentData's defaults).
        private const float RoomSpacing = -420f;

        public static void Build(Scene scene)
        {
            // Cameras: the 3D environment camera, the UI camera and the notch camera (off unless the screen has a notch)
            GameObject camerasObject = Engine.Place("Cameras", null, typeof(Cameras));
            Cameras cameras = camerasObject.GetComponent<Cameras>();
            Camera environmentCamera = Rename(Get<Camera>(cameras, "m_environmentCamera"), "EnvironmentCamera");
            Camera uiCamera = Rename(Get<Camera>(cameras, "m_uiCamera"), "UICamera");
            Rename(Get<Camera>(cameras, "m_iPhoneXCamera"), "IPhoneXCamera").gameObject.SetActive(false);

            BuildEnvironment(environmentCamera);
            Canvas mainCanvas = BuildUserInterface(uiCamera);
            Set(cameras, "m_mainCanvas", mainCanvas);

            Engine.Place("EnvironmentTransitionAnimator", null, typeof(EnvironmentTransitionAnimator));
            Engine.Place("SwipeController", null, typeof(SwipeController));
            Engine.Place("GameSceneInitialiser", null, typeof(GameSceneInitialiser));
        }

        #region Environment

        private static void BuildEnvironment(Camera environmentCamera)
        {
            // The 3D world the raids play in: the raid visuals and each room's raid field (the constructor moves the
            // fields here out of the rooms). It is above the dungeon canvas in the scene, so it goes first on unloading.
            GameObject world = Engine.Place("World", null);

            // The dungeon canvas scrolls the environment camera up and down the rooms
            GameObject environmentCanvas = Engine.Place("EnvironmentCanvas", null, typeof(Canvas), typeof(CameraScroll));
            environmentCanvas.GetComponent<Canvas>().worldCamera = environmentCamera;
            GameObject scrollView = Engine.Place("ScrollView", environmentCanvas.transform, typeof(SproingyScrollRect));
            SproingyScrollRect scrollRect = scrollView.GetComponent<SproingyScrollRect>();
            Transform content = Rename(scrollRect.content, "Content");

            CameraScroll cameraScroll = environmentCanvas.GetComponent<CameraScroll>();
            DestroyFilled(cameraScroll, "m_camera");
            DestroyFilled(cameraScroll, "m_scrollRect");
            Set(cameraScroll, "m_camera", environmentCamera);
            Set(cameraScroll, "m_scrollRect", scrollRect);
            // The camera's travel: from the top floor down to the last room
            Set(cameraScroll, "m_minOffset", 0f);
            Set(cameraScroll, "m_maxOffset", 7 * RoomSpacing);
            Set(cameraScroll, "m_distanceOffset", 0f);

            GameObject dungeon = Engine.Place("Dungeon", content, typeof(EnvironmentManager), typeof(EnvironmentConstructor));
            EnvironmentManager environmentManager = dungeon.GetComponent<EnvironmentManager>();
            DailyScenes.SetUpPresent(Rename(Get<EnvironmentPresent>(environmentManager, "m_environmentPresent"), "Present"));
            Rename(Get<Component>(environmentManager, "m_environmentRaidManager"), "RaidManager").transform.SetParent(world.transform, false);
            Rename(Get<Component>(environmentManager, "m_topEnvironmentFloor"), "TopFloor");
            Rename(Get<Component>(environmentManager, "m_raiderUIManager"), "RaiderUI");
            Rename(Get<Component>(environmentManager, "m_environmentSound"), "EnvironmentSound");
            SetUpRaidLocators(Get<RaidLocators>(Get<EnvironmentRaidManager>(environmentManager, "m_environmentRaidManager"), "m_raidLocators"));

            // The location's unlock panel, shown by EnvironmentUI while the location being looked at is locked
            EnvironmentUI environmentUI = Rename(Get<EnvironmentUI>(environmentManager, "m_ui"), "EnvironmentUI");
            EnvironmentUnlockableUI unlockable = Rename(Get<EnvironmentUnlockableUI>(environmentUI, "m_unlockableUI"), "UnlockPanel");
            Rename(Get<Text>(unlockable, "m_unlockAccessText"), "UnlockText");
            Rename(Get<Text>(unlockable, "m_flavourText"), "LocationDescription");
            Button(Rename(Get<DKCButton>(unlockable, "m_purchaseDKCButton"), "UnlockButton"), "UnlockPrice");
            unlockable.gameObject.SetActive(false);

            // The timer to the next audit, over the top floor
            RaidTimerButton raidTimer = Rename(Get<RaidTimerButton>(environmentManager, "m_raidTimerButton"), "RaidTimer");
            GameObject timerContent = Rename(Get<GameObject>(raidTimer, "m_content"), "Content");
            Text timerText = Rename(Get<Text>(raidTimer, "m_timerText"), "RaidTimerText");
            timerText.transform.SetParent(timerContent.transform, false);
            timerContent.SetActive(false);

            EnvironmentConstructor constructor = dungeon.GetComponent<EnvironmentConstructor>();
            Rename(Get<Component>(constructor, "m_roomParent"), "Rooms");
            Rename(Get<Transform>(constructor, "m_roomLocatorsParent"), "RoomLocators").SetParent(world.transform, false);
            Rename(Get<Transform>(constructor, "m_topEnvironmentParent"), "TopEnvironment");
            DestroyFilled(constructor, "m_camera");
            Set(constructor, "m_camera", environmentCamera);
            Set(constructor, "m_data", BuildEnvironmentData());
        }

        // The room prefabs and the look of each location and room, as the EnvironmentConstructor's inspector holds them
        private static EnvironmentData BuildEnvironmentData()
        {
            var data = new EnvironmentData
            {
                BaseRoomTemplate = BuildBaseRoom(),
                PurchasedTemplate = BuildPurchasedState(),
                UnPurchasedTemplate = BuildUnpurchasedState(),
                RaidLocatorsTemplate = BuildRaidLocatorsTemplate(),
                RoomSeperatorTemplate = Engine.CreatePrefab("RoomSeparator", typeof(Image)),
                RoomDarkenatorTemplate = Engine.CreatePrefab("RoomDarkenator", typeof(EnvironmentDarkenator), typeof(Image)),
                RoomSpacing = RoomSpacing,
                RoomSortOffset = 1000,
                DividerStartY = 275f
            };

            string[] locations = { "Dungeon", "Caverns" };
            data.Locations = new LocationData[locations.Length];
            for (int i = 0; i < locations.Length; i++)
            {
                GameObject top = Engine.CreatePrefab("TopEnvironment_" + locations[i]);
                Engine.AddChild(top, "Entrance", typeof(Image));
                data.Locations[i] = new LocationData
                {
                    TopEnvironmentTemplate = top,
                    RoomSeperatorImage = new Sprite { name = "Separator_" + locations[i] },
                    LocationTint = Color.white
                };
            }

            const int roomsPerLocation = 8;
            data.Rooms = new RoomData[roomsPerLocation];
            for (int i = 0; i < roomsPerLocation; i++)
            {
                // The room's 3D content: its animated goblins and the room's ambient sound
                GameObject room3D = Engine.CreatePrefab("Room3D_" + i, typeof(Animator), typeof(AudioProducer));
                Engine.AddChild(room3D, "Floor", typeof(Image));
                data.Rooms[i] = new RoomData
                {
                    RoomTemplate = room3D,
                    FacadeTemplate = Engine.CreatePrefab("Facade_" + i, typeof(Image)),
                    LocationColorOverrides = new Color[0]
                };
            }
            return data;
        }

        // The room every room is made from: a canvas with the RoomUI, its 2D part (the room's UI parent, the PVP reward
        // animation and the tap area) and its 3D part, which the constructor fills.
        private static GameObject BuildBaseRoom()
        {
            GameObject room = Engine.CreatePrefab("Room", typeof(Canvas), typeof(RoomUI));
            RoomUI roomUI = room.GetComponent<RoomUI>();
            Rename(Get<Component>(roomUI, "m_NUFTarget"), "NUFTarget");
            Rename(Get<Component>(roomUI, "m_NUFBiggerTarget"), "NUFBiggerTarget");
            Rename(Get<Component>(roomUI, "m_animator"), "RoomAnimator");

            GameObject twoD = Engine.AddChild(room, "2D");
            Engine.AddChild(twoD, "RoomUI");
            Engine.AddChild(twoD, "PVPReward", typeof(Animator));
            Engine.AddChild(twoD, "RoomHitArea", typeof(HitArea));
            Engine.AddChild(room, "3D");
            return room;
        }

        private static GameObject BuildPurchasedState()
        {
            GameObject prefab = Engine.CreatePrefab("Purchased", typeof(RoomUIPurchasedState));
            RoomUIPurchasedState state = prefab.GetComponent<RoomUIPurchasedState>();
            SetUpStateCommon(state);

            // Gold per cycle and the time to the next one
            RoomUITimer timer = Rename(Get<RoomUITimer>(state, "m_timerUI"), "Timer");
            Rename(Get<Text>(timer, "m_goldOutput"), "GoldOutput");
            Rename(Get<Text>(timer, "m_timer"), "TimeRemaining");
            Rename(Get<Image>(timer, "m_timerSlider"), "TimerBar");
            Rename(Get<GameObject>(timer, "m_timerSuperSpeed"), "SuperSpeed").SetActive(false);

            // The room's count and its rarity stars
            RoomUIInfo info = Rename(Get<RoomUIInfo>(state, "m_roomInfoUI"), "Info");
            GameObject infoContent = Rename(Get<GameObject>(info, "m_contentParent"), "Content");
            GameObject levelGroup = Rename(Get<GameObject>(info, "m_levelGroup"), "Level");
            levelGroup.transform.SetParent(infoContent.transform, false);
            Text count = Rename(Get<Text>(info, "m_count"), "Count");
            count.transform.SetParent(levelGroup.transform, false);
            Image countBar = Rename(Get<Image>(info, "m_countSlider"), "CountBar");
            countBar.transform.SetParent(levelGroup.transform, false);
            var pips = new RoomUIInfo.Pip[3];
            for (int i = 0; i < pips.Length; i++)
            {
                GameObject pip = Engine.AddChild(levelGroup, "Pip" + i, typeof(Image));
                GameObject top = Engine.AddChild(pip, "Top", typeof(Image));
                // The lit star's art; a label here, so that show lists the room's stars
                Label(top, "Star").text = "*";
                pips[i] = new RoomUIInfo.Pip();
                Set(pips[i], "m_top", top);
            }
            Set(info, "m_pips", pips);

            SetUpDefenderStatus(Rename(Get<RoomUIDefenderStatus>(state, "m_defenderUI"), "Defender"));
            Rename(Get<GameObject>(state, "m_defenderSelectContainer"), "DefenderSelect");
            RoomUpgradeAnim upgradeAnim = Rename(Get<RoomUpgradeAnim>(state, "m_upgradeAnim"), "UpgradeAnim");
            Rename(Get<Component>(upgradeAnim, "m_animator"), "Animator");
            return prefab;
        }

        private static GameObject BuildUnpurchasedState()
        {
            GameObject prefab = Engine.CreatePrefab("UnPurchased", typeof(RoomUIUnpurchasedState));
            RoomUIUnpurchasedState state = prefab.GetComponent<RoomUIUnpurchasedState>();
            SetUpStateCommon(state);
            GameObject lockIcon = Rename(state.m_lockIcon, "LockIcon");
            lockIcon.AddComponent<Image>();
            return prefab;
        }

        // The room's name and its purchase button: price and how many rooms a press buys
        private static void SetUpStateCommon(RoomUIState state)
        {
            Rename(Get<Text>(state, "m_name"), "RoomName").transform.SetAsFirstSibling();
            GameObject container = Rename(Get<GameObject>(state, "m_purchaseButtonContainer"), "PurchaseButtonContainer");
            DKCButton button = Rename(Get<DKCButton>(state, "m_purchaseButton"), "PurchaseButton");
            button.transform.SetParent(container.transform, false);
            Button(button, "Price");
            Text upgradeCount = Engine.AddChild(button.gameObject, "UpgradeCount", typeof(Text), typeof(LocaliseText)).GetComponent<Text>();
            // No translation: the key is its own format ("x10")
            Set(upgradeCount.GetComponent<LocaliseText>(), "m_key", "x{0}");
            Set(state, "m_upgradeCountText", new[] { upgradeCount });
        }

        // The defender of a room: the assign button, the portrait with its spell, revive and trap recharge (hidden until needed)
        private static void SetUpDefenderStatus(RoomUIDefenderStatus status)
        {
            GameObject revive = Rename(Get<GameObject>(status, "m_reviveContainer"), "Revive");
            Rename(Get<Text>(status, "m_reviveTimeText"), "ReviveTime").transform.SetParent(revive.transform, false);
            DKCButton reviveButton = Rename(Get<DKCButton>(status, "m_reviveCostButton"), "ReviveButton");
            WiredButton.Wire(reviveButton.gameObject, status, "_PurchaseRevive");
            reviveButton.transform.SetParent(revive.transform, false);
            Button(reviveButton, "ReviveCost");
            revive.SetActive(false);

            GameObject selectContainer = Rename(Get<GameObject>(status, "m_defenderSelectButtonContainer"), "AssignDefender");
            Rename(Get<GameObject>(status, "m_defenderButtonPlusCTA"), "PlusCTA").transform.SetParent(selectContainer.transform, false);
            UnitScenes.Badge(selectContainer, typeof(MonsterCollectionBadging));

            GameObject portrait = Rename(Get<GameObject>(status, "m_portraitContainer"), "Portrait");
            Rename(Get<Component>(status, "m_openSelectionButton"), "OpenSelection").transform.SetParent(portrait.transform, false);
            Image portraitImage = Rename(Get<Image>(status, "m_portraitImage"), "PortraitImage");
            portraitImage.transform.SetParent(portrait.transform, false);
            Component localised = Get<Component>(status, "m_portraitImageLocalised");
            DestroyFilled(status, "m_portraitImageLocalised");
            Set(status, "m_portraitImageLocalised", portraitImage.gameObject.AddComponent(localised.GetType()));
            Rename(Get<Component>(status, "m_spellButton"), "SpellButton").transform.SetParent(portrait.transform, false);
            portrait.SetActive(false);

            GameObject trapCharges = Rename(Get<GameObject>(status, "m_trapChargesContainer"), "TrapCharges");
            Rename(Get<Text>(status, "m_trapChargesRestoreTimeText"), "RechargeTime").transform.SetParent(trapCharges.transform, false);
            DKCButton rechargeButton = Rename(Get<DKCButton>(status, "m_trapChargesCostButton"), "RechargeButton");
            WiredButton.Wire(rechargeButton.gameObject, status, "_PurchaseTrapRecharge");
            rechargeButton.transform.SetParent(trapCharges.transform, false);
            Button(rechargeButton, "RechargeCost");
            trapCharges.SetActive(false);
        }

        private static GameObject BuildRaidLocatorsTemplate()
        {
            GameObject prefab = Engine.CreatePrefab("RaidLocators", typeof(RaidLocators));
            SetUpRaidLocators(prefab.GetComponent<RaidLocators>());
            return prefab;
        }

        // A room's raid field: raiders walk in from the left end to the right end; the defender and the trap stand
        // near the right, the attackers' slots by range band to their left.
        private static void SetUpRaidLocators(RaidLocators locators)
        {
            GameObject go = locators.gameObject;
            Locator(locators, "m_startLocator", "Start", -250f);
            Locator(locators, "m_endLocator", "End", 250f);
            Locator(locators, "m_attackerLocator", "Attackers", 0f);
            Locator(locators, "m_defenderLocator", "Defender", 180f);
            Locator(locators, "m_trapLocator", "Trap", 60f);
            Set(locators, "m_meleeLocators", Slots(go, "Melee", 120f));
            Set(locators, "m_midrangeLocators", Slots(go, "Midrange", 0f));
            Set(locators, "m_rangedLocators", Slots(go, "Ranged", -120f));
        }

        private static void Locator(RaidLocators locators, string field, string name, float x)
        {
            Transform t = Rename(Get<Transform>(locators, field), name);
            t.localPosition = new Vector3(x, 0f, 0f);
        }

        private static List<Transform> Slots(GameObject parent, string band, float x)
        {
            var slots = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                Transform slot = Engine.AddChild(parent, band + i).transform;
                slot.localPosition = new Vector3(x - i * 30f, 0f, i * 5f);
                slots.Add(slot);
            }
            return slots;
        }

        #endregion

        #region User interface

        private static Canvas BuildUserInterface(Camera uiCamera)
        {
            GameObject ui = Engine.Place("UserInterface", null, typeof(Canvas), typeof(UserInterfaceManager));
            ui.GetComponent<Canvas>().worldCamera = uiCamera;
            ui.tag = "MainCanvas";
            UserInterfaceManager manager = ui.GetComponent<UserInterfaceManager>();

            SetUpTopBar(Rename(Get<TopBar>(manager, "m_topbar"), "TopBar"));

            BottomBar bottomBar = Rename(Get<BottomBar>(manager, "m_bottombar"), "BottomBar");
            GameObject bottomContent = Rename(Get<GameObject>(bottomBar, "m_content"), "Content");
            // Its buttons, each wired to its handler; the game hides those of the areas not yet open
            Rename(WiredButton.Wire(Get<GameObject>(bottomBar, "m_storeButton"), bottomBar, "OnStoreClicked"), "StoreButton").transform.SetParent(bottomContent.transform, false);
            Rename(WiredButton.Wire(Get<GameObject>(bottomBar, "m_pvpHubButton"), bottomBar, "OnPvPHubClicked"), "PvPHubButton").transform.SetParent(bottomContent.transform, false);
            WiredButton.Wire(Engine.AddChild(bottomContent, "PrestigeButton", typeof(Image)), bottomBar, "OnPrestigeClicked");
            DailyScenes.SetUpBottomBar(bottomBar, bottomContent);

            // The multi-buy toggle over the rooms: x1, x10, x50, MAX
            MultiplierButton multiBuy = Engine.Place("MultiBuyButton", ui.transform, typeof(MultiplierButton)).GetComponent<MultiplierButton>();
            Rename(Get<Text>(multiBuy, "m_multiplierText"), "MultiBuyText");
            Rename(Get<Component>(multiBuy, "m_hitArea"), "HitArea");
            Rename(Get<Image>(multiBuy, "m_background"), "Background");

            // The raid overlays: shown when a raid starts, hidden in the scene
            Component raidUI = Rename(Get<Component>(manager, "m_raidUI"), "PVPRaidUI");
            Set(raidUI, "m_emblems", PvPScenes.BlankSprites(5));
            Set(raidUI, "m_raiderQueue", PvPScenes.Slots<PVPMonsterPortrait>(raidUI.gameObject, "RaiderPortrait", 5));
            Set(raidUI, "m_spellCardQueue", PvPScenes.Slots<PVPSpellCardPortrait>(raidUI.gameObject, "SpellCardPortrait", 3));
            raidUI.gameObject.SetActive(false);
            Rename(Get<Component>(manager, "m_defenseSetupUI"), "PVPDefenseSetupUI").gameObject.SetActive(false);

            AutoTapBtn autoTap = Rename(Get<AutoTapBtn>(manager, "m_autoTapButton"), "AutoTapButton");
            Set(autoTap, "m_poisonTexts", new[] { Engine.AddChild(autoTap.gameObject, "PoisonCost", typeof(Text)).GetComponent<Text>() });
            Set(autoTap, "m_premiumTexts", new[] { Engine.AddChild(autoTap.gameObject, "GemCost", typeof(Text)).GetComponent<Text>() });
            autoTap.gameObject.SetActive(false);

            return ui.GetComponent<Canvas>();
        }

        private static void SetUpTopBar(TopBar topBar)
        {
            // The wallet: each currency's amount, the gold per second and the poison apart
            GameObject walletContainer = Rename(Get<GameObject>(topBar, "m_walletContainer"), "Wallet");
            GameObject poison = Rename(Get<GameObject>(topBar, "m_poisonCurrency"), "PoisonCurrency");
            poison.transform.SetParent(walletContainer.transform, false);
            GameObject watcherObject = Engine.AddChild(walletContainer, "WalletWatcher", typeof(WalletWatcher));
            WalletWatcher watcher = watcherObject.GetComponent<WalletWatcher>();
            CurrencyDisplay current = Rename(Get<CurrencyDisplay>(watcher, "m_currentDisplay"), "Currencies");
            Set(current, "m_currencyDisplays", new List<CurrencyDisplayEntry>
            {
                Entry(Currency.SoftCurrency, Label(current.gameObject, "SoftCurrencyText")),
                Entry(Currency.PremiumCurrency, Label(current.gameObject, "PremiumCurrencyText")),
                Entry(Currency.PrestigeCurrency, Label(current.gameObject, "PrestigeCurrencyText")),
                Entry(Currency.RaidKeyCurrency, Label(current.gameObject, "RaidKeyCurrencyText")),
                Entry(Currency.PoisonCurrency, Label(poison, "PoisonCurrencyText"))
            });
            CurrencyDisplay perSecond = Rename(Get<CurrencyDisplay>(watcher, "m_goldPerSecondDisplay"), "GoldPerSecond");
            Set(perSecond, "m_currencyDisplays", new List<CurrencyDisplayEntry>
            {
                Entry(Currency.SoftCurrency, Label(perSecond.gameObject, "GoldPerSecondText"))
            });

            SetUpSuperChargerDisplay(Rename(Get<IVIDisplay>(topBar, "m_superChargerDisplay"), "SuperCharger"));

            Rename(Get<GameObject>(topBar, "m_playGamesServicesButton"), "PlayGamesButton").SetActive(false);
            Rename(Get<GameObject>(topBar, "m_gameCenterButton"), "GameCenterButton").SetActive(false);
            SettingsScenes.SettingsButton(topBar, Rename(Get<GameObject>(topBar, "m_settingsButton"), "SettingsButton"));
            Rename(Get<GameObject>(topBar, "m_darkenator"), "Darkenator");
            Rename(Get<GameObject>(topBar, "m_limitedTimeOfferContainer"), "LimitedTimeOffers");
            StoreScenes.PlaceOfferIcons(Get<GameObject>(topBar, "m_limitedTimeOfferContainer"));

            CourierSpellDisplay courier = Rename(Get<CourierSpellDisplay>(topBar, "m_courierSpellDisplay"), "CourierSpell");
            GameObject courierContent = Rename(Get<GameObject>(courier, "m_contentContainer"), "Content");
            Rename(Get<Component>(courier, "m_spellText"), "SpellText").transform.SetParent(courierContent.transform, false);
            Rename(Get<Component>(courier, "m_animator"), "Animator");

            NavigationBar navigation = Rename(Get<NavigationBar>(topBar, "m_navigationBar"), "NavigationBar");
            Rename(Get<Text>(navigation, "m_environmentName"), "LocationName");
            GameObject unknown = Rename(Get<GameObject>(navigation, "m_navigationUnknownName"), "UnknownLocation");
            Engine.AddChild(unknown, "Label", typeof(Text)).GetComponent<Text>().text = "???";
            Rename(Get<Component>(navigation, "m_navigationLeftButton"), "LeftButton");
            Rename(Get<Component>(navigation, "m_navigationRightButton"), "RightButton");
            Rename(Get<GameObject>(navigation, "m_silverIcon"), "SilverTrophy").SetActive(false);
            Rename(Get<GameObject>(navigation, "m_goldIcon"), "GoldTrophy").SetActive(false);
            Rename(Get<GameObject>(navigation, "m_platinumIcon"), "PlatinumTrophy").SetActive(false);

            Rename(Get<Component>(topBar, "m_animator"), "Animator");
            Rename(Get<Text>(topBar, "m_currencyLostText"), "CurrencyLost");
            Rename(Get<Component>(topBar, "m_trophyEarnedDisplay"), "TrophyEarned");
            GameObject vignette = Rename(Get<GameObject>(topBar, "m_auditVignette"), "AuditVignette");
            vignette.AddComponent<Animator>();
        }

        // The super charger (wheel) button: one look per multiplier, each with its timer and multiplier texts
        private static void SetUpSuperChargerDisplay(IVIDisplay display)
        {
            Transform content = Rename(Get<Transform>(display, "m_content"), "Content");
            Rename(Get<Component>(display, "m_button"), "Button").transform.SetParent(content, false);
            Rename(Get<Component>(display, "m_multiplierAnimator"), "MultiplierAnimator");
            Rename(Get<Component>(display, "m_currencyTextAnimator"), "CurrencyTextAnimator");
            var states = new List<IVIDisplay.IVIDisplayState>();
            foreach (IVIDisplay.IVIState value in Enum.GetValues(typeof(IVIDisplay.IVIState)))
            {
                GameObject parent = Engine.AddChild(content.gameObject, "State" + value);
                states.Add(new IVIDisplay.IVIDisplayState
                {
                    State = value,
                    Parent = parent,
                    TimerText = Label(parent, "Timer"),
                    MultiplerText = Label(parent, "Multiplier")
                });
                // No look shows until the display picks the one for the multiplier (once the wheel is unlocked)
                parent.SetActive(false);
            }
            Set(display, "m_iviStates", states);
        }

        private static CurrencyDisplayEntry Entry(Currency currency, Text text)
        {
            var entry = new CurrencyDisplayEntry();
            Set(entry, "m_currencyType", currency);
            // Gold and prestige in two decimals with a suffix (1.50K); the counted currencies whole
            Set(entry, "m_precision", currency == Currency.SoftCurrency || currency == Currency.PrestigeCurrency ? 2 : 0);
            Set(entry, "m_suffixType", CurrencyDisplayEntry.SuffixMode.WithSuffix);
            Set(entry, "m_currencyText", text);
            return entry;
        }

        #endregion

        #region Helpers

        internal static Text Label(GameObject parent, string name)
        {
            return Engine.AddChild(parent, name, typeof(Text)).GetComponent<Text>();
        }

        // A button's label, where SetSpecifiedText writes the price or cost
        private static void Button(DKCButton button, string labelName)
        {
            Text label = Label(button.gameObject, labelName);
            Set(button, "m_specifiedTexts", new List<Text> { label });
        }

        internal static T Rename<T>(T obj, string name) where T : UnityEngine.Object
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.name = name;
            return obj;
        }

        // Removes the child object auto-fill made for a field the scene points elsewhere
        internal static void DestroyFilled(object target, string name)
        {
            UnityEngine.Object value = Get<UnityEngine.Object>(target, name);
            GameObject go = value as GameObject ?? (value as Component)?.gameObject;
            // A field that refers to the object holding it (or a parent) keeps that object
            for (Transform t = (target as Component)?.transform; t != null && go != null; t = t.parent)
            {
                go = t == go.transform ? null : go;
            }
            if (go != null)
            {
                go.transform.SetParent(null, false);
                UnityEngine.Object.DestroyImmediate(go);
            }
            Set(target, name, null);
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        internal static T Get<T>(object target, string name) where T : class
        {
            return Field(target.GetType(), name).GetValue(target) as T;
        }

        // Sets a serialized field as the scene file would.
        internal static void Set(object target, string name, object value)
        {
            Field(target.GetType(), name).SetValue(target, value);
        }

        #endregion
    }
}
