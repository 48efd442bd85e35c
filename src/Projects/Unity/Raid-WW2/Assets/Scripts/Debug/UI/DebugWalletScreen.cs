/*
 * Debug menu tab for viewing and editing the five currency wallets, previewing generator output
 * over a chosen number of seconds, and inspecting the last recorded offline earnings. Start caches
 * the wallets from Profile. Update repaints the currency display and the earnings preview every
 * frame. The slider and button handlers feed GetAmountEntered and the m_generatorType bitmask into
 * wallet calls and UpdateGPS. SaveProfile and LoadProfile store the slider positions, the bitmask
 * and the preview seconds, and LoadProfile also reads back the snapshot written by the static
 * SaveOfflineEarnings.
 */
using System;
using UnityEngine;
using MelriLor.Core;
using UnityEngine.UI;
using Clicker.Core;
using MelriLor;
using MelriLor.Core.Storage;

public class DebugWalletScreen : DebugMenuTab
{
	[SerializeField]
	private Slider m_amountSlider;
	[SerializeField]
	private Slider m_exponentSlider;
	[SerializeField]
	private Text m_amountText;
	[SerializeField]
	private Text m_exponentText;
	[SerializeField]
	private MelriLor.UI.SmartText m_editedCurrencyText;
	[SerializeField]
	private MelriLor.UI.SmartText m_perSecondCurrencyText;
	[SerializeField]
	private MelriLor.UI.SmartText m_setOfflineTimeText;
    
	[SerializeField]
	private UberButton m_currencyTypeButton;

	[SerializeField]
	private CurrencyDisplay m_currencyDisplay;

	[SerializeField]
	private UberButton m_spellMultiplierButton;

	[SerializeField]
	private UberButton m_trophyMultiplierButton;

	[SerializeField]
	private UberButton m_wheelMultiplierButton;

	[SerializeField]
	private UberButton m_presentMultiplierButton;

	[SerializeField]
	private UberButton m_offlineMultiplierButton;

	[SerializeField]
	private UberButton m_onlineMultiplierButton;

	[SerializeField]
	private InputField m_gpsInput;

	[SerializeField]
	private InputField m_setOfflineTimeInput;

	[SerializeField]
	private MelriLor.UI.SmartText m_offlineEarningsAmountEarned;
	[SerializeField]
	private MelriLor.UI.SmartText m_offlineEarningsTimeAway;
	[SerializeField]
	private MelriLor.UI.SmartText m_offlineEarningsOldAmount;
	[SerializeField]
	private MelriLor.UI.SmartText m_offlineEarningsCurAmount;
	[SerializeField]
	private MelriLor.UI.SmartText m_offlineEarningsEarnRate;
	[SerializeField]
	private MelriLor.UI.SmartText m_offlineEarningsDateGiven;

	[SerializeField]
	private Text m_offlineEarningsMultipliers;
	
	[SerializeField]
	private Text m_currencyGeneratorMultipliersText;

	/// <summary>
	/// Only ToggleType changes this; it drives the button icon and a refresh, while the add,
	/// subtract and set handlers take their own int type.
	/// </summary>
	private Currency m_currencyType;

	/// <summary>
	/// Bitmask of MultiplierTypes flags that is passed to the generator preview; ToggleMultiplier
	/// sets and clears single bits in it.
	/// </summary>
	private int m_generatorType;

	[Serializable]
	public struct OfflineEarnings
	{
		public double AmountEarned;
		public double TimeAway; //in seconds
		public double OldAmount;
		public double CurAmount;
		public double EarnRate;
		public DateTime DateGiven;
		/// <summary>
		/// MultiplierFlags and Multipliers are flat arrays of 2×N, where N is the enum count.
		/// Entries 0..N−1 hold value modifiers and N..2N−1 hold speed modifiers.
		/// </summary>
		public Clicker.Core.MultiplierTypes[] MultiplierFlags;
		public double[] Multipliers;
	}

