/*
 * Unity component that sends a CTA event with a name, category and subcategory set in the
 * inspector. It sends one impression when it starts and one conversion each time OnInput is
 * called, each switchable by its flag.
 */
using UnityEngine;

public class CTAEventButton : MonoBehaviour
{
    public string eventName;
    public CTAAnalyticGenerator.CTACategory category;
    public string subCategory;
    public bool recordImpressions = true;
    public bool recordConversions = true;

    // Call this from the OnClick handler for the button
    public void OnInput()
    {
        if (recordConversions)
        {
            LaunchAnalyticEvent(CTAAnalyticGenerator.CountType.Conversion);
        }
    }

	void Start()
	{
		if (recordImpressions) 
		{
			LaunchAnalyticEvent (CTAAnalyticGenerator.CountType.Impression);
		}
	}

    public void LaunchAnalyticEvent(CTAAnalyticGenerator.CountType type)
    {
        CTAAnalyticGenerator.GenerateCTAAnalyticEvent(eventName, type, category, subCategory);
    }

}
