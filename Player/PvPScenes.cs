// The PvP scenes, as their scene files hold them: the hub popup with its pages (main, offline, attacker picker,
// banned, no event, server down) and its tabs (raiding, leaderboard, pay grades), each starting hidden, the raiding
// tab showing the player's rank and name; the matchmaking, name entry and defence results popups.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Player.GameScene;

namespace Player
{
    public static class PvPScenes
    {
        private const int RaiderSlots = 5;
        private const int SpellCardSlots = 3;
        private const int LevelEmblems = 5;

        public static void BuildHub(PVPHubPopupNew hub)
        {
            GameObject root = hub.gameObject;
            var pages = new List<PVPHubPopupNew.Page>();
            foreach (PVPHubPopupNew.PageType type in Enum.GetValues(typeof(PVPHubPopupNew.PageType)))
            {
                if (type != PVPHubPopupNew.PageType.Invalid)
                {
                    pages.Add(new PVPHubPopupNew.Page { Type = type, Content = Content(root, type + "Page", typeof(PVPTabContent)) });
                }
            }
            Set(hub, "m_pages", pages);

            var tabs = new List<PVPHubPopupNew.Tab>
            {
                Tab(root, PVPHubPopupNew.TabType.Raiding, typeof(PVPHubRaidingTab)),
                Tab(root, PVPHubPopupNew.TabType.Leaderboard, typeof(PVPHubLeaderboardTab)),
                Tab(root, PVPHubPopupNew.TabType.PayGrades, typeof(PVPHubPayGradesTab))
            };
            Set(hub, "m_tabs", tabs);

            // A pay grade row: each daily reward currency's amount inside its container, and the final chest's collectables by rarity
            PrizeTierPopulator prizeTier = Get<PrizeTierPopulator>(tabs[2].Content, "m_prizeTierTemplate");
            foreach (string currency in new[] { "m_softCurrenct", "m_premCurrenct", "m_keysCurrenct", "m_poisonCurrenct" })
            {
                Get<Component>(prizeTier, currency + "Text").transform.SetParent(Get<GameObject>(prizeTier, currency + "Container").transform, false);
            }
            var rarities = new List<MonsterChestRarity>();
            foreach (Rarity rarity in new[] { Rarity.Common, Rarity.Rare, Rarity.Epic })
            {
                MonsterChestRarity row = Engine.AddChild(prizeTier.gameObject, rarity + "Count", typeof(MonsterChestRarity)).GetComponent<MonsterChestRarity>();
                Set(row, "m_rarity", rarity);
                Rename(Get<Component>(row, "m_countText"), rarity + "CountText");
                rarities.Add(row);
            }
            Set(prizeTier, "m_rarities", rarities.ToArray());

            // The attacker picker page holds the raider picker that the raiding tab hands the picked monsters from
            PVPTabContent pickerPage = pages.Find(p => p.Type == PVPHubPopupNew.PageType.AttackerPicker).Content;
            Transform pickerContainer = Get<Transform>(pickerPage, "m_contentContainer");
            RaiderPicker picker = Engine.AddChild(pickerContainer.gameObject, "RaiderPicker", typeof(RaiderPicker)).GetComponent<RaiderPicker>();
            Set(picker, "m_slots", Slots<RaiderPickerSlot>(picker.gameObject, "RaiderSlot", RaiderSlots));
            Set(picker, "m_spellCardSlots", Slots<SpellCardPickerSlot>(picker.gameObject, "SpellCardSlot", SpellCardSlots));
            Set(picker, "m_tabs", new List<TabGroup> { TabGroup(picker.gameObject, TabState.Staff), TabGroup(picker.gameObject, TabState.Spells) });
            UnitScenes.Badge(picker.transform.Find("SpellsTab").gameObject, typeof(SpellCardCollectionBadging));
            PVPHubRaidingTab raidingTab = (PVPHubRaidingTab)tabs[0].Content;
            DestroyFilled(raidingTab, "m_attackerPicker");
            Set(raidingTab, "m_attackerPicker", picker);
            // The raiding tab's attack animation tells the tab when it has played, which opens the attacker picker
            OnDemandAnimator attackAnimator = Get<OnDemandAnimator>(raidingTab, "m_animator");
            DestroyFilled(attackAnimator, "m_animator");
            Set(attackAnimator, "m_animator", Animate(raidingTab.gameObject, "Attack"));
            // The defence buttons: the setup one, or the collect one while defence results wait
            WiredButton.Wire(Get<DKCButton>(raidingTab, "m_defenseSetupButton").gameObject, raidingTab, "_DefenceButtonClicked");
            WiredButton.Wire(Get<DKCButton>(raidingTab, "m_defenseCollectButton").gameObject, raidingTab, "_CollectDefenseResultsClicked");

            // The player's rank in the event and PvP name (tapping it opens the name entry) on the raiding tab
            Transform raidingContainer = Get<Transform>(raidingTab, "m_contentContainer");
            Engine.AddChild(raidingContainer.gameObject, "PlayerRank", typeof(PVPPlayerRankPopulator));
            Engine.AddChild(raidingContainer.gameObject, "PlayerName", typeof(PVPPlayerNamePopulator));
        }

        // The parts of the other PvP popups' scenes
        public static void Build(Popup popup)
        {
            switch (popup)
            {
                case PVPNameEntryPopup nameEntry:
                    BuildNameEntry(nameEntry);
                    break;
                case DefenseResultsPopup defenseResults:
                    BuildDefenseResults(defenseResults);
                    break;
                case TopEmployeeEventResultPopup eventResults:
                    BuildEventResults(eventResults);
                    break;
            }
        }

