// Stand-in for the ironSource mediation SDK (IronSourceAdUnits): the names of the ad units.
public class IronSourceAdUnits
{
    public static string REWARDED_VIDEO
    {
        get { return "rewardedvideo"; }
    }

    public static string INTERSTITIAL
    {
        get { return "interstitial"; }
    }
}
