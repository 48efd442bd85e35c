/*
 * Keeps impression and conversion counts for one CTA name. The totals are read from key-value
 * storage when the object is created and written back on every increment. The session impression
 * count and the last impression time live only in memory and start from zero.
 */
using UnityEngine;
using MelriLor.Core.Storage;

public class CTAHistory
{
    public float lastImpressionTime;
    public int numImpressionsThisSession;

    public int totalImpressions;
    public int totalConversions;

    // Display name
    private string eventName;

    public CTAHistory(string _eventName)
    {
        eventName = _eventName;

        // The keys are "cta_impression_" or "cta_conversion_" plus the name; a missing key gives
        // 0.
        totalImpressions = (int)KeyValueStorage.GetValue(ImpressionProfileID, 0);
        totalConversions = (int)KeyValueStorage.GetValue(ConversionProfileID, 0);
    }

    private string ImpressionProfileID
    {
        get
        {
            return "cta_impression_" + eventName;
        }
    }

    private string ConversionProfileID
    {
        get
        {
            return "cta_conversion_" + eventName;
        }
    }

    public void IncrementViews()
    {
        numImpressionsThisSession++;
        totalImpressions++;
        lastImpressionTime = Time.realtimeSinceStartup;

        KeyValueStorage.SetValue(ImpressionProfileID, totalImpressions);
    }

    public void IncrementConversions()
    {
        totalConversions++;

        KeyValueStorage.SetValue(ConversionProfileID, totalConversions);
    }
}
