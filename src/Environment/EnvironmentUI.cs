using Clicker.Core;
using UnityEngine;

/// <summary>
/// The environment's own UI: the panel to unlock the location being shown when it is still locked, moving between
/// locations, and the room defender picker.
/// </summary>
public class EnvironmentUI : MonoBehaviour
{
    [SerializeField]
    private EnvironmentUnlockableUI m_unlockableUI;

    private bool m_isRegistered = false;

    /// <summary>The state of the defender picker open on a room, Hidden when there is none.</summary>
    public DefenderSelection.DefenderState ActiveDefenderState
    {
        get
        {
            DefenderSelection selection = GetDefenderSelection();
            return selection != null ? selection.State : DefenderSelection.DefenderState.Hidden;
        }
    }

    public void Initialise()
    {
        if (!m_isRegistered)
        {
            SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged += Refresh;
            ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorGroupPurchased += OnLocationPurchased;
            m_isRegistered = true;
        }

        Refresh();
    }

    private void OnDestroy()
    {
        if (m_isRegistered)
        {
            if (SingletonInstance<EnvironmentManager>.Instance != null)
            {
                SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged -= Refresh;
            }
            if (CurrencyGeneratorManager.Instance != null)
            {
                CurrencyGeneratorManager.Instance.OnGeneratorGroupPurchased -= OnLocationPurchased;
            }
            m_isRegistered = false;
        }
    }

    /// <summary>Closes the defender picker if one is open.</summary>
    public void HideDefenderSelect()
    {
        DefenderSelection selection = GetDefenderSelection();
        if (selection != null && selection.IsSelecting())
        {
            selection.Close();
        }
    }

    #region Buttons

    /// <summary>Unlock button of the location panel.</summary>
    public void _OnUnlockLocation()
    {
        CurrencyGeneratorGroup group = EnvironmentManager.CurrencyGeneratorList;
        if (group != null && !group.IsPurchased && group.Purchase())
        {
            ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_BuyNewRoom);
        }
    }

    /// <summary>Navigation arrow: the next location (the first locked one is the last to visit), wrapping round.</summary>
    public void _OnNextLocation()
    {
        ChangeLocation(1);
    }

    /// <summary>Navigation arrow: the previous location, wrapping round.</summary>
    public void _OnPreviousLocation()
    {
        ChangeLocation(-1);
    }

    #endregion

    private void ChangeLocation(int step)
    {
        CurrencyGeneratorManager manager = ManagerCollection.Get<CurrencyGeneratorManager>();
        int visitable = Mathf.Min(manager.GeneratorGroupsUnlocked + 1, manager.MaxGeneratorGroups);
        if (visitable <= 1 || !EnvironmentManager.IsInOwnDungeon)
        {
            return;
        }

        int next = (EnvironmentManager.CurrentEnvironmentIndex + step + visitable) % visitable;
        SingletonInstance<EnvironmentManager>.Instance.ChangeEnvironment(next);
    }

    private void OnLocationPurchased(int index)
    {
        Refresh();
    }

    private void Refresh()
    {
        if (m_unlockableUI == null)
        {
            return;
        }

        CurrencyGeneratorGroup group = EnvironmentManager.CurrencyGeneratorList;
        bool locked = group != null && !group.IsPurchased && EnvironmentManager.IsInOwnDungeon;
        m_unlockableUI.gameObject.SetActive(locked);
        if (locked)
        {
            m_unlockableUI.SetGroup(group);
        }
    }

    private static DefenderSelection GetDefenderSelection()
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        return sceneManager != null ? sceneManager.CurrentPopup as DefenderSelection : null;
    }
}