	private Wallet m_softWallet;
	private Wallet m_premWallet;
	private Wallet m_prestigeWallet;
	private Wallet m_keyWallet;
	private Wallet m_poisonWallet;

	/// <summary>
	/// Becomes true only when LoadProfile finds a stored snapshot; until then
	/// RefreshOfflineEarnings skips the multiplier list, whose arrays would be null.
	/// </summary>
	private bool m_loadedOfflineEarnings;
	private OfflineEarnings m_offlineEarnings;

	/// <summary>
	/// Refreshes the preview and the generator text each time the tab is shown.
	/// </summary>
	void OnEnable()
	{
		UpdateGPS();
		UpdateGeneratorText();
	}

	void Start ()
	{
		m_softWallet = Profile.Instance.GetWallet(Currency.SoftCurrency);
		m_premWallet = Profile.Instance.GetWallet(Currency.PremiumCurrency);
		m_prestigeWallet = Profile.Instance.GetWallet(Currency.PrestigeCurrency);
		m_keyWallet = Profile.Instance.GetWallet(Currency.RaidKeyCurrency);
		m_poisonWallet = Profile.Instance.GetWallet(Currency.PoisonCurrency);

		RefreshEditedAmount();
		RefreshOfflineEarnings();
	}

	/// <summary>
	/// Runs every frame: the display is filled only when it and all five wallets are non-null, and
	/// UpdateGPS re-parses the input each frame.
	/// </summary>
	void Update()
	{
		if (m_currencyDisplay != null && m_softWallet != null && m_premWallet != null &&
				m_prestigeWallet != null && m_keyWallet != null && m_poisonWallet != null)
		{
			m_currencyDisplay.Populate(
				m_softWallet.Value,
				m_premWallet.Value,
				m_prestigeWallet.Value,
				m_keyWallet.Value,
				m_poisonWallet.Value
			);
		}

		UpdateGPS();
	}
	
	public void UpdateGPS()
	{
		// double.Parse throws a FormatException if the field is empty or not a number.
		double numSecs = double.Parse(m_gpsInput.text);
		// The bitmask is cast to MultiplierTypes, so several flags can be combined in one
		// argument.
		double cps = CurrencyGeneratorManager.Instance.CalculateOutputOverTime(numSecs, TimeManager.Instance.UtcNowTimestamp, (MultiplierTypes)m_generatorType);
		m_perSecondCurrencyText.text = string.Format("{0}{1} after {2}", "<img=soft/>", cps.CurrencyToString(), GetFullTimeString(numSecs));
	}

	public void UpdateSetOfflineTime()
	{
		// int.Parse throws on non-integer text, and it does so before the save below runs.
		int totalSeconds = int.Parse(m_setOfflineTimeInput.text);

		//May as well force save, might make testing offline earnings easier
		Profile.Instance.SaveAll();
	}

	/// <summary>
	/// The six scalar fields are always written; before any load they show the struct defaults
	/// (zeros and DateTime.MinValue).
	/// </summary>
	void RefreshOfflineEarnings()
	{
		//Set fields
		m_offlineEarningsAmountEarned.text = string.Format("{0} {1}", "<img=soft/>", m_offlineEarnings.AmountEarned.CurrencyToString());
		m_offlineEarningsTimeAway.text = string.Format("{0} or {1}s", GetFullTimeString(m_offlineEarnings.TimeAway), m_offlineEarnings.TimeAway);
		m_offlineEarningsOldAmount.text = string.Format("{0} {1}", "<img=soft/>", m_offlineEarnings.OldAmount.CurrencyToString());
		m_offlineEarningsCurAmount.text = string.Format("{0} {1}", "<img=soft/>", m_offlineEarnings.CurAmount.CurrencyToString());
		m_offlineEarningsEarnRate.text = string.Format("{0} {1}", "<img=soft/>", m_offlineEarnings.EarnRate.CurrencyToString());
		m_offlineEarningsDateGiven.text = String.Format("{0}@{1}", m_offlineEarnings.DateGiven.ToLongDateString(), m_offlineEarnings.DateGiven.ToLongTimeString());

		if (!m_loadedOfflineEarnings) return;
		var numMultTypes = Enum.GetValues(typeof(Clicker.Core.MultiplierTypes)).Length;
		string text = String.Empty;

		for (int x = 0; x < 2; x++)
		{
			for (var i = 0; i < numMultTypes; ++i)
			{
				// Index i+x·N: with N=6, the speed entry for i=2 is at index 8.
				var mult = m_offlineEarnings.Multipliers[i+x*numMultTypes];
				var flag = m_offlineEarnings.MultiplierFlags[i+x*numMultTypes];
				var type = x == 0 ? "Value Modifier" : "Speed Modifier";
				var flagString = flag.ToString();
				// Exactly 0 is shown red, exactly 1 is shown green, and any other factor is white.
				var multColor = mult == 0 ? "red" : mult == 1 ? "green" : "white";
				text += string.Format("<color='{3}'>{0} {1}: {2}</color>\n", flagString, type, mult, multColor);
			}
		}

		m_offlineEarningsMultipliers.text = text;
	}

