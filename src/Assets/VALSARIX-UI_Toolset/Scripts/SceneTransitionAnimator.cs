using UnityEngine;

/// <summary>
/// This is an example script which describes how to explicitly show or hide your scene
/// transition animations.
/// </summary>
public class SceneTransitionAnimator : MonoBehaviour {
	
	public void Start() {

		// Add listeners for when a new section should be triggered.
		SceneTransitionManager popupManager = ManagerCollection.Get<SceneTransitionManager>();
		// Subscribe before deactivating. The events still reach this object while it is inactive.
		popupManager.OnPreLoadSection += HandlePreLoadSection;
		popupManager.OnPostLoadSection += HandlePostLoadSection;

		// Hide the transition animation until a section starts loading.
		gameObject.SetActive (false);

	}

	public void OnDestroy() {

		// Remove listeners.
		SceneTransitionManager popupManager = ManagerCollection.Get<SceneTransitionManager>();
		// Without this, the manager would keep calling into a destroyed object.
		popupManager.OnPreLoadSection -= HandlePreLoadSection;
		popupManager.OnPostLoadSection -= HandlePostLoadSection;

	}

	public void HandlePreLoadSection() {
		// We show the transition animation.
		gameObject.SetActive(true);
	}

	public void HandlePostLoadSection() {
		// We hide the transition animation.
		gameObject.SetActive(false);
	}
}
