// Stand-in for the AdMob ad plug-in, not the ad service: every request is filled at once (it
// raises the matching received event); creating a banner or displaying an interstitial prints
// an `ad:` line with its unit.
using System;

public enum AdMobBanner { SmartBannerPortrait }

public enum AdMobLocation { TopCenter, BottomCenter }

public static class AdMob
{
    public static event Action receivedAdEvent;
    public static event Action interstitialReceivedAdEvent;
    static string interstitialUnit;

    public static void init(string publisherId, string interstitialId) { }

    public static void createBanner(string unit, string tabletUnit, AdMobBanner type, AdMobLocation location)
    {
        Console.WriteLine("ad: banner " + unit + " at " + location);
        receivedAdEvent?.Invoke();
    }

    public static void destroyBanner() { }

    public static void requestInterstital(string unit, string tabletUnit)
    {
        interstitialUnit = unit;
        interstitialReceivedAdEvent?.Invoke();
    }

    public static void displayInterstital() => Console.WriteLine("ad: interstitial " + interstitialUnit);
}
