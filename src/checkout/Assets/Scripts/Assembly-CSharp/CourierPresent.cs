/*
 * Drives a courier present through tap, fall, reward and burst on top of BasePresent. A tap
 * detaches the box contents into the environment's box container and switches to Dropping.
 * UpdateTime then lowers the contents each frame toward the left floor height and calls GiveReward
 * once the drop time is used up. GiveReward pays soft and premium currency from the present's
 * RewardDefinition, triggers the matching burst animations and moves to Bursting. UpdateTime waits
 * for the burst animator to settle, then reparents the contents back and marks the box Finished,
 * and ResetPresent returns it to Idle.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core.Storage;
using Fabric;
using Clicker.Core;
using System.Diagnostics;

public class CourierPresent : BasePresent
{
		/// <summary>
		/// Box progress: ResetPresent sets Idle, a tap sets Dropping, a paid reward sets Bursting,
		/// and the settled burst animation sets Finished.
		/// </summary>
		public enum BoxState
		{
				Idle,
				Dropping,
				Bursting,
				Finished
		}

		[SerializeField] protected AudioProducer m_boxSoundController;
		[SerializeField] protected Animator m_boxAnimator;

		[SerializeField] protected Transform m_contents;
		[SerializeField] protected Transform m_courierBoxContents;
		[SerializeField] protected Transform m_courierBoxContainer;
		[SerializeField] protected SpriteRenderer[] m_courierBoxSprites;
		/// <summary>
		/// Seconds the box takes to fall from where it was tapped to the floor height; also the cap
		/// for m_droppingDelta.
		/// </summary>
		[SerializeField] protected float m_boxDropTime = 0.8f;
		[SerializeField] protected Animator m_burstAnimation;

		[SerializeField] protected Text m_softCurrencyText;
		[SerializeField] protected Text m_premiumCurrencyText;

		private Vector3 m_dropPosition;
		/// <summary>
		/// Seconds elapsed in the fall, clamped to m_boxDropTime and cleared by ResetPresent.
		/// </summary>
		private float m_droppingDelta;

		protected BoxState m_boxState;

		public override bool IsFinished
		{
				get
				{
						// A present that is still dropping or bursting is not reported finished,
						// even when the base class says it is.
						return base.IsFinished && (m_boxState == BoxState.Finished || m_boxState == BoxState.Idle);
				}
		}

		public BoxState CurrentBoxState
		{
				get { return m_boxState; }
		}

		public override void Initialize (PresentDefinition definition)
		{
				base.Initialize (definition);
		}

		public override void ResetPresent (double lifeSpan, int environmentIndex, bool startOnLeft)
		{ 
				base.ResetPresent (lifeSpan, environmentIndex, startOnLeft);
				// The same instance is reset for reuse, so a leftover value here would end the
				// next fall at once.
				m_droppingDelta = 0;

				SetBoxState (BoxState.Idle);
				m_boxSoundController.StopAllSounds();
		}

		public override void UpdateTime (double deltaTime)
		{
				base.UpdateTime (deltaTime);

				switch (m_boxState)
				{
				case BoxState.Dropping:
					// Once the full drop time has elapsed the reward is paid; until then the
					// contents move linearly toward the floor.
					if (m_droppingDelta >= m_boxDropTime)
						GiveReward ();
					else
					{
							m_droppingDelta = Mathf.Min ((float)(m_droppingDelta + deltaTime), m_boxDropTime);
							// Only the floor marker's height is used, always from the left marker;
							// x and z stay where the box was tapped.
							Vector3 floorLocation = EnvironmentManager.EnvironmentPresent.LeftFloorLocation.position;
							floorLocation = new Vector3 (m_dropPosition.x, floorLocation.y, m_dropPosition.z);
							// With a drop time of 0.8 and 0.4 seconds elapsed, the box sits
							// halfway between its start and the floor height.
							Vector3 newPos = m_dropPosition + ((floorLocation - m_dropPosition) * (m_droppingDelta / m_boxDropTime));
							m_courierBoxContents.position = newPos;
					}
					break;

				case BoxState.Bursting:
					// Waits until layer 0 of the burst animator reaches the named idle state, then
					// puts the contents back at the origin of their own container.
					if(m_burstAnimation.GetCurrentAnimatorStateInfo(0).IsName("CourierPresentBurstIdle"))
					{
							m_courierBoxContents.SetParent(m_courierBoxContainer, true);
							m_courierBoxContents.localPosition = Vector3.zero;
							SetBoxState (BoxState.Finished);
					}
					break;
				}
		}

		public override void PresentTapped()
		{
				// Taps are ignored while any popup or section is open.
				if (ManagerCollection.Get<SceneTransitionManager> ().CurrentPopupOrSectionType != PopupType.None)
						return;

				base.PresentTapped();

				StartEscaping();
				// Keeping the world position while reparenting lets the box fall from where it was
				// while the present itself escapes.
				m_courierBoxContents.SetParent(EnvironmentManager.EnvironmentPresent.PresentBoxContainer, true);

				m_animator.SetBool("Escaping", true);
				m_boxAnimator.SetBool("Tapped", true);
				// Read after reparenting; the world position is unchanged, so the fall starts
				// exactly at the tapped spot.
				m_dropPosition = m_courierBoxContents.position;

				SetBoxState (BoxState.Dropping);
		}

		public override void OnIsFinished ()
		{
				m_animator.SetBool("Escaping", false);
				m_boxAnimator.SetBool("Tapped", false);
		}

		public override void GiveReward ()
		{
				base.GiveReward ();

				// An unknown RewardID is reported to Crashlytics and nothing is paid; the box
				// state is left as it was.
				RewardDefinition rewardDefinition = ManagerCollection.Get<RewardManager> ().FindReward (m_definition.RewardID);
				if (rewardDefinition == null)
				{
						Fabric.Crashlytics.Crashlytics.RecordCustomException ("CourierPresent", string.Format ("Unknown RewardID: {0}", m_definition.RewardID), new StackTrace (true));
						return;
				}

				// Soft currency is a random number of minutes of the online spell-or-trophy income
				// rate; for example, 2 minutes at 50 per second pays 120 × 50 = 6000.
				double variance = UnityEngine.Random.Range ((float)rewardDefinition.SoftCurrencyMinutesMin, (float)rewardDefinition.SoftCurrencyMinutesMax);
				if(variance != 0)
				{
						double secondsToGenerate = variance * 60f;
						double spellOrTrophyG = CurrencyGeneratorManager.Instance.CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.OnlineSpellOrTrophy);
						double totalG = (spellOrTrophyG * secondsToGenerate);

						Profile.Instance.GetWallet(Currency.SoftCurrency).Add(totalG, EconomyTracking.Context.Courier);

						m_burstAnimation.SetTrigger("Coins");
						m_softCurrencyText.text = "+ " + NumberFormatterExtensions.CurrencyToString(totalG, 2, true);
				}

				// The +1 lets the maximum itself be drawn when the bounds are integers, because
				// the integer Range excludes its upper bound.
				double premiumCurrency = Random.Range(rewardDefinition.PremiumCurrencyMin, rewardDefinition.PremiumCurrencyMax + 1);
				if (premiumCurrency > 0)
				{
						Profile.Instance.GetWallet (Currency.PremiumCurrency).Add (premiumCurrency, EconomyTracking.Context.Courier);

						m_burstAnimation.SetTrigger("Gems");
						m_premiumCurrencyText.text = "+ " + NumberFormatterExtensions.CurrencyToString(premiumCurrency, 0, true);
				}

				// The text's x is clamped between the left patrol point and 65 units inside the
				// right patrol point, and both texts then share that position.
				float leftBound = EnvironmentManager.EnvironmentPresent.LeftPatrolLocation.position.x;
				float rightBound = (EnvironmentManager.EnvironmentPresent.RightPatrolLocation.position.x);
				rightBound += -65.0f;
				Vector3 textPos =  m_softCurrencyText.rectTransform.position;
				if(m_softCurrencyText.rectTransform.position.x < leftBound)
				{
						textPos.x = leftBound;
				}
				else if (m_softCurrencyText.rectTransform.position.x > rightBound)
				{
						textPos.x = rightBound;
				}
				m_softCurrencyText.rectTransform.position = textPos;
				m_premiumCurrencyText.rectTransform.position = textPos;
				SetBoxState (BoxState.Bursting);
				HideCrate();
		}

		public override void HidePresent ()
		{
				base.HidePresent ();

				HideCrate();
				// The true argument includes inactive children, so burst parts that are currently
				// disabled are covered as well.
				Renderer[] objects = m_burstAnimation.gameObject.GetComponentsInChildren<Renderer> (true);
				for (int i = 0; i < objects.Length; i++)
				{
						objects[i].enabled = false;
				}
				m_boxSoundController.Mute ();
		}

		public override void ShowPresent ()
		{
				base.ShowPresent ();

				ShowCrate();
				Renderer[] objects = m_burstAnimation.gameObject.GetComponentsInChildren<Renderer> (true);
				for (int i = 0; i < objects.Length; i++)
				{
						objects[i].enabled = true;
				}
				m_boxSoundController.UnMute ();
		}

		public void HideCrate()
		{
				for(int i = 0 ; i < m_courierBoxSprites.Length ; i++)
				{
						m_courierBoxSprites[i].enabled = false;
				}
		}

		public void ShowCrate()
		{
				// Once the reward has been given, the crate stays hidden, so showing the present
				// again does not restore a crate that already burst.
				if (!RewardGiven)
				{
						for (int i = 0 ; i < m_courierBoxSprites.Length ; i++)
						{
								m_courierBoxSprites[i].enabled = true;
						}
				}
		}

		public void SetBoxState(BoxState state)
		{
				m_boxState = state;
		}

		public void PlayWingFlap ()
		{
				m_soundController.PlaySound (SFXAudioKey.Presents_Courier_IdleFlap);
		}

		protected override void FlipSprite()
		{
				base.FlipSprite();

				// Copies the present's scale so the burst animation is mirrored along with the
				// sprite.
				m_burstAnimation.transform.localScale = transform.localScale;
		}
}
