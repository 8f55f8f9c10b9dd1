/*
 * In-app browser page for a fixed shop address, with back, forward and open-externally buttons.
 * The url field starts as that address and is replaced by each finished navigation, so the
 * external-open button follows the page currently shown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    public partial class ShopPage : ListBasePage
    {
        private string url;

        public ShopPage()
        {
            InitializeComponent();
            ((App)Application.Current).AddHomeButton(this);
            NavigationPage.SetBackButtonTitle(this, "");

            Browser.Source = url = "https://apparel-shop.example";
            Browser.VerticalOptions = LayoutOptions.FillAndExpand;

            // Button one is back and button two is forward, and both are refreshed after each
            // navigation.
            bottomToolbar.SetButtonOneEnabled(Browser.CanGoBack);
            bottomToolbar.SetButtonTwoEnabled(Browser.CanGoForward);
        }

        public override void BackClicked(object sender, EventArgs e)
        {
            if (Browser.CanGoBack)
            {
                Browser.GoBack();
            }
        }

        public override void ForwardClicked(object sender, EventArgs e)
        {
            if (Browser.CanGoForward)
            {
                Browser.GoForward();
            }
        }

        public override void BrowserClicked(object sender, EventArgs e)
        {
            // new Uri throws UriFormatException if the recorded url isn't an absolute URI.
            var uri = new Uri(url);
            Device.OpenUri(uri);
        }

        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            bottomToolbar.SetButtonOneEnabled(Browser.CanGoBack);
            bottomToolbar.SetButtonTwoEnabled(Browser.CanGoForward);
            LoadingLabel.IsVisible = false;
            // Tracks the latest page for BrowserClicked.
            url = e.Url;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
