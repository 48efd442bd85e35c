// The tutorial's views, as the TutorialManager prefab's view prefab holds them: the speech popup (its text, its bubbles,
// the tap-to-continue prompt and the area over the whole screen that takes its taps, the darkening behind it and its
// animator, whose intro and outro states tell the popup when they have played), the darkenator with its holes and the
// pointing finger, on a canvas.
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class TutorialScenes
    {
        private static readonly string[] s_popupStates =
        {
            "IntroWithCharacter", "IntroNoCharacter", "IntroBoss", "OutroWithCharacter", "OutroNoCharacter", "OutroBoss", "NewText"
        };

        public static void BuildViews(GameObject prefab)
        {
            TutorialManager manager = prefab.GetComponent<TutorialManager>();
            if (manager == null)
            {
                return;
            }
            TutorialViewReferences views = Get<TutorialViewReferences>(manager, "m_tutorialViewPrefab");
            // The tutorial is drawn over the game's screens and popups; only the SDK's own overlay lies over it
            views.gameObject.AddComponent<Canvas>().sortingOrder = short.MaxValue - 1;

            TutorialPopup popup = Rename(Get<TutorialPopup>(views, "m_popup"), "SpeechPopup");
            Set(popup, "m_textFields", new[] { Engine.AddChild(popup.gameObject, "SpeechText", typeof(SmartText)).GetComponent<SmartText>() });
            DestroyFilled(popup, "m_animator");
            Animator animator = popup.gameObject.AddComponent<Animator>();
            Set(popup, "m_animator", animator);
            foreach (string state in s_popupStates)
            {
                Engine.AddStateBehaviour(animator, state, ScriptableObject.CreateInstance<AnimationStateCompleteBehaviour>());
            }
            Rename(Get<Image>(popup, "m_darkenator"), "SpeechDarkening");
            WiredButton.Wire(Engine.AddChild(popup.gameObject, "TapToContinueArea", typeof(Button)), popup, nameof(TutorialPopup.OnInteraction), true);

            Rename(Get<TutorialDarkenator>(views, "m_darkenator"), "Darkenator");
            Rename(Get<TutorialFinger>(views, "m_finger"), "Finger");
        }
    }
}
