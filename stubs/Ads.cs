// A plain stand-in for the ad network calls: it loads nothing and shows no ad.
public static class AdNetwork
{
	public static void loadAdNetwork ()
	{
	}
}

public static class AdMob
{
	public static void showInterstitial ()
	{
	}
}
