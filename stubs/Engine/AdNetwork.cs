// Stand-in for the ad network SDK behind AppoDealController: a banner that is shown or hidden, and
// a rewarded video that is always ready and, when shown, reports it was watched to the end.
namespace AdNetwork
{
    public interface IRewardedVideoListener
    {
        void OnRewardedVideoFinished();
    }

    public static class Ads
    {
        internal static bool bannerShown;

        internal static void Reset()
        {
            bannerShown = false;
        }

        public static void ShowBanner()
        {
            bannerShown = true;
        }

        public static void HideBanner()
        {
            bannerShown = false;
        }

        public static bool IsRewardedVideoReady()
        {
            return true;
        }

        public static void ShowRewardedVideo(IRewardedVideoListener listener)
        {
            listener.OnRewardedVideoFinished();
        }
    }
}
