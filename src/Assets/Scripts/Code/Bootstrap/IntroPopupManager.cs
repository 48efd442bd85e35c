using System.Collections;
using UnityEngine;

/// <summary>
/// Runs what greets the player once the game scene is up: the "welcome back" popup with the gold earned while away,
/// then the tutorial system.
/// </summary>
public class IntroPopupManager : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Shortest time away (seconds) for which the welcome back popup is shown")]
    private float m_minimumAwaySeconds = 60f;

    private bool m_started = false;

    public void OnGameStart()
    {
        if (m_started)
        {
            return;
        }
        m_started = true;
        StartCoroutine(IntroSequence());
    }

    private IEnumerator IntroSequence()
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();

        // Let the game scene settle
        yield return null;
        yield return new WaitUntil(() => !sceneManager.IsLoadInProgress);

        Profile.AwayEarnings awayEarnings = SingletonInstance<Profile>.Instance.LastAwayEarnings;
        if (awayEarnings.earnings > 0.0 && awayEarnings.timeAway >= m_minimumAwaySeconds)
        {
            yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.WelcomeBackMessage));

            WelcomeBackMessagePopup popup = sceneManager.GetCurrentPopup<WelcomeBackMessagePopup>();
            if (popup != null)
            {
                popup.Populate(awayEarnings);
                yield return popup.WaitForClose();
            }
        }

        ManagerCollection.Get<TutorialManager>().Activate();
    }
}
