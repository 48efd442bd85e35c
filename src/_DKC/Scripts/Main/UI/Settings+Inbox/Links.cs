using UnityEngine;

/// <summary>
/// The game's web links that depend on the build (platform, version).
/// </summary>
public static class Links
{
    private const string c_customerSupportUrl = "http://links.example/dkc/support";
    private const string c_moreGamesUrl = "http://links.example/dkc/moregames";
    private const string c_rateGameUrl = "http://links.example/dkc/rate";

    /// <summary>The support page, with the build's details as query arguments that callers append to.</summary>
    public static string CustomerSupport()
    {
        return string.Format("{0}?platform={1}&version={2}", c_customerSupportUrl, Application.platform, Application.version);
    }

    public static string MoreGames()
    {
        return string.Format("{0}?platform={1}", c_moreGamesUrl, Application.platform);
    }

    /// <summary>The game's page in the platform's store, where it is rated.</summary>
    public static string RateGame()
    {
        return string.Format("{0}?platform={1}", c_rateGameUrl, Application.platform);
    }
}