	/// <summary>
	/// Returns the first enum value whose bits are all set in flag; an enum value of 0 would match
	/// any flag. If nothing matches, it returns "Unknown" followed by the number.
	/// </summary>
	string MultiplierTypeString(int flag)
	{
		var values = Enum.GetValues(typeof(Clicker.Core.MultiplierTypes));
		foreach (var val in values)
		{
			int iFlag = (int) val;
			if ((flag & iFlag) == iFlag) return val.ToString();
		}

		return "Unknown"+flag;
	}

	/// <summary>
	/// 90061 seconds gives "1d 1h 1m 1s". Zero parts are skipped, so 3600 gives "1h " with a
	/// trailing space, and 0 gives an empty string.
	/// </summary>
	string GetFullTimeString(double time)
	{
		var daysTime = Math.Floor(time / (24 * 60 * 60));
		var hoursTime = Math.Floor((time % (24 * 60 * 60)) / (60 * 60));
		var minsTime = Math.Floor((time % (60 * 60)) / 60);
		var secsTime = Math.Floor(time % 60);

		string result = string.Empty;
		if (daysTime > 0) result = result + daysTime + "d ";
		if (hoursTime > 0) result = result + hoursTime + "h ";
		if (minsTime > 0) result = result + minsTime + "m ";
		if (secsTime > 0) result = result + secsTime + "s";

		return result;
	}

	public void ToggleType()
	{
		// Steps the numeric value through 0–4, so 4 wraps back to 0; the +5 does not change the
		// result for non-negative values.
		m_currencyType = (Currency)((((int)m_currencyType) + 1 + 5) % 5);
        switch(m_currencyType)
        {
            case Currency.SoftCurrency:{ m_currencyTypeButton.SetText("<img=soft/>"); break; }
            case Currency.PremiumCurrency:  { m_currencyTypeButton.SetText("<img=premium/>"); break; }
			case Currency.PrestigeCurrency: { m_currencyTypeButton.SetText("<img=prestige/>"); break; }
			case Currency.RaidKeyCurrency:  { m_currencyTypeButton.SetText("<img=attack_key/>"); break; }
			case Currency.PoisonCurrency:  { m_currencyTypeButton.SetText("<img=poison/>"); break; }
        }
        RefreshEditedAmount();
	}

	double GetExponentAmount()
	{
		// The exponent slider is scaled by 3, so each whole step on it is a factor of 1000.
		return m_exponentSlider.value  * 3.0;
	}

	double GetAmountEntered()
	{
		// An exponent slider of 2 and an amount slider of 5 give 10^6 × 5 = 5,000,000.
		return Math.Pow(10, GetExponentAmount()) * m_amountSlider.value;
	}

