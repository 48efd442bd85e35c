// Stand-in for the PCubed client's UIModalMessageView: a modal message with one button, kept as an object with texts; nothing is drawn.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelriLor.PCubed
{
    public class UIModalMessageView : MonoBehaviour
    {
        public UnityEvent onButtonPress = new UnityEvent();

        public static UIModalMessageView ShowStore(string title, string body, string button)
        {
            var go = new GameObject("UIModalMessageView");
            // The SDK's dialog is its own overlay: it stays over every scene until its button is pressed
            DontDestroyOnLoad(go);
            // and is drawn over them, the tutorial's speech too
            go.AddComponent<Canvas>().sortingOrder = short.MaxValue;
            AddText(go, "Title", title);
            AddText(go, "Body", body);
            AddText(go, "Button", button);
            return go.AddComponent<UIModalMessageView>();
        }

        public void OnButtonPressed()
        {
            onButtonPress.Invoke();
        }

        public void Hide()
        {
            Destroy(gameObject);
        }

        private static void AddText(GameObject parent, string name, string text)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.AddComponent<Text>().text = text;
        }
    }
}
