using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A class that displays pre-release messaging, specifically for Chinese users as a requirement in China only
/// </summary>
public class ChinesePsa : MonoBehaviour
{
    //The text to display
    [SerializeField] Text m_text;

    //Whether we've been initialized. We have to wait until initialize is done before being able to use the Restrictions property
    bool m_isInitialised;

	/// <summary>
	/// Called every frame, initialised once the app has initialised
	/// </summary>
	void Update ()
	{
		// This branch runs at most once, and only while the app is at the
		// InitialisePlatformServices step, because the restrictions cannot be read before that.
		if (!m_isInitialised && App.CurrentLoadStep == App.LoadStep.InitialisePlatformServices)
		{
		    var restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
            //Turn on the text based on whether we need to show it for this user
            bool useChineseText = restrictionsManager.Restrictions.UseChineseSplashScreen;
		    m_text.gameObject.SetActive(useChineseText);
            m_isInitialised = true;
        }
		else if (App.CurrentLoadStep == App.LoadStep.LoadProfile)
		{
		    // This runs even if the first branch already ran, so the visibility is applied again
		    // for the login screen.
		    var restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
            bool useChineseText = restrictionsManager.Restrictions.UseChineseSplashScreen;
            m_text.gameObject.SetActive(useChineseText);

            // we want to show this on the login load screen too

		    m_isInitialised = true;
		    // Turning the component off stops Update for good, because nothing here enables it
		    // again.
		    enabled = false;
		}
	}

}