	/// <summary>
	/// 0–4 map to the wallets in the same order that Start fetched them; any other value yields
	/// null.
	/// </summary>
	Wallet GetWallet(int type)
	{
		Wallet wallet = null;
		switch(type)
		{ 
			case 0:	{ wallet = m_softWallet; break; }
			case 1:	{ wallet = m_premWallet; break; }
			case 2:	{ wallet = m_prestigeWallet; break; }
			case 3:	{ wallet = m_keyWallet; break; }
			case 4:	{ wallet = m_poisonWallet; break; }
		}
		return wallet;
	}

	public void DebugAddMoney(int type)
	{
		double amountToModify = GetAmountEntered();
		Wallet wallet = GetWallet(type);
		// Null wallets (an unknown type, or before Start) are skipped silently; Add and Spend tag
		// the change with the Debug context.
		if (wallet != null) wallet.Add(amountToModify,EconomyTracking.Context.Debug);
	}

	public void DebugSubtractMoney(int type)
	{
		double amountToModify = GetAmountEntered();
		Wallet wallet = GetWallet(type);
		if (wallet != null) wallet.Spend(amountToModify,EconomyTracking.Context.Debug);
	}

	public void DebugSetMoney(int type)
	{
		double amountToModify = GetAmountEntered();
		Wallet wallet = GetWallet(type);
		// Set is called without a tracking context, unlike Add and Spend.
		if (wallet != null) wallet.Set(amountToModify);
	}

	public void SliderValueChanged()
	{
		RefreshEditedAmount();
	}

	public void RefreshEditedAmount()
	{
		double amountToModify = GetAmountEntered();
		NumberComponents nc = NumberFormatter.GetNumberComponents(amountToModify);
		m_amountText.text = nc.Number;
		m_exponentText.text = nc.Suffix;
		m_editedCurrencyText.SetText( nc.Full);
	}

	public void AddTime(int seconds)
	{
		UpdatableManager.Instance.AddTime(seconds);
	}

	/// <summary>
	/// "Value" stores the exponent slider and "Exponent" stores the amount slider; LoadProfile
	/// reads them back with the same pairing, so both methods must change together.
	/// </summary>
	public override void SaveProfile ()
	{
		DictionaryValue dict = KeyValueStorage.GrabDictionary("DebugWallet");

		// All writes sit between BulkClear and FinishBulk, so the entry is rebuilt from scratch on
		// each save.
		dict.BulkClear();

		dict.BulkSet("Value", m_exponentSlider.value);
		dict.BulkSet("Exponent", m_amountSlider.value);
		dict.BulkSet("GeneratorMultipliers", m_generatorType);

		// int.Parse here, unlike the double.Parse in UpdateGPS, so the field must hold a whole
		// number when saving.
		int gpsTime = int.Parse(m_gpsInput.text);
		dict.BulkSet("EarningsCalculator", gpsTime);

		dict.FinishBulk();
	}

