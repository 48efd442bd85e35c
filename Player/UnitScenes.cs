// The scenes of defenders, traps and spells, as their scene files and prefabs hold them: the not-enough-gems popup
// (its texts and the button to the store) and the collection badges (new units, units ready to level).
using System;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class UnitScenes
    {
        // The popup's title, its message and the store button, each a text with its key
        public static void BuildNotEnoughGems(NotEnoughGemsPopup popup)
        {
            GameObject root = popup.gameObject;
            Localised(root, "Title", "NOT_ENOUGH_GEMS_TITLE");
            Localised(root, "Message", "NOT_ENOUGH_GEMS_MESSAGE");
            Button store = Engine.AddChild(root, "StoreButton", typeof(Image), typeof(Button)).GetComponent<Button>();
            store.onClick.AddListener(popup._Store);
            Localised(store.gameObject, "Label", "NOT_ENOUGH_GEMS_STORE");
            Button close = Engine.AddChild(root, "CloseButton", typeof(Image), typeof(Button)).GetComponent<Button>();
            close.onClick.AddListener(popup._Close);
        }

        // The defender picker: the badge of new traps on the traps tab
        public static void BuildDefenderSelect(DefenderSelection picker)
        {
            Badge(Get<GameObject>(picker, "m_trapInactiveTab"), typeof(TrapCollectionBadging));
        }

        // A badge on a button or tab: the BadgeUI with its four looks (the "!", "New!", the count and the special one),
        // each hidden until the badging component picks it, and the component that counts what it tells.
        public static void Badge(GameObject parent, Type badging)
        {
            GameObject go = Engine.AddChild(parent, badging.Name, typeof(BadgeUI), badging);
            BadgeUI badge = go.GetComponent<BadgeUI>();
            Look(Get<Badge>(badge, "m_exclaimBadge"), "ExclaimBadge", badging.Name).text = "!";
            Look(Get<Badge>(badge, "m_newBadge"), "NewBadge", badging.Name).text = "New!";
            Look(Get<Badge>(badge, "m_specialBadge"), "SpecialBadge", badging.Name).text = "!";
            CountBadge count = Get<CountBadge>(badge, "m_countBadge");
            Rename(count, "CountBadge").gameObject.SetActive(false);
            Rename(Get<Text>(count, "m_text"), badging.Name);
        }

        // A badge's art: a label named after what it counts, so that show prints the badge
        private static Text Look(Badge badge, string name, string label)
        {
            Rename(badge, name).gameObject.SetActive(false);
            return Label(badge.gameObject, label);
        }

        private static Text Localised(GameObject parent, string name, string key)
        {
            GameObject go = Engine.AddChild(parent, name, typeof(Text), typeof(LocaliseText));
            Set(go.GetComponent<LocaliseText>(), "m_key", key);
            return go.GetComponent<Text>();
        }
    }
}
