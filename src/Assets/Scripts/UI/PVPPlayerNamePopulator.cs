/*
 * Keeps a name label in step with the player's PvP alias. It refreshes on enable, when the name
 * entry popup closes and when the user service reports a change, and OnDisable removes the
 * subscriptions taken in OnEnable.
 */
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using UnityEngine;
using UnityEngine.UI;

public class PVPPlayerNamePopulator : MonoBehaviour
{
    [SerializeField]
    Text m_nameText;
	
    void OnEnable()
    {
        ManagerCollection.Get<SceneTransitionManager>().OnPopupClosed += OnPopupClosed;

        UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();
        RefreshName();

        userService.UserModified += UserChanged;
    }

    void OnDisable()
    {
        ManagerCollection.Get<SceneTransitionManager>().OnPopupClosed -= OnPopupClosed;

        UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();

        userService.UserModified -= UserChanged;
    }

    void OnPopupClosed(PopupType type)
    {
        if (type == PopupType.PVPNameEntry)
        {
            RefreshName();
        }
    }

    void UserChanged(User user) 
    {
        RefreshName();
    }

    /// <summary>
    /// Shows the server alias only when a name is stored locally, otherwise the localised default.
    /// If the service, the user or the alias is missing, the label keeps its old text.
    /// </summary>
    public void RefreshName()
    {
        UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();

        if (userService != null && userService.CurrentUser != null && userService.CurrentUser.Alias != null)
        {
            string storedAlias = (string)KeyValueStorage.GetValue("dkc.pvp.name", string.Empty);
            bool alreadyHasAlias = !string.IsNullOrEmpty(storedAlias);

            if (alreadyHasAlias)
            {
                m_nameText.text = userService.CurrentUser.Alias;
            }
            else
            {
                m_nameText.text = Singleton<Localisation>.Instance.Translate("NAME_MANAGER");
            }
        }
    }

    public void OnNameClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.PVPNameEntry);
    }
}
