// The scenes of defenders, traps and spells, as their scene files and prefabs hold them: the not-enough-gems popup
// (its texts and the button to the store), a unit card's level-up button, the collection badges (new units, units
// ready to level), the spell visuals (one prefab a spell, set in the spell visual collection) and the spell cards'
// effect prefabs (files under Resources/Spells).
using System;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class UnitScenes
    {
        // How long a spell's visual plays
        private const float VisualSeconds = 1f;

        // The spell cards' effects, at the paths of the spell card visual database: each casts its card when triggered
        public static void AddSpellCardEffects()
        {
            SpellCardVisualDatabase visuals = Resources.Load<SpellCardVisualDatabase>("Data/SpellCardVisualDatabase");
            for (int i = 0; i < visuals.Count; i++)
            {
                ResourcesObject template = Get<ResourcesObject>(visuals[i], "m_effectTemplate");
                if (template.IsValid())
                {
                    GameObject prefab = Engine.CreatePrefab("SpellCardEffect_" + visuals[i].ID, typeof(SpellCardEffect));
                    Rename(Get<Animator>(prefab.GetComponent<SpellCardEffect>(), "m_animator"), "Animator");
                    Engine.AddResource(template.ResourcePath, prefab);
                }
            }
        }

        // Each spell's visual, as the collection's inspector points at them: it shows the spell's value (the damage, the
        // health healed) and plays for a second; its animation tells it when it is over, and it goes.
        public static void SetSpellVisuals(SpellVisualsManager manager)
        {
            SpellVisualCollection collection = Get<SpellVisualCollection>(manager, "m_spellVisualsData");
            for (int i = 0; i < collection.Count; i++)
            {
                foreach (SpellVisualTemplateData template in collection[i].Templates)
                {
                    GameObject prefab = Engine.CreatePrefab("SpellVisual_" + collection[i].ID, typeof(SimpleSpellVisual));
                    SimpleSpellVisual visual = prefab.GetComponent<SimpleSpellVisual>();
                    Rename(Get<Text>(visual, "m_valueText"), collection[i].ID);
                    Set(visual, "m_animatorTrigger", "Play");
                    Animator animator = Rename(Get<Animator>(visual, "m_animator"), "Animator");
                    Engine.AddStateBehaviour(animator, "Play", ScriptableObject.CreateInstance<SpellAnimationComplete>(), VisualSeconds);
                    Set(template, "m_template", visual);
                }
            }
        }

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

        // The card of a unit: its level-up button, shown while the unit can level
        public static void BuildCollectableInfo(CollectableInfoPopup popup)
        {
            GameObject levelUp = Rename(Get<GameObject>(popup, "m_levelUpButton"), "LevelUpButton");
            levelUp.AddComponent<Image>();
            WiredButton.Wire(levelUp, popup, "LevelUpPressed").AddComponent<Button>();
            Localised(levelUp, "Label", "LEVEL_UP_UNIT");
            levelUp.SetActive(false);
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
