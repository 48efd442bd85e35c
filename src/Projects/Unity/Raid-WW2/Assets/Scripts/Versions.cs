using System.ComponentModel;

/// <summary>
/// App versions an offer can require (LimitedTimeOfferDefinition.EventInfo); the description is the
/// version string compared with the app's (VersionsExtensions.ToDescriptionString).
/// </summary>
public enum Versions
{
    [Description("")]
    Undefined = 0,
    [Description("1.0.0")]
    V1_0_0 = 1
}
