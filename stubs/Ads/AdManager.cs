// Stand-in for the ad network: prints each ad shown or hidden and keeps the set of ads on screen.
using System;
using System.Collections.Generic;
using System.Linq;

public class AdManager : Singleton<AdManager>
{
    /// <summary>Ads are on: the player has not paid to remove them.</summary>
    public static bool IsAd => true;

    private readonly List<string> banners = new List<string>();
    private readonly List<string> rectangles = new List<string>();

    public IEnumerable<string> Showing { get { return banners.Concat(rectangles); } }

    public void BannerShow(string id) { Show(banners, "banner", id); }
    public void BannerHide(string id) { Hide(banners, "banner", id); }
    public void RectangleShow(string id) { Show(rectangles, "rectangle", id); }
    public void RectangleHide(string id) { Hide(rectangles, "rectangle", id); }

    public void FullScreenAdShow()
    {
        Console.Out.WriteLine("[ad] full-screen ad shown");
    }

    private static void Show(List<string> list, string kind, string id)
    {
        if (!list.Contains(id)) list.Add(id);
        Console.Out.WriteLine("[ad] " + kind + " shown: " + id);
    }

    // string.Empty hides every ad of that kind.
    private static void Hide(List<string> list, string kind, string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            list.Clear();
            Console.Out.WriteLine("[ad] all " + kind + "s hidden");
            return;
        }
        list.Remove(id);
        Console.Out.WriteLine("[ad] " + kind + " hidden: " + id);
    }
}
