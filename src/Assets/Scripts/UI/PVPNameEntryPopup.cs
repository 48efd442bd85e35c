/*
 * Lets the player choose a PvP alias. The field shows the server alias only if a name is already
 * stored locally, and each typed character is filtered. Confirming or ending the edit sends the
 * trimmed, upper-cased alias to the user service, and only a successful change is saved locally
 * and closes the popup. Without a stored name the close button is hidden, so a first visit must
 * end in a successful change.
 */
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PVPNameEntryPopup : Popup
{
    #region Unity Lifecycle

    [SerializeField]
    UnityEngine.UI.Button m_confimButton;

    [SerializeField]
    GameObject m_closeButton;

    [SerializeField]
    GameObject m_nameSpinner;

    [SerializeField]
    UnityEngine.UI.InputField m_nameInput;

    bool m_hasName;

    public void Start()
    {
        ShowCurrentName();
        m_nameInput.ActivateInputField();
        m_nameInput.characterLimit = 16;
        m_nameInput.onValidateInput += ValidateInput;

        // A locally stored name is what marks the player as already having an alias.
        m_hasName = !string.IsNullOrEmpty((string)KeyValueStorage.GetValue("dkc.pvp.name", string.Empty));

        if (!m_hasName)
        {
            m_closeButton.SetActive(false);
        }
    }

    public void OnDestroyed()
    {
    }

    #endregion

	public void OnConfirm()
    {
        StartCoroutine(ChangeAliasCoroutine(m_nameInput.text));
    }

    public void OnClose()
    {
        _Close();
    }

    public void HandleEndEdit(string newValue)
    {
        StartCoroutine(ChangeAliasCoroutine(newValue));
    }

    /// <summary>
    /// Input is blocked and a spinner shown while the service call runs, and both are undone
    /// whether or not it succeeds. The alias saved locally is the one the service returns, and on
    /// failure the popup stays open.
    /// </summary>
    public IEnumerator ChangeAliasCoroutine(string newAlias)
    {
        if (newAlias == null)
        {
            yield break;
        }

        ManagerCollection.Get<InputManager>().DisableSystem(InputBlockFlags.NameEntryProcessing);

        newAlias = newAlias.Trim();
        newAlias = newAlias.ToUpper();

        UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();
        var operation = userService.ChangeCurrentUserAlias(newAlias);

        m_nameSpinner.Show();

        yield return StartCoroutine(operation.Wait());

        m_nameSpinner.Hide();

        ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.NameEntryProcessing);

        if (operation.IsSuccessful) 
        {
            KeyValueStorage.SetValue("dkc.pvp.name", userService.CurrentUser.Alias);

            _Close();
        }
    }

    void ShowCurrentName()
    {
        m_nameInput.text = string.Empty;

        UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();

        if (userService != null && userService.CurrentUser != null && userService.CurrentUser.Alias != null)
        {
            string storedAlias = (string)KeyValueStorage.GetValue("dkc.pvp.name", string.Empty);
            bool alreadyHasAlias = !string.IsNullOrEmpty(storedAlias);

            if (alreadyHasAlias)
            {
                m_nameInput.text = userService.CurrentUser.Alias;
            }
            else
            {
                m_nameInput.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Returning '\0' rejects the character. Letters, digits and ! - _ ' are allowed. A space is
    /// allowed only when the character at the clamped index is not a space: typing a space after
    /// "AB " checks input[2], which is a space, so the new one is rejected.
    /// </summary>
    char ValidateInput(string input, int newCharIndex, char newChar)
    {
        char ret = newChar;

        char prevChar = input.Length > 0 ? input[Mathf.Clamp(newCharIndex, 0, input.Length - 1)] : ' ';

        if (!char.IsLetterOrDigit(newChar)       &&
            newChar != '!'                       &&
            newChar != '-'                       &&
            newChar != '_'                       &&
            newChar != '\''                      &&
            (newChar != ' ' || prevChar == ' '))
        {
            ret = '\0';
        }

        return ret;
    }
}
