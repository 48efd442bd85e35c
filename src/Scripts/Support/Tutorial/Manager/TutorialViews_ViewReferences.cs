/*
 * Holds the scene's popup, darkening overlay and finger. On Awake it hides all three and hands
 * itself to the tutorial manager's view controller, which cannot show anything before this runs.
 */
using UnityEngine;


public class TutorialViewReferences : MonoBehaviour
{
	[SerializeField]
	TutorialPopup m_popup;
	[SerializeField]
	TutorialDarkenator m_darkenator;
	[SerializeField]
	TutorialFinger m_finger;

	public TutorialPopup Popup => m_popup;
	public TutorialDarkenator Darkenator => m_darkenator;
	public TutorialFinger Finger => m_finger;

	void Awake()
	{
		m_popup.Hide();
		m_darkenator.gameObject.SetActive(false);
		m_finger.gameObject.SetActive(false);
		ManagerCollection.Get<TutorialManager>().ViewController.SetViews(this);
	}
}
