// Stand-in for the ad network: prints each ad shown or hidden.
using System;

public class AdManager : Singleton<AdManager>
{
    /// <summary>Ads are on: the player has not paid to remove them.</summary>
    public static bool IsAd => true;

    public void BannerShow(string id) { Show("banner", id); }
    public void BannerHide(string id) { Hide("banner", id); }
    public void RectangleShow(string id) { Show("rectangle", id); }
    public void RectangleHide(string id) { Hide("rectangle", id); }

    public void FullScreenAdShow()
    {
        Console.Out.WriteLine("[ad] full-screen ad shown");
    }

    private static void Show(string kind, string id)
    {
        Console.Out.WriteLine("[ad] " + kind + " shown: " + id);
    }

    // string.Empty hides every ad of that kind.
    private static void Hide(string kind, string id)
    {
        Console.Out.WriteLine(string.IsNullOrEmpty(id) ? "[ad] all " + kind + "s hidden" : "[ad] " + kind + " hidden: " + id);
    }
}
