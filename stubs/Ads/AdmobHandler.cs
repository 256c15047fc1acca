// Stand-in for the game's AdMob wrapper, for running the game without the ad network: records the banner state and interstitials shown.
public static class AdmobHandler
{
    public static bool BannerVisible { get; private set; }

    public static int InterstitialsShown { get; private set; }

    public static void ShowBanner()
    {
        BannerVisible = true;
    }

    public static void HideBanner()
    {
        BannerVisible = false;
    }

    public static void ShowInterstitial()
    {
        InterstitialsShown++;
    }

    public static void Reset()
    {
        BannerVisible = false;
        InterstitialsShown = 0;
    }
}
