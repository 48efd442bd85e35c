/*
 * Null-guarded helpers that show, hide or toggle the GameObject behind a component, switch Button
 * interaction, and set colour, sprite or text on UI elements. Each method checks its target first
 * and does nothing when it is null, so callers can pass an unassigned reference. The localised
 * variants pass a key to LocaliseTextExtensions.SetText, with or without parameters for
 * substitution.
 */
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Convenience methods for UI elements to help hide object on visibility.
/// In doing so you can pass null as the object and nothing will happen.
/// Allows you you to remove many Utilities.Instance.IsValid checks.
/// </summary>
public static class UIExtensions
{
    /// <summary>
    /// Activates the component's whole GameObject, so every other component and child on it changes
    /// too, not only this script. The null check also catches destroyed objects, because Unity
    /// overloads == for Object.
    /// </summary>
    public static void Show(this MonoBehaviour ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(true);
    }

    public static void Hide(this MonoBehaviour ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(false);
    }

    public static void SetVisible(this MonoBehaviour ui, bool visible)
    {
        if (ui != null)
            ui.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Flips activeSelf, the object's own flag, not activeInHierarchy: under an inactive parent the
    /// flag still changes, but the object stays hidden until the parent is shown.
    /// </summary>
    public static void ToggleVisible(this MonoBehaviour ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(!ui.gameObject.activeSelf);
    }

    public static void Show(this RectTransform ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(true);
    }

    public static void Hide(this RectTransform ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(false);
    }

    public static void SetVisible(this RectTransform ui, bool visible)
    {
        if (ui != null)
            ui.gameObject.SetActive(visible);
    }

    public static void ToggleVisible(this RectTransform ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(!ui.gameObject.activeSelf);
    }

    public static void Show(this Transform ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(true);
    }

    public static void Hide(this Transform ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(false);
    }

    public static void SetVisible(this Transform ui, bool visible)
    {
        if (ui != null)
            ui.gameObject.SetActive(visible);
    }

    public static void ToggleVisible(this Transform ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(!ui.gameObject.activeSelf);
    }

    /// <summary>
    /// Switches the camera's GameObject, not the Camera's enabled property, so anything else
    /// attached to that object changes with it.
    /// </summary>
    public static void Show(this Camera cam)
    {
        if (cam != null)
            cam.gameObject.SetActive(true);
    }

    public static void Hide(this Camera cam)
    {
        if (cam != null)
            cam.gameObject.SetActive(false);
    }

    public static void SetVisible(this Camera cam, bool visible)
    {
        if (cam != null)
            cam.gameObject.SetActive(visible);
    }

    public static void ToggleVisible(this Camera cam)
    {
        if (cam != null)
            cam.gameObject.SetActive(!cam.gameObject.activeSelf);
    }

    public static void Show(this CanvasRenderer ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(true);
    }

    public static void Hide(this CanvasRenderer ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(false);
    }

    public static void SetVisible(this CanvasRenderer ui, bool visible)
    {
        if (ui != null)
            ui.gameObject.SetActive(visible);
    }

    public static void ToggleVisible(this CanvasRenderer ui)
    {
        if (ui != null)
            ui.gameObject.SetActive(!ui.gameObject.activeSelf);
    }

    /// <summary>
    /// The GameObject overloads act on the object directly; the component overloads above make the
    /// same call through .gameObject.
    /// </summary>
    public static void Show(this GameObject obj)
    {
        if (obj != null)
            obj.SetActive(true);
    }

    public static void Hide(this GameObject obj)
    {
        if (obj != null)
            obj.SetActive(false);
    }

    public static void SetVisible(this GameObject obj, bool visible)
    {
        if (obj != null)
            obj.SetActive(visible);
    }

    public static void ToggleVisible(this GameObject obj)
    {
        if (obj != null)
            obj.SetActive(!obj.activeSelf);
    }

    /// <summary>
    /// The Button overloads change interactable only; the button stays visible.
    /// </summary>
    public static void DisableInput(this Button button)
    {
        if (button != null)
            button.interactable = false;
    }

    public static void EnableInput(this Button button)
    {
        if (button != null)
            button.interactable = true;
    }

    /// <summary>
    /// A null button reports false, the same answer as a disabled one, so callers cannot tell the
    /// two apart.
    /// </summary>
    public static bool IsInputActive(this Button button)
    {
        if (button != null)
            return button.interactable;

        return false;
    }

    public static void SetInputEnabled(this Button button, bool enable)
    {
        if (button != null)
            button.interactable = enable;
    }

    public static void SetColor(this Graphic graphic, Color color)
    {
        if (graphic != null)
            graphic.color = color;
    }

    public static void SetImage(this Image image, Sprite sprite)
    {
        if (image != null)
            image.sprite = sprite;
    }

    /// <summary>
    /// Assigns the value verbatim. A call with a single string binds to this overload, not the
    /// params one, so braces such as {0} are left as written.
    /// </summary>
    public static void SetText(this Text text, string value)
    {
        if (text != null)
            text.text = value;
    }

    public static void SetText(this InputField input, string value)
    {
        if (input != null)
            input.text = value;
    }

    /// <summary>
    /// string.Format throws FormatException when the value has a placeholder index beyond the
    /// parameters passed, for example "{1}" with one argument.
    /// </summary>
    public static void SetText(this Text text, string value, params object[] parameters)
    {
        if (text != null)
            text.text = string.Format(value, parameters);
    }

    public static void SetText(this MelriLor.UI.SmartText text, string value)
    {
        if (text != null)
            text.text = value;
    }

    public static void SetText(this MelriLor.UI.SmartText text, string value, params object[] parameters)
    {
        if (text != null)
            text.text = string.Format(value, parameters);
    }

    /// <summary>
    /// Treats the string as a key for LocaliseTextExtensions.SetText and passes an empty parameter
    /// array, so the lookup runs with no substitutions.
    /// </summary>
    public static void SetLocalisedText(this Text text, string key)
    {
        if (text != null)
            LocaliseTextExtensions.SetText(text, key, new object[0]);
    }

    public static void SetLocalisedText(this Text text, string key, params object[] parameters)
    {
        if (text != null)
            LocaliseTextExtensions.SetText(text, key, parameters);
    }

    public static void SetLocalisedText(this MelriLor.UI.SmartText text, string key)
    {
        if (text != null)
            LocaliseTextExtensions.SetText(text, key, new object[0]);
    }

    public static void SetLocalisedText(this MelriLor.UI.SmartText text, string key, params object[] parameters)
    {
        if (text != null)
            LocaliseTextExtensions.SetText(text, key, parameters);
    }

    /// <summary>
    /// Passes only parameters, with no key, to SetParams on the text.
    /// </summary>
    public static void SetLocalisedTextParams(this Text text, params object[] parameters)
    {
        if (text != null)
            text.SetParams(parameters);
    }

    public static void SetLocalisedTextParams(this MelriLor.UI.SmartText text, params object[] parameters)
    {
        if (text != null)
            text.SetParams(parameters);
    }
}
