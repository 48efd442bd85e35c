/*
 * Courier present whose reward is a delayed popup rather than currency. Tapping also plays its own
 * fall sound, and GiveReward skips the base payout, logs a conversion, marks the reward as given
 * and plays the IVI burst.
 */
using UnityEngine;
using System.Collections;

public class IVIPresent : CourierPresent
{
		[SerializeField] private float m_showIVIPopupDelay = 0.5f;

		public override void PresentTapped()
		{
				base.PresentTapped();

				m_boxSoundController.PlaySound (SFXAudioKey.Presents_Courier_ChestFall_IVI);
		}

		public override void GiveReward ()
		{
				CTAAnalyticGenerator.SendCourierEvent (CTAAnalyticGenerator.CountType.Conversion);
				StartCoroutine (ShowIVIPopup ());

				// This is set directly because base.GiveReward is not called; it keeps ShowCrate
				// from showing the crate again.
				m_rewardGiven = true;
				SetBoxState (BoxState.Bursting);
				m_burstAnimation.SetTrigger("IVI");
				HideCrate();
		}

		private IEnumerator ShowIVIPopup ()
		{
				yield return new WaitForSeconds (m_showIVIPopupDelay);

				ManagerCollection.Get<PresentManager> ().IVICourierTapped ();
		}
}
