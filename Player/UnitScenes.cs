// The scenes of defenders, traps and spells, as their scene files and prefabs hold them: the not-enough-gems popup
// (its texts and the button to the store).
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

        private static Text Localised(GameObject parent, string name, string key)
        {
            GameObject go = Engine.AddChild(parent, name, typeof(Text), typeof(LocaliseText));
            Set(go.GetComponent<LocaliseText>(), "m_key", key);
            return go.GetComponent<Text>();
        }
    }
}