        // The event results popup: the results page (the top three and the player's row) and the payday page (the
        // player's row, the reward chest and the tier); its animator plays the pages, its close state tells the popup it has closed
        private static void BuildEventResults(TopEmployeeEventResultPopup popup)
        {
            Set(popup, "m_popAnimator", Animate(popup.gameObject, "Close"));
            GameObject results = Engine.AddChild(popup.gameObject, "ResultsPage");
            Set(popup, "m_resultsPageFields", new TopEmployeeEventResultPopup.ResultsPageFields
            {
                m_topEntry1 = Entry(results, "TopEntry1"), m_topEntry2 = Entry(results, "TopEntry2"), m_topEntry3 = Entry(results, "TopEntry3"), m_localEntry = Entry(results, "LocalEntry")
            });
            GameObject payday = Engine.AddChild(popup.gameObject, "PaydayPage");
            var chestName = Engine.AddChild(payday, "ChestNameText", typeof(UnityEngine.UI.Text), typeof(MelriLor.Localisation.LocaliseText)).GetComponent<MelriLor.Localisation.LocaliseText>();
            Set(chestName, "m_key", "PVP_TOURNAMENT_REWARD_CHEST");
            Set(popup, "m_paydayPageFields", new TopEmployeeEventResultPopup.PaydayPageFields
            {
                m_localEntry = Entry(payday, "PaydayEntry"), m_chestIcon = Engine.AddChild(payday, "ChestIcon", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>(),
                m_chestNameText = chestName, m_tierText = Engine.AddChild(payday, "TierText", typeof(UnityEngine.UI.Text), typeof(MelriLor.Localisation.LocaliseText)).GetComponent<MelriLor.Localisation.LocaliseText>()
            });
        }

        private static LeaderboardEntryPopulator Entry(GameObject page, string name)
        {
            return Engine.AddChild(page, name, typeof(LeaderboardEntryPopulator)).GetComponent<LeaderboardEntryPopulator>();
        }

        // The name entry popup: ending the edit of its name field submits the name
        private static void BuildNameEntry(PVPNameEntryPopup popup)
        {
            UnityEngine.UI.InputField input = Get<UnityEngine.UI.InputField>(popup, "m_nameInput");
            Get<UnityEngine.UI.InputField.SubmitEvent>(input, "m_OnEndEdit").AddListener(popup.HandleEndEdit);
        }

        // The defence results popup: each result row's player panels have their level emblems (blank art)
        private static void BuildDefenseResults(DefenseResultsPopup popup)
        {
            PVPResultPopulator row = Get<PVPResultPopulator>(popup, "m_resultTemplate");
            Set(Get<PVPResultPlayerPopulator>(row, "m_localPlayer"), "m_levelEmblems", BlankSprites(LevelEmblems));
            Set(Get<PVPResultPlayerPopulator>(row, "m_remotePlayer"), "m_levelEmblems", BlankSprites(LevelEmblems));
        }

        // The matchmaking popup: its player level emblems (blank art)
        public static void BuildMatchmaking(PVPMatchmakingPopup popup)
        {
            Set(popup, "m_levelEmblems", BlankSprites(LevelEmblems));
        }

        internal static Sprite[] BlankSprites(int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = new Sprite();
            }
            return sprites;
        }

        // An animator whose state tells the listeners on its object when it has played.
        private static Animator Animate(GameObject target, string state)
        {
            Animator animator = target.AddComponent<Animator>();
            Engine.AddStateBehaviour(animator, state, ScriptableObject.CreateInstance<AnimationStateCompleteBehaviour>());
            return animator;
        }

        private static PVPTabContent Content(GameObject root, string name, Type type)
        {
            var content = (PVPTabContent)Engine.AddChild(root, name, type).GetComponent(type);
            Transform container = Get<Transform>(content, "m_contentContainer");
            // What the page or tab shows lies in its container, shown and hidden with it
            for (int i = content.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = content.transform.GetChild(i);
                if (child != container)
                {
                    child.SetParent(container, false);
                }
            }
            container.gameObject.SetActive(false);
            return content;
        }

        private static PVPHubPopupNew.Tab Tab(GameObject root, PVPHubPopupNew.TabType type, Type contentType)
        {
            PVPTabContent content = Content(root, type + "Tab", contentType);
            GameObject header = Engine.AddChild(root, type + "Header");
            return new PVPHubPopupNew.Tab
            {
                Type = type,
                Content = content,
                Active = Engine.AddChild(header, "Active"),
                Inactive = Engine.AddChild(header, "Inactive")
            };
        }

        private static TabGroup TabGroup(GameObject parent, TabState state)
        {
            GameObject tab = Engine.AddChild(parent, state + "Tab");
            return new TabGroup { TabState = state, TabActive = Engine.AddChild(tab, "Active"), TabDisabled = Engine.AddChild(tab, "Disabled") };
        }

        // A row of slots (or portraits, or images) of one kind
        internal static T[] Slots<T>(GameObject parent, string name, int count) where T : Component
        {
            var slots = new T[count];
            for (int i = 0; i < count; i++)
            {
                slots[i] = Engine.AddChild(parent, name + i, typeof(T)).GetComponent<T>();
            }
            return slots;
        }
    }
}
