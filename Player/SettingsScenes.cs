// The Settings popup's scene, as its scene file holds it: the tab buttons (settings, inbox, the inbox one with its
// badge), the settings tab (version, ids, the option buttons, the music and sound sliders with their mute toggles)
// and the inbox tab (its list, the pinned message, the item template, "no messages"), the claim-all button the two
// tabs share; each label keyed for the localisation.
using System;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class SettingsScenes
    {
        // The boot scene's rate game trigger: the second location's purchase, its first and third time, opens the prompt
        public static void ConfigureManager(GameObject prefab)
        {
            RateGameTrigger rateGame = prefab.GetComponent<RateGameTrigger>();
            if (rateGame != null)
            {
                Set(rateGame, "m_environmentIndex", 1);
                Set(rateGame, "m_triggerPoints", new[] { 1, 3 });
            }
            if (prefab.GetComponent<MusicManager>() != null)
            {
                AudioScenes.ConfigureMusic(prefab.GetComponent<MusicManager>());
            }
        }

        // The boot scene's splash screen: the public service announcement that only the restrictions that ask for it show
        public static void PlaceSplash()
        {
            ChinesePsa psa = Engine.Place("Splash", null, typeof(Canvas), typeof(ChinesePsa)).GetComponent<ChinesePsa>();
            Text text = Rename(Get<Text>(psa, "m_text"), "PsaText");
            text.text = "抵制不良游戏，拒绝盗版游戏。注意自我保护，谨防受骗上当。适度游戏益脑，沉迷游戏伤身。合理安排时间，享受健康生活。";
            text.gameObject.SetActive(false);
        }

        // The scenes of this file, each by the popup class it holds
        public static void Build(GameObject root)
        {
            if (root.GetComponent<SettingsPopup>() != null)
            {
                BuildSettings(root.GetComponent<SettingsPopup>());
            }
            if (root.GetComponent<LanguageSelectionPopup>() != null)
            {
                BuildLanguageSelection(root.GetComponent<LanguageSelectionPopup>());
            }
            if (root.GetComponent<CreditsPopup>() != null)
            {
                BuildCredits(root.GetComponent<CreditsPopup>());
            }
        }

        // The language list: a row per language, made from the row template (its toggle, the chosen and other looks,
        // the language's name in its own language), in a vertical layout
        private static void BuildLanguageSelection(LanguageSelectionPopup popup)
        {
            RectTransform container = Rename(Get<RectTransform>(popup, "m_container"), "Languages");
            container.gameObject.AddComponent<VerticalLayoutGroup>();
            DestroyFilled(popup, "m_languageTemplate");
            GameObject row = Engine.CreatePrefab("LanguageRow", typeof(Button), typeof(LanguageToggle));
            LanguageToggle toggle = row.GetComponent<LanguageToggle>();
            Rename(Get<GameObject>(toggle, "m_activeState"), "Chosen");
            Rename(Get<GameObject>(toggle, "m_inactiveState"), "NotChosen");
            Set(toggle, "m_languageNames", new[] { Keyed(row, "LanguageName", null).GetComponent<LocaliseText>() });
            Set(popup, "m_languageTemplate", row);
        }

        // The credits list and its two entry templates, a title and a name
        private static void BuildCredits(CreditsPopup popup)
        {
            Rename(Get<Transform>(popup, "m_container"), "Credits");
            Rename(Get<Text>(Rename(Get<CreditsEntry>(popup, "m_titleTemplate"), "CreditsTitle"), "m_text"), "Title");
            Rename(Get<Text>(Rename(Get<CreditsEntry>(popup, "m_nameTemplate"), "CreditsName"), "m_text"), "Name");
        }

        private static void BuildSettings(SettingsPopup popup)
        {
            GameObject root = popup.gameObject;
            GameObject claimAll = Engine.AddChild(root, "ClaimAllButton", typeof(Button));
            Keyed(claimAll, "Label", "INBOX_CLAIM_ALL");
            claimAll.SetActive(false);

            SettingsTab settings = Engine.AddChild(root, "SettingsTab", typeof(SettingsTab)).GetComponent<SettingsTab>();
            BuildSettingsTab(settings, claimAll);
            InboxTab inbox = Engine.AddChild(root, "InboxTab", typeof(InboxTab)).GetComponent<InboxTab>();
            BuildInboxTab(inbox, claimAll.GetComponent<Button>());

            var tabs = new SettingsPopup.Tab[2];
            tabs[(int)SettingsPopup.TabType.Settings] = Tab(root, SettingsPopup.TabType.Settings, settings.gameObject, "SETTINGS_TAB_SETTINGS");
            tabs[(int)SettingsPopup.TabType.Inbox] = Tab(root, SettingsPopup.TabType.Inbox, inbox.gameObject, "SETTINGS_TAB_INBOX");
            Set(popup, "m_tabs", tabs);

            // The inbox tab's badge: the count of unseen messages
            DestroyFilled(popup, "m_inboxBadge");
            Set(popup, "m_inboxBadge", Badge(tabs[(int)SettingsPopup.TabType.Inbox].InactiveButton.transform.parent.gameObject, "InboxBadge", GameAreas.Inbox));
        }

        // The top bar's settings button: a tap (with its sound) opens the settings, its badge counts the unseen messages
        public static void SettingsButton(TopBar topBar, GameObject button)
        {
            AudioScenes.SoundingButton(button, "Tap", topBar, "OnSettingsClicked");
            Badge(button, "InboxBadge", GameAreas.Inbox);
        }

        // A badge that shows the game area's badge (the inbox's on the settings button and the inbox tab)
        public static GameObject Badge(GameObject parent, string name, GameAreas area)
        {
            GameObject badge = Engine.AddChild(parent, name, typeof(BadgeUI), typeof(GameAreaBadging));
            Set(badge.GetComponent<GameAreaBadging>(), "m_area", area);
            BadgeUI badgeUI = badge.GetComponent<BadgeUI>();
            foreach (string field in new[] { "m_exclaimBadge", "m_newBadge", "m_countBadge", "m_specialBadge" })
            {
                Get<Component>(badgeUI, field).gameObject.SetActive(false);
            }
            CountBadge count = Get<CountBadge>(badgeUI, "m_countBadge");
            Rename(Get<Text>(count, "m_text"), "BadgeCount");
            return badge;
        }

        private static SettingsPopup.Tab Tab(GameObject root, SettingsPopup.TabType type, GameObject content, string key)
        {
            GameObject header = Engine.AddChild(root, type + "TabButton");
            GameObject inactive = Engine.AddChild(header, "Inactive", typeof(Button));
            GameObject active = Engine.AddChild(header, "Active");
            Keyed(inactive, "Label", key);
            Keyed(active, "Label", key);
            return new SettingsPopup.Tab
            {
                Type = type,
                InactiveButton = inactive,
                ActiveButton = active,
                TabContent = content,
                PaperContent = Engine.AddChild(root, type + "Paper")
            };
        }

        private static void BuildSettingsTab(SettingsTab tab, GameObject claimAll)
        {
            GameObject go = tab.gameObject;
            Rename(Get<Text>(tab, "m_versionText"), "Version");
            Rename(Get<Text>(tab, "m_melrilorIdText"), "PlayerId");
            Rename(Get<Text>(tab, "m_networkText"), "Network");
            DestroyFilled(tab, "m_claimAllButton");
            Set(tab, "m_claimAllButton", claimAll);

            // The option buttons, each in its container
            Option(tab, "m_languageButtonContainer", "LanguageButton", "SETTINGS_LANGUAGE");
            Option(tab, "m_termsButtonContainer", "TermsButton", "SETTINGS_TERMS");
            Option(tab, "m_supportButtonContainer", "SupportButton", "SETTINGS_SUPPORT");
            Option(tab, "m_manageSubscriptionsButtonContainer", "ManageSubscriptionsButton", "SETTINGS_MANAGE_SUBSCRIPTIONS");
            Option(tab, "m_restorePurchasesButtonContainer", "RestorePurchasesButton", "SETTINGS_RESTORE_PURCHASES");
            Option(tab, "m_twitterButtonContainer", "TwitterButton", null);
            Option(tab, "m_facebookButtonContainer", "FacebookButton", null);
            Option(tab, "m_moreGamesButtonContainer", "MoreGamesButton", "SETTINGS_MORE_GAMES");
            Option(tab, "m_promoCodeButtonContainer", "PromoCodeButton", "SETTINGS_PROMO_CODE");
            GameObject facebook = Get<GameObject>(tab, "m_facebookButtonContainer");
            Get<GameObject>(tab, "m_facebookIcon").transform.SetParent(facebook.transform, false);
            GameObject spinner = Get<GameObject>(tab, "m_facebookSpinner");
            spinner.transform.SetParent(facebook.transform, false);
            spinner.SetActive(false);
            Keyed(AudioScenes.SoundingButton(go, "CreditsButton", tab, "OnCredits").gameObject, "Label", "SETTINGS_CREDITS");
            AudioScenes.SoundingButton(Get<GameObject>(tab, "m_languageButtonContainer"), "Tap", tab, "OnLanguage");

            AudioSlider(go, VolumeControl.Channel.Music, "SETTINGS_MUSIC");
            AudioSlider(go, VolumeControl.Channel.SFX, "SETTINGS_SOUND");
        }

        private static void Option(SettingsTab tab, string field, string name, string key)
        {
            GameObject container = Rename(Get<GameObject>(tab, field), name + "Container");
            GameObject button = Engine.AddChild(container, name, typeof(Button));
            if (key != null)
            {
                Keyed(button, "Label", key);
            }
        }

        // A volume slider and its mute toggle, wired to the channel's AudioSlider as in the scene
        private static void AudioSlider(GameObject parent, VolumeControl.Channel channel, string key)
        {
            AudioSlider audio = Engine.AddChild(parent, channel + "Volume", typeof(AudioSlider)).GetComponent<AudioSlider>();
            Set(audio, "m_audioType", channel);
            Keyed(audio.gameObject, "Label", key);
            Slider slider = Rename(Get<Slider>(audio, "m_volumeSlider"), channel + "Slider");
            Toggle mute = Rename(Get<Toggle>(audio, "m_muteToggle"), channel + "Mute");
            GameObject muteIcon = Rename(Get<GameObject>(audio, "m_muteIcon"), "MuteIcon");
            muteIcon.transform.SetParent(mute.transform, false);
            muteIcon.SetActive(false);
            slider.onValueChanged.AddListener(value => audio.OnSliderChanged());
            mute.onValueChanged.AddListener(isOn => audio.OnAudioMuteToggle());
        }

        private static void BuildInboxTab(InboxTab tab, Button claimAll)
        {
            DestroyFilled(tab, "m_claimAllButton");
            Set(tab, "m_claimAllButton", claimAll);
            Rename(Get<Transform>(tab, "m_inboxContainer"), "Messages");
            GameObject none = Rename(Get<GameObject>(tab, "m_noMessagesText"), "NoMessages");
            Keyed(none, "Text", "INBOX_NO_MESSAGES");
            Item(Rename(Get<InboxItem>(tab, "m_pinnedInboxMessage"), "PinnedMessage"));
            Item(Rename(Get<InboxItem>(tab, "m_inboxItemTemplate"), "InboxItem"));
        }

        // A message's look: title, text, timer, pinned badge, the collect and go buttons
        private static void Item(InboxItem item)
        {
            Rename(Get<Text>(item, "m_titleText"), "Title");
            Rename(Get<Text>(item, "m_bodyText"), "Body");
            GameObject timer = Rename(Get<GameObject>(item, "m_timerContainer"), "Timer");
            Rename(Get<Text>(item, "m_timerText"), "TimeLeft").transform.SetParent(timer.transform, false);
            Rename(Get<GameObject>(item, "m_pinnedBadge"), "PinnedBadge");
            GameObject collect = Rename(Get<GameObject>(item, "m_collectButton"), "CollectButton");
            WiredButton.Wire(collect, item, "CollectPressed").AddComponent<Button>();
            Keyed(collect, "Label", "INBOX_COLLECT");
            GameObject go = Rename(Get<GameObject>(item, "m_goButton"), "GoButton");
            WiredButton.Wire(go, item, "GoPressed").AddComponent<Button>();
            Keyed(go, "Label", "INBOX_GO");
        }

        // A label showing a key's text in the chosen language
        internal static Text Keyed(GameObject parent, string name, string key)
        {
            GameObject label = Engine.AddChild(parent, name, typeof(Text), typeof(LocaliseText));
            Set(label.GetComponent<LocaliseText>(), "m_key", key);
            return label.GetComponent<Text>();
        }
    }
}
