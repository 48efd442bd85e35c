/*
 * Base behaviour for a room UI state: the generator, the localised room name, the purchase button
 * with its upgrade-count texts, and optional anniversary confetti. Initialise must run before
 * Update, since both Update and the price refresh read m_generator. Each frame the button is
 * enabled only if the current multi-buy amount can be bought. In Max stage the price and count are
 * recomputed every frame because the affordable amount keeps changing. While the object is
 * enabled, purchases of this room's generator drive a confetti burst sized by the purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Localisation;
using Clicker.Core;
using System;

public abstract class RoomUIState : MonoBehaviour 
{
	public enum RaidState
	{
		Normal = 0,
		Raided = 1,
		PVP = 2
	}

	[Header("Room")]
	[SerializeField] private Text	m_name;

	[Header("Purchase Button")]
	[SerializeField] protected GameObject	m_purchaseButtonContainer;
	[SerializeField] protected DKCButton	m_purchaseButton;
	[SerializeField] protected Text[]		m_upgradeCountText;

	[SerializeField] protected GameObject m_confettiPrefab;
	private ParticleSystem m_confetti;

	protected CurrencyGenerator		m_generator;

	/// <summary>
	/// Caches of the last written price and count. The -1 starting values make the first refresh
	/// write both texts.
	/// </summary>
	double m_lastKnownPurchasePrice = -1.0;
	int m_lastKnownAvailableUpgrades = -1;

#region Methods

	protected RoomUIState() : base()
	{
	}

	public virtual void Initialise( CurrencyGenerator generator )
	{
		m_generator = generator;

		// Removing before adding stops repeated Initialise calls from stacking duplicate
		// language-change handlers.
		Localisation.OnLanguageChangedEvent -= UpdateRoomText;
		Localisation.OnLanguageChangedEvent += UpdateRoomText;
		UpdateRoomText();

		// Confetti is created once on the anniversary. Later Initialise calls stop and clear the
		// existing system instead of creating another.
		if ( AnniversaryOnly.IsAnniversary() )
		{
			if (m_confetti == null )
			{
				if (m_confettiPrefab != null) {
					var confetti = GameObject.Instantiate<GameObject>(m_confettiPrefab, this.transform);

					m_confetti = confetti.GetComponent<ParticleSystem>();

				}
			}
			else
			{
				m_confetti.Stop();
				m_confetti.Clear();
			}
		}
	}
	
	protected void OnEnable()
	{
		ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased += OnGeneratorPurchased;
	}

	protected void OnDisable() 
    {
		ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased -= OnGeneratorPurchased;
	}
	
	protected void UpdateRoomText()
	{
        m_name.SetLocalisedText(LocalisationStrings.GetRoomName(EnvironmentManager.CurrentEnvironmentIndex, m_generator.Index));
		RefreshPriceOnPurchaseButton();
	}
	
	public virtual void SetActive( bool active )
	{
		gameObject.SetActive( active );
	}

	protected bool ShouldUpdate()
	{
		// Update runs only with a generator, an active object and the player inside their own
		// dungeon.
		return m_generator != null && gameObject.activeSelf && EnvironmentManager.IsInOwnDungeon;
	}

	protected virtual void Update()
	{
		if ( m_generator.CanPurchase( EnvironmentManager.Context.MultiBuyValue ) )
		{
			m_purchaseButton.SetState( DKCButton.ButtonStates.Normal );
		}
		else
		{
			m_purchaseButton.SetState( DKCButton.ButtonStates.Disabled );
		}

		if(EnvironmentManager.Context.MultiBuyStage == EnvironmentContext.MultiBuyStages.Max) {
			RefreshPriceOnPurchaseButton();
		}
	}

	public void RefreshPriceOnPurchaseButton()
	{
		double price;

		// In Max stage, the count and price come from GetMaxAfford. Otherwise the price is that of
		// the fixed multi-buy value.
		if( EnvironmentManager.Context.MultiBuyStage == EnvironmentContext.MultiBuyStages.Max)
		{
			int max = m_generator.GetMaxAfford( out price );
			SetNumUpgrades( max );
		}
		else
		{
			price = m_generator.GetPrice(EnvironmentManager.Context.MultiBuyValue);
			SetNumUpgrades(EnvironmentManager.Context.MultiBuyValue);
		}

		// The button text is rewritten only when the price changes, which avoids formatting a
		// string every frame in Max stage.
		if( MathsUtils.Approximately( m_lastKnownPurchasePrice, price ) == false )
		{
			m_purchaseButton.SetSpecifiedText( price.CurrencyToString( 2, true, false ) );
			m_lastKnownPurchasePrice = price;
		}
	}

	private void SetNumUpgrades(int numOfUpgrades) {
		// The count texts are re-localised only when the number changes.
		if(m_lastKnownAvailableUpgrades != numOfUpgrades) {
			string numberAvailable = numOfUpgrades.ToString();
			for(int i = 0; i < m_upgradeCountText.Length; i++) {
				m_upgradeCountText[i].SetLocalisedTextParams(numberAvailable);
			}
			m_lastKnownAvailableUpgrades = numOfUpgrades;
		}
	}

	public void OnBuyButton() {
		if( m_generator == null )
		{
			DKCLog.Error( "Room missing generator!" );
		}

		PlayBuySound();

		m_generator.Multibuy();
	}

    private void OnGeneratorPurchased(CurrencyGenerator generator, int increase)
    {
		if (generator == m_generator && m_confetti != null) {
			var emission = m_confetti.emission;

			// Both values scale with log10 of twice the increase, for example an increase of 5
			// gives a burst of 6 and a rate of 5, and an increase of 50 gives 12 and 10.
			var burstCount = (int)(Mathf.Log10(increase * 2) * 6);
			var rateOverTime = (int)(Mathf.Log10(increase * 2) * 5);

			emission.rateOverTime = rateOverTime;

			if (!m_confetti.isEmitting) {
				m_confetti.Play();
			}
			m_confetti.Emit(burstCount);
		}
    }

	private void PlayBuySound() {
		// Buying a room not yet owned has its own sound. Otherwise the sound follows the multi-buy
		// stage.
		if (!m_generator.IsPurchased) {
			ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_BuyNewRoom);
			return;
		}

		switch (EnvironmentManager.Context.MultiBuyStage) {
			case EnvironmentContext.MultiBuyStages.X1:
				ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_RoomPurchase1X);
				break;
			case EnvironmentContext.MultiBuyStages.X10:
				ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_RoomPurchase10X);
				break;
			case EnvironmentContext.MultiBuyStages.X50:
				ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_RoomPurchase50X);
				break;
			case EnvironmentContext.MultiBuyStages.Max:
				ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_RoomPurchaseMAX);
				break;
			default:
				DKCLog.Warning("Unknown Multibuy Stage: " + EnvironmentManager.Context.MultiBuyStage);
				break;
		}
	}

	#endregion
}
