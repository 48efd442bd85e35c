using UnityEngine;
using System.Collections;

/// <summary>
/// Base class for any popup in the game. Is required to function with other UI components.
/// </summary>
public abstract class Popup : MonoBehaviour, IAnimationStateCompleteListener {

	/// <summary>
	/// Open is the first value, so a new popup counts as open before anything else runs.
	/// </summary>
	private enum State {
		Open,
		Closing,
		Closed
	}

	[SerializeField]
	protected Animator m_popAnimator;
	[SerializeField]
	protected string m_openTrigger = "Open";
	[SerializeField]
	private string m_closeTrigger = "Close";

	/// <summary>
	/// The current state of this popup.
	/// </summary>
	private State m_currentState;

	/// <summary>
	/// 	This popup's canvas.
	/// </summary>
	private Canvas m_canvas;

	/// <summary>
	/// The popup's canvas accessor.
	/// </summary>
	public Canvas PopupCanvas {
		get {
			return m_canvas;
		}
	}

	public bool IsOpen {
		get {
			return m_currentState == State.Open;
		}
	}

	/// <summary>
	/// Called as soon as the instance is created. Used for initialization of this popupt.
	/// </summary>
	protected virtual void Awake() {
		// This also searches this object itself, and gives null when no Canvas exists.
		m_canvas = GetComponentInChildren<Canvas>();
		if (m_popAnimator != null) {
			m_popAnimator.SetTrigger (m_openTrigger);
		}
	}

	/// <summary>
	/// Called when this popup is loaded in the section or popup manager.
	/// </summary>
	public virtual void OnPopupLoaded () {}

	/// <summary>
	/// Called when this popup is gaining focus in the section or popup manager.
	/// </summary>
	public virtual void OnPopupFocused () {}

	/// <summary>
	/// Called when this popup is unfocused from the section or popup manager.
	/// </summary>
	public virtual void OnPopupUnfocused () {}

	/// <summary>
	/// A coroutine to watch and hold open the current coroutine context until this popup is closed externally.
	/// </summary>
	/// <returns>The for close coroutine.</returns>
	public IEnumerator WaitForClose() {

		// If there is a pop animator, wait until it's done it's close animation
		// in a non-blocking manner.
		if (m_popAnimator != null) {
			yield return new WaitUntil (() => {
				// Unity reports a destroyed object as null, so the wait also ends if the popup is
				// destroyed before it reaches Closed.
				return this == null || m_currentState == State.Closed;
			});
		}
		// If there is no popup animator, wait until this popup is no longer open.
		else {
			// Without an animator, Close never sets Closing, so any state other than Open means
			// closed.
			yield return new WaitUntil(() => {
				return this == null || m_currentState != State.Open;
			});
		}
	}

	/// <summary>
	/// Accessor so that we can send this function in a UnityEvent through the inspector.
	/// </summary>
	public void _Close() {
		Close ();
	}

	/// <summary>
	/// Close this instance gracefully in a manner that will persist over frames.
	/// </summary>
	public virtual void Close () {
		SceneTransitionManager popupManager = ManagerCollection.Get<SceneTransitionManager> ();
		// Only the top popup or the current section may close. Any other caller only logs an
		// error.
		if (popupManager.CurrentPopup == this ||
			popupManager.CurrentSection == this) {
			// A second Close while already Closing falls through to CloseNow and skips the rest of
			// the animation.
			if (m_currentState == State.Open &&
				m_popAnimator != null) {
				// Close
				m_currentState = State.Closing;
				// Clears any open trigger still pending, so it cannot fire after the close
				// trigger.
				m_popAnimator.ResetTrigger (m_openTrigger);
				m_popAnimator.SetTrigger (m_closeTrigger);
			} else {
				CloseNow ();
			}
		} else {
			DKCLog.Error ("Something has gone wrong with the order of popups. {0} is at the top but {1} is expected.", ManagerCollection.Get<SceneTransitionManager> ().CurrentPopUpName, this.name);
		}
	}

	/// <summary>
	/// Close this instance immediately.
	/// </summary>
	public void CloseNow () {
		// Set before notifying the manager, so a later animation callback does not close again.
		m_currentState = State.Closed;
		SceneTransitionManager popupManager = ManagerCollection.Get<SceneTransitionManager> ();
		if (popupManager.CurrentSection == this) {
			popupManager.CloseSection();
		} else if (popupManager.CurrentPopup == this) {
			popupManager.PopPopup ();
		}
	}

	/// <summary>
	/// Gets called when the platform back button is pressed. If this function returns false, other popups
	/// higher up on the stack may be notified otherwise the event will be swallowed entirely.
	/// </summary>
	/// <returns><c>true</c>, if the platform back button was swalled by this popup, <c>false</c> otherwise.</returns>
	public virtual bool BackPressed() {
		return false;
	}

	/// <summary>
	/// Started whenever the popup animator finishes an animation set.
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="stateInfo">State info.</param>
	/// <param name="layerIndex">Layer index.</param>
	public virtual void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Finishing the open animation leaves the popup open.
		if(m_currentState == State.Closing) {
			CloseNow();
		}
	}

}
