// The debug menu's scene (PopupType.Debug), as its scene file holds it: the menu popup with one page a debug screen,
// the first page shown; the raiding page's collapsable sections (PVP, daily rewards, each starting folded) and its
// raid stats; the start values of the fields and sliders the screens read as numbers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class DebugScenes
    {
        // The pages, in the order of the menu's tab buttons (DebugMenuPopup.ShowTab's index)
        private static readonly Type[] s_tabs =
        {
            typeof(DebugWalletScreen), typeof(DebugRaidingScreen), typeof(DebugDefendersScreen), typeof(DebugSpellCardsScreen),
            typeof(DebugChestsScreen), typeof(DebugDailyLoginScreen), typeof(DebugRelicsScreen)
        };

        public static void BuildMenu(DebugMenuPopup menu)
        {
            var tabs = new List<DebugMenuTab>();
            foreach (Type type in s_tabs)
            {
                GameObject page = Engine.AddChild(menu.gameObject, type.Name, type);
                page.SetActive(tabs.Count == 0);
                tabs.Add((DebugMenuTab)page.GetComponent(type));
            }
            Set(menu, "m_tabs", tabs);

            // Wallet: the amount slider (0-1000) times ten to the power of three times the exponent slider (0-10)
            var wallet = (DebugWalletScreen)tabs[0];
            Get<InputField>(wallet, "m_gpsInput").text = "3600";
            Get<InputField>(wallet, "m_setOfflineTimeInput").text = "0";
            foreach (string name in new[] { "m_amountSlider", "m_exponentSlider" })
            {
                Slider slider = Get<Slider>(wallet, name);
                slider.maxValue = name == "m_amountSlider" ? 1000f : 10f;
                slider.onValueChanged.AddListener(value => wallet.SliderValueChanged());
            }

            // Raiding: closes the menu it is on; location and sequence 0; the PVP and daily rewards sections
            var raiding = (DebugRaidingScreen)tabs[1];
            Set(raiding, "m_popup", menu);
            Get<InputField>(raiding, "m_locationIndexInput").text = "0";
            Get<InputField>(raiding, "m_sequenceIndexInput").text = "0";
            var sections = new List<DebugCollapsableButton>
            {
                Section(raiding.gameObject, "PVP", typeof(DebugPVPSection)),
                Section(raiding.gameObject, "DailyRewards", typeof(DebugDailyRewardsSection))
            };
            Set(raiding, "m_sections", sections);
            Inner<InputField>(sections[0], "m_contents", "m_xpAmountInput").text = "0";
            Inner<InputField>(sections[1], "m_contents", "m_dailyRewardDayInput").text = "1";
            Inner<InputField>(sections[1], "m_contents", "m_dailyRewardTierInput").text = "1";
            Engine.AddChild(raiding.gameObject, "RaidStats", typeof(DebugRaidStats));
        }

        // A folded section of a debug page and the button that unfolds it
        private static DebugCollapsableButton Section(GameObject page, string name, Type sectionType)
        {
            var button = Engine.AddChild(page, name + "Button", typeof(DebugCollapsableButton)).GetComponent<DebugCollapsableButton>();
            GameObject section = Engine.AddChild(page, name + "Section", sectionType);
            section.SetActive(false);
            Set(button, "m_buttonName", name);
            DestroyFilled(button, "m_contents");
            Set(button, "m_contents", section.GetComponent(sectionType));
            return button;
        }

        private static T Inner<T>(object target, string holder, string name) where T : class
        {
            return GameScene.Get<T>(GameScene.Get<object>(target, holder), name);
        }
    }
}
