// Stand-in for the ad service's banner: a plain stand-in that only records whether it is shown.
public static class AdBanner
{
    public static bool shown;
    public static void Hide() { shown = false; }
}
