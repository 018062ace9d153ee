// Stand-in for the geo-location service that the game asks for the player's country, a server the
// game can't have here: it answers with this machine's region setting, or nothing where the
// machine has none.
public static class GeoLocation
{
    public static string GetCountryCode()
    {
        string region = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
        return region == "IV" ? string.Empty : region;
    }
}
