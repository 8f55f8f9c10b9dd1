using FFImageLoading;
using Xamarin.Forms;
using Java.IO;

namespace rentazo
{
    public static class Statics
    {
        public static int ToolbarHeight = 80;
        public static double Ad_Banner_Height = 80;
        public static int AdFreeStatus = 0;
        public static Java.IO.File   PICTUREDIR,
        PICTUREFILE;

        public static string GetAdPurchaseString()
        {
            // The restore text is shown only in the MayBePurchased state; every other state shows
            // the purchase price.
            if (AdFreeStatus == (int)AdFreeStatusType.MayBePurchased)
                return "Restore My Ad Free";
            else
                return "Remove My Ads $2.99";
        }

        public static string GetMaxString(string input, int maxLength)
        {
            if (input.Length <= maxLength)
                return input;
            // Input over maxLength characters comes back exactly maxLength long: 10
            // characters with maxLength 8 gives 5 characters plus "...". maxLength under 3 throws.
            return input.Substring(0, maxLength - 3) + "...";
        }
    }
}