	public override void LoadProfile()
	{
		DictionaryValue dict;
        if ( KeyValueStorage.TryGetKeyValue("DebugWallet", out dict ) )
        {
			m_exponentSlider.value = dict.SafeGet("Value", 0.0f);
			m_amountSlider.value = dict.SafeGet("Exponent", 0.0f);

			ChangeGPSSeconds((int)KeyValueStorage.GetValue("EarningsCalculator", 0));
		}

		// When no entry exists, dict is left null and m_generatorType keeps its current value; the
		// button highlights below still follow it.
		if (dict != null) m_generatorType = dict.SafeGet("GeneratorMultipliers", 0);

		// Each button is highlighted when its flag's bits are all set in the mask.
		m_spellMultiplierButton.IsCTA = ((m_generatorType & (int)MultiplierTypes.Spell) == (int)MultiplierTypes.Spell);
		m_trophyMultiplierButton.IsCTA = ((m_generatorType & (int)MultiplierTypes.Trophy) == (int)MultiplierTypes.Trophy);
		m_wheelMultiplierButton.IsCTA = ((m_generatorType & (int)MultiplierTypes.Wheel) == (int)MultiplierTypes.Wheel);
		m_presentMultiplierButton.IsCTA = ((m_generatorType & (int)MultiplierTypes.Present) == (int)MultiplierTypes.Present);
		m_onlineMultiplierButton.IsCTA = ((m_generatorType & (int)MultiplierTypes.OnlyOnline) == (int)MultiplierTypes.OnlyOnline);
		m_offlineMultiplierButton.IsCTA = ((m_generatorType & (int)MultiplierTypes.OnlyOffline) == (int)MultiplierTypes.OnlyOffline);

		// This is a little silly, but it's debug, I don't care that much

		DictionaryValue awayDict;
		if (KeyValueStorage.TryGetKeyValue("DebugWallet.awayEarnings", out awayDict))
		{
			// Each scalar defaults to 0.0 when its key is missing.
			m_offlineEarnings.AmountEarned = awayDict.Get("amountEarned",0.0);
			m_offlineEarnings.TimeAway = awayDict.Get("timeAway",0.0);
			m_offlineEarnings.OldAmount = awayDict.Get("oldAmount",0.0);
			m_offlineEarnings.CurAmount = awayDict.Get("curAmount",0.0);
			m_offlineEarnings.EarnRate = awayDict.Get("earnRate",0.0);

			// A missing date defaults to DateTime.MaxValue.
			m_offlineEarnings.DateGiven = awayDict.Get("dateGiven", DateTime.MaxValue);

			var values = Enum.GetValues(typeof(Clicker.Core.MultiplierTypes));
			m_offlineEarnings.Multipliers = new double[values.Length*2];
			m_offlineEarnings.MultiplierFlags = new Clicker.Core.MultiplierTypes[values.Length*2];
			for (int x = 0; x < 2; x++)
			{
				for (int y = 0; y < values.Length; y++)
				{
					// Each stored entry is "flag,multiplier", for example "4,1.5". A missing key
					// yields "-1,-1", which gives flag −1 and multiplier −1.
					var vals = awayDict.Get(string.Format("multipliers{0},{1}", x, y), "-1,-1").Split(',');
					var mult = double.Parse(vals[1]);
					Clicker.Core.MultiplierTypes flag = (Clicker.Core.MultiplierTypes)int.Parse(vals[0]);
					// The same x·N+y layout that RefreshOfflineEarnings reads.
					m_offlineEarnings.MultiplierFlags[y+x*values.Length] = flag;
					m_offlineEarnings.Multipliers[y+x*values.Length] = mult;
				}
			}
			m_loadedOfflineEarnings = true;
		}


	
	}

	public void ToggleSpellMultiplier()
	{
		m_spellMultiplierButton.IsCTA = !m_spellMultiplierButton.IsCTA;
		ToggleMultiplier(MultiplierTypes.Spell, m_spellMultiplierButton.IsCTA);
	}

	public void ToggleWheelMultiplier()
	{
		m_wheelMultiplierButton.IsCTA = !m_wheelMultiplierButton.IsCTA;
		ToggleMultiplier(MultiplierTypes.Wheel, m_wheelMultiplierButton.IsCTA);
	}

	public void ToggleTrophyMultiplier()
	{
		m_trophyMultiplierButton.IsCTA = !m_trophyMultiplierButton.IsCTA;
		ToggleMultiplier(MultiplierTypes.Trophy, m_trophyMultiplierButton.IsCTA);
	}

	public void TogglePresentMultiplier()
	{
		m_presentMultiplierButton.IsCTA = !m_presentMultiplierButton.IsCTA;
		ToggleMultiplier(MultiplierTypes.Present, m_presentMultiplierButton.IsCTA);
	}

	public void ToggleOfflineMultiplier()
	{
		m_offlineMultiplierButton.IsCTA = !m_offlineMultiplierButton.IsCTA;
		ToggleMultiplier(MultiplierTypes.OnlyOffline, m_offlineMultiplierButton.IsCTA);
	}
	
	public void ToggleOnlineMultiplier()
	{
		m_onlineMultiplierButton.IsCTA = !m_onlineMultiplierButton.IsCTA;
		ToggleMultiplier(MultiplierTypes.OnlyOnline, m_onlineMultiplierButton.IsCTA);
	}

