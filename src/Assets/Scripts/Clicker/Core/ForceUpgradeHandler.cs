/*
 * Base service for the forced-upgrade flow; subclasses provide the dialog text and the store link.
 * Startup marks the service as starting and attaches the start-up component to the scene's
 * Initialisation object. ShowForceUpgradeDialog clears the server loading UI, then shows a store
 * dialog built from the registered handler.
 */
using UnityEngine;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using Clicker.Core;
using Clicker.UI;
using DKC.Online;

namespace MelriLor.PCubed.AppIntegration
{
	public abstract class ForceUpgradeHandler : Service
	{
		public abstract string Title { get; }

		public abstract string Body { get; }

		public abstract string Button { get; }

		public abstract string URL { get; }

		/// <summary>
		/// Reported by GetInitialState; it stays NotStarted until Startup runs.
		/// </summary>
		private ServiceState initialState = ServiceState.NotStarted;
		public override ServiceState GetInitialState()
		{
			return initialState;
		}

		public override void Startup()
		{
			initialState = ServiceState.Starting;
			GameObject init = GameObject.Find("Initialisation");
			// Without an Initialisation object, no start-up component is added and the state is
			// still set to Starting.
			if(init != null)
				{
				init.AddComponent(typeof(DKCForceUpgradeStartUp));
				}
		}

		protected override void UpdateService()
		{
		}

		/// <summary>
		/// Call to show the dialog when a user attempts to reconnect but finds an updated version of the client exists on the market
		/// </summary>
        public static void ShowForceUpgradeDialog() {
            // Turn off the server retry loading screen
            UIServerRequestIndicator indicator = ManagerCollection.Get<OnlineServiceManager>().CurrentContextUI;
            UIServerRequestDarkenator darkenator = ManagerCollection.Get<UIServerRequestDarkenator>();

            // The current context indicator is used without a null check, so one must exist. The
            // darkenator is optional and is faded only while active.
            indicator.StopLoading();
            if(darkenator != null && darkenator.isActiveAndEnabled)
                darkenator.FadeOut();

            var service = Core.App.Instance.Services.Get<ForceUpgradeHandler>();
            // Without a registered handler, only the loading UI is cleared and no dialog appears.
            if (service != null)
            {
                string title = service.Title;
                string body = service.Body;
                string button = service.Button;
                

                var dialog = UIModalMessageView.ShowStore(title, body, button);

                dialog.onButtonPress.AddListener(() =>
                {
                    // Open app store link
                   Application.OpenURL(service.URL);
					// URL is read from the captured handler when the button is pressed, not when
					// the dialog opens.
					dialog.Hide();
                });
            }
        }
	}
}
