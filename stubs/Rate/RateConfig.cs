// Stand-in for the rate-the-app plugin (RateConfig): opens the store page.
using UnityEngine;

/// <summary>
/// Rate-the-app helper: rateGame opens the game's store page.
/// </summary>
public class RateConfig
{
    public static RateConfig staticScript = new RateConfig();

    public void rateGame()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