	/// <summary>
	/// On a mask of 0b0101, turning flag 0b0100 off gives 0b0001 and turning 0b0010 on gives
	/// 0b0111; the preview is then recomputed.
	/// </summary>
	public void ToggleMultiplier(MultiplierTypes type, bool on)
	{
		int flag = (int)type;

		if (!on)
		{
			m_generatorType &= ~flag;
		}
		else
		{
			m_generatorType |= flag;
		}

		UpdateGPS();
	}

	/// <summary>
	/// Sets the text first, because UpdateGPS parses the input field rather than taking the number.
	/// </summary>
	public void ChangeGPSSeconds(int seconds)
	{
		m_gpsInput.text = seconds.ToString();
		UpdateGPS();
	}

	public void ChangeOfflineTime(int seconds)
	{
		m_setOfflineTimeInput.text = seconds.ToString();
		UpdateSetOfflineTime();
	}

	public void ResetSetOfflineTime()
	{
		ChangeOfflineTime(0);
	}

	/// <summary>
	/// Static, so it can be called without the tab existing; it writes the snapshot that
	/// LoadProfile reads back into m_offlineEarnings.
	/// </summary>
	public static void SaveOfflineEarnings(Profile.AwayEarnings awayEarnings)
	{
		DictionaryValue awayDict = KeyValueStorage.GrabDictionary("DebugWallet.awayEarnings");
		awayDict.BulkClear();

		awayDict.BulkSet("amountEarned", awayEarnings.earnings);
		awayDict.BulkSet("timeAway", awayEarnings.timeAway);
		awayDict.BulkSet("oldAmount", awayEarnings.beforeCurrency);
		awayDict.BulkSet("curAmount", awayEarnings.curCurrency);
		awayDict.BulkSet("earnRate", awayEarnings.offlineCurrencyPerSecond);
		// The date is stored in local time, which is the value RefreshOfflineEarnings displays.
		awayDict.BulkSet("dateGiven", TimeManager.Instance.UtcNow.ToLocalTime());

		var values = Enum.GetValues(typeof(Clicker.Core.MultiplierTypes));

		CurrencyGeneratorManager cgm = SingletonInstance<CurrencyGeneratorManager>.Instance;

		for (int x = 0; x < 2; x++)
		{
			// y counts positions in enum order, so each key matches the slot that LoadProfile
			// fills from the same GetValues order.
			int y = 0;
			var vals = (x == 0) ? cgm.ValueMultipliers : cgm.SpeedMultipliers;

			foreach (var val in values)
			{
				int iFlag = (int) val;

				// Reads each multiplier type at the current timestamp, from the value set for x=0
				// and the speed set for x=1.
				var outMult = vals.GetMultiplier(TimeManager.Instance.UtcNowTimestamp, (MultiplierTypes) val);
				awayDict.BulkSet(string.Format("multipliers{0},{1}", x, y), string.Format("{0},{1}", iFlag, outMult));
				y++;
			}
		}

		awayDict.FinishBulk();
	}

	/// <summary>
	/// Shows every key in yellow, followed by its value; if nothing has been saved yet, a fixed
	/// message is shown instead.
	/// </summary>
	private void UpdateGeneratorText()
	{
		InboxManagerHelpers.GeneratorInfo generatorInfo = InboxManagerHelpers.GetSavedGeneratorInfo("GeneratorInfo.data");
		if (generatorInfo == null)
		{
			m_currencyGeneratorMultipliersText.text = "No information recorded.";
			return;
		}

		string text = string.Empty;
		foreach (var key in generatorInfo.Keys)
		{
			text += string.Format("<color='yellow'>{0}</color>\n{1}\n\n", key, generatorInfo[key]);
		}
		m_currencyGeneratorMultipliersText.text = text;
	}

	public void GetGeneratorInfoButtonPressed()
	{
		// Saves the info first, so the text refresh below reads the file it just wrote.
		InboxManagerHelpers.SaveGeneratorInfoLocally("GeneratorInfo.data");
		UpdateGeneratorText();
	}
}
