// The prestige scenes, as their scene files hold them: the prestige menu's animator on the popup, whose clips call
// the menu back (entry shown, scroll shown, prestige sequence played, conjure panel shown) when the state its bool or
// trigger enters has played, as the controller asset's animation events do; the conjured-relic popup's animator on
// the popup, telling it when its opening has played.
using UnityEngine;
using static Player.GameScene;

namespace Player
{
    public static class PrestigeScenes
    {
        public static void Build(Popup popup)
        {
            if (popup is PrestigeMenuScreen menu)
            {
                BuildPrestige(menu);
            }
            if (popup is ArtifactConjuredPopup conjured)
            {
                BuildConjured(conjured);
            }
        }

        private static void BuildPrestige(PrestigeMenuScreen menu)
        {
            DestroyFilled(menu, "m_prestigeAnimator");
            Animator animator = menu.gameObject.AddComponent<Animator>();
            Set(menu, "m_prestigeAnimator", animator);
            // The first prestige of a new player (FirstNUF) plays the story's own clips, which end on "NUFDefault"
            AnimationEvent(animator, "SceneShown", "EntryAnimationFinished", "NUFDefaultReached");
            AnimationEvent(animator, "PrestigeStart", "OnScrollShown", "OnScrollShown");
            AnimationEvent(animator, "PrestigeConfirm", "PrestigeSequenceAnimationFinished", "NUFDefaultReached");
            AnimationEvent(animator, "ConjurePopup", "OnConjureShown", "OnConjureShown");
            // The prestige button, which the menu disables while the prestige would bring nothing
            WiredButton.Wire(Get<DKCButton>(menu, "m_prestigeButton").gameObject, menu, "Prestige");
        }

        private static void BuildConjured(ArtifactConjuredPopup popup)
        {
            DestroyFilled(popup, "m_animator");
            Animator animator = popup.gameObject.AddComponent<Animator>();
            Set(popup, "m_animator", animator);
            Engine.AddStateBehaviour(animator, "NewConjure", ScriptableObject.CreateInstance<AnimationStateCompleteBehaviour>());
            // Its relic view shows the new relic; the prestige menu is in another scene
            DestroyFilled(Get<ArtifactItemView>(popup, "m_artifactView"), "m_prestigeMenu");
        }

        private static void AnimationEvent(Animator animator, string state, string method, string firstNufMethod)
        {
            var clipEvent = ScriptableObject.CreateInstance<AnimationEventBehaviour>();
            clipEvent.Method = method;
            clipEvent.FirstNufMethod = firstNufMethod;
            Engine.AddStateBehaviour(animator, state, clipEvent);
        }
    }

    // An animation event at the end of a state's clip: calls the method on the animator's object once the state has played.
    public class AnimationEventBehaviour : StateMachineBehaviour
    {
        public string Method;
        public string FirstNufMethod;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SendMessage(animator.GetBool("FirstNUF") ? FirstNufMethod : Method);
        }
    }
}
