/*
 * A Xamarin.Forms view whose only content is which of a fixed set of banner sizes to use,
 * defaulting to Standardbanner.
 */
using Xamarin.Forms;

namespace rentazo
{
    public class AdBanner : View
    {
        public enum Sizes
        {
            Standardbanner,
            LargeBanner,
            MediumRectangle,
            FullBanner,
            Leaderboard,
            SmartBannerPortrait
        }

        public Sizes Size { get; set; }
    }
}
