using MelriLor.Core.Storage;

public class ObfuscatedWallet : Wallet
{
	private ObfuscatedDouble m_defaultObfuscatedValue;

	private ObfuscatedDouble m_currentObfuscatedValue;

    public ObfuscatedWallet(Profile profile, Currency currency, string key, double defaultValue) : base(profile, currency, key, defaultValue)
    {
        m_defaultObfuscatedValue = (ObfuscatedDouble)defaultValue;
    }

    public override double Value
    {
        get
        {
            // Reads as 0 until LoadProfile has assigned a value.
            if (m_currentObfuscatedValue == null)
            {
                return 0.0;
            }
            return (double)m_currentObfuscatedValue;
        }
        protected set
        {
            if (value < 0.0 && (double)m_currentObfuscatedValue >= 0.0)
            {
                DKCLog.Error("Managed to get negative currency: " + Currency + " - now have: " + m_currentObfuscatedValue);
                DKCLog.Error("Report this to Morgan with the logs so he can debug it!");
            }
            m_currentObfuscatedValue = (ObfuscatedDouble)value;
            if (Currency != Currency.SoftCurrency)
            {
                Profile.QueueSave(this);
            }
        }
    }

    public override void SaveProfile()
	{
		base.SaveProfile();
	}

	public override void LoadProfile()
	{
		double value = 0.0;
		// A missing key falls back to the constructor default. base.LoadProfile still runs
		// afterward, so ViewedValue is also set from storage or the default.
		if (KeyValueStorage.TryGetValue<double>(base.Key, out value))
		{
			m_currentObfuscatedValue = (ObfuscatedDouble)value;
		}
		else
		{
			m_currentObfuscatedValue = m_defaultObfuscatedValue;
		}
		base.LoadProfile();
	}
}
