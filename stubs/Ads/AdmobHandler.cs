// Stand-in for the game's AdMob wrapper, for running the game without the ad network: records the banner state and interstitials shown.
public static class AdmobHandler
{
    public static bool BannerVisible { get; private set; }

    public static int InterstitialsShown { get; private set; }

    public static void 귤()
    {
        BannerVisible = true;
    }

    public static void 궼()
    {
        BannerVisible = false;
    }

    public static void 금()
    {
        InterstitialsShown++;
    }

    public static void Reset()
    {
        BannerVisible = false;
        InterstitialsShown = 0;
    }
}
