/*
 * Holds one currency balance and its storage key, and is saved and loaded through KeyValueStorage
 * as an IProfileDelegate whose Id is that key. Add and Spend change the balance through the Value
 * setter, record economy tracking for every currency except soft currency, and raise change
 * events. The setter rejects negative values and queues a profile save for all currencies except
 * soft currency. ViewedValue is a separate figure that loading sets and callers may overwrite.
 */
using System;
using Fabric.Crashlytics;
using MelriLor.Core.Storage;

public class Wallet : IProfileDelegate
{
	private double m_defaultValue;

	private double m_currentValue;

	private double m_viewedValue;

	private RestrictionsManager m_restrictionsManager;

	public event Action<double> OnCurrencyAdded = delegate
	{
	};

	public event Action OnCurrencyChanged = delegate
	{
	};

	public Wallet(Profile profile, Currency currency, string key, double defaultValue)
	{
		Profile = profile;
		Currency = currency;
		Key = key;
		m_defaultValue = defaultValue;
	}

	public Profile Profile
	{
		get;
		protected set;
	}

	public Currency Currency
	{
		get;
		protected set;
	}

	public string Key
	{
		get;
		protected set;
	}

	public virtual double Value
	{
		get
		{
			return m_currentValue;
		}
		protected set
        {
            // A negative value is logged and reported to Crashlytics, and the previous balance is
            // kept.
            if (value < 0.0)
            {
                Crashlytics.SetKeyValue("Negative Currency", value.ToString("N2"));
                DKCLog.Error("Managed to get negative currency: " + Currency + " - now have: " + m_currentValue);
				DKCLog.Error("Report this to Riley with the logs so he can debug it!");
				return;
			}
			m_currentValue = value;
			if (Currency != Currency.SoftCurrency)
			{
				Profile.QueueSave(this);
			}
		}
	}

	public double ViewedValue
	{
		get
		{
			return m_viewedValue;
		}
		set
		{
			m_viewedValue = value;
		}
	}

	public void Add(double delta, EconomyTracking.Context context, string lteID = null)
	{
		Value += delta;
		// Soft currency and leaderboard chest gains are not tracked.
		if (Currency != Currency.SoftCurrency && context != EconomyTracking.Context.LeaderboardChest)
		{
			EconomyTracking.CurrencyGained(Currency, delta, Value, context, lteID);
		}
		this.OnCurrencyAdded(delta);
		this.OnCurrencyChanged();
	}

    public void Set(double value)
    {
        Value = value;
        this.OnCurrencyChanged();
    }

    public bool Spend(double delta, EconomyTracking.Context context, string lteID = null)
	{
		// Checking CanAfford first keeps the result non-negative. For example, a balance of 10 and
		// a spend of 12 returns false with nothing changed. Tracking receives the post-spend
		// balance.
		if (CanAfford(delta))
		{
			double valueAfter = Value - delta;
			if (Currency != Currency.SoftCurrency)
			{
				EconomyTracking.CurrencySpent(Currency, delta, valueAfter, context, lteID);
			}
			Value = valueAfter;
			// A listener exception is caught and reported, so Spend still returns true once the
			// balance has changed.
			try
			{
				this.OnCurrencyChanged();
            }
			catch (Exception e)
			{
				Crashlytics.RecordCustomException(string.Format("WalletSpendException ({0})", e.GetType().Name), e.Message, e.StackTrace);
				DKCLog.Exception(e);
			}
			return true;
		}
		return false;
	}

	public bool CanAfford(double value)
	{
		return Value >= value;
	}

	public string Id
	{
		get
		{
			return Key;
		}
	}

	public virtual void SaveProfile()
	{
		KeyValueStorage.SetValue(Key, Value);
	}

	public virtual void LoadProfile()
	{
		double defaultValue = 0;
		// Fields are set directly, bypassing the setter, so loading queues no save. A missing key
		// uses the constructor default for both the current and viewed values.
		if (KeyValueStorage.TryGetValue<double>(Key, out defaultValue))
		{
			m_currentValue = defaultValue;
			m_viewedValue = defaultValue;
		}
		else
		{
			m_currentValue = m_defaultValue;
			m_viewedValue = m_defaultValue;
		}
	}

	public void PostLoadProfile()
	{
		// Profile.Load calls this after every observer's LoadProfile has succeeded, so listeners
		// see the loaded balance.
		this.OnCurrencyChanged();
	}
}
