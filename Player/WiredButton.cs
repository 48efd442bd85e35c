// A button wired to a handler, as the scene file's click listener is: a tap on the button calls the handler. The
// Player's press of a wired handler goes through its button, so a hidden or disabled button takes no press. A button
// that covers the screen (the tutorial speech's tap-to-continue area) takes every tap while it is shown, but those on a
// canvas drawn over it.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class WiredButton : MonoBehaviour
    {
        [SerializeField]
        private Component m_target;

        [SerializeField]
        private string m_handler;

        [SerializeField]
        private bool m_coversScreen;

        // Why the button takes no tap now (hidden or disabled), or null when it takes one
        private string Refusal
        {
            get
            {
                if (!gameObject.activeInHierarchy)
                {
                    return "hidden";
                }
                bool disabled = GetComponents<Clickable>().Any(c => !c.enabled) || GetComponents<Selectable>().Any(s => !s.enabled || !s.interactable);
                return disabled ? "disabled" : null;
            }
        }

        /// <summary>Wires the button object's click to the handler of the target (a component of the same scene).</summary>
        public static GameObject Wire(GameObject button, Component target, string handler, bool coversScreen = false)
        {
            WiredButton wired = button.AddComponent<WiredButton>();
            wired.m_target = target;
            wired.m_handler = handler;
            wired.m_coversScreen = coversScreen;
            return button;
        }

        /// <summary>Why a tap meant for the target's handler does not reach it: a shown button that covers the screen over it; null when none does.</summary>
        public static string Covered(Component target, string handler)
        {
            WiredButton cover = Engine.FindAll<WiredButton>().FirstOrDefault(w => w.m_coversScreen && (w.m_target != target || w.m_handler != handler) && SortingOrder(w) >= SortingOrder(target));
            return cover == null ? null : "The screen is covered by " + cover.m_target.GetType().Name + "." + cover.m_handler + ": the tap does nothing\n";
        }

        // The sorting order of the canvas the object is drawn on: a higher one lies over a lower one
        private static int SortingOrder(Component drawn)
        {
            return drawn.GetComponentInParent<Canvas>()?.sortingOrder ?? 0;
        }

        /// <summary>
        /// Taps the button wired to the target's handler, which calls it with the arguments: null when a button took the
        /// tap, the reason when every button wired to it is hidden or disabled, empty when no button is wired to it.
        /// </summary>
        public static string Tap(Component target, MethodInfo handler, object[] args)
        {
            WiredButton[] wired = Engine.FindAll<WiredButton>(true).Where(w => w.m_target == target && w.m_handler == handler.Name).ToArray();
            WiredButton button = wired.FirstOrDefault(w => w.Refusal == null);
            if (button == null)
            {
                return wired.Length == 0 ? string.Empty : "The button of " + target.GetType().Name + "." + handler.Name + " is " + wired[0].Refusal + ": the tap does nothing\n";
            }
            // The button's own click event first (its sound, the tutorial waiting for it), then the wired handler
            button.GetComponent<Clickable>()?.Click();
            button.GetComponent<Button>()?.onClick.Invoke();
            handler.Invoke(target, args);
            return null;
        }
    }
}
