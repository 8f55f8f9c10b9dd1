/*
 * General in-app browser page whose address arrives by message rather than through the
 * constructor. A "SetBrowser" message from any Page loads the given URL, and the back, forward and
 * open-externally buttons work from the url field, which each finished navigation overwrites.
 * Leaving the page drops the subscription and tells the main page to turn media mode off.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    public partial class WebSitePage : ListBasePage
    {
        private string url;

        public WebSitePage()
        {
            InitializeComponent();
            // The page subscribes only here and unsubscribes in OnDisappearing, so an instance
            // that has disappeared ignores later SetBrowser messages.
            MessagingCenter.Subscribe<Page, string>(this, "SetBrowser", (sender,arg) =>
            {
                SetBrowser(arg);
            });
            ((App)Application.Current).AddHomeButton(this);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        public override void BackClicked(object sender, EventArgs e){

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
            Uri uri;
            // A null or relative url fails TryCreate, and then the click does nothing.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                Device.OpenUri(uri);
            }
        }

        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            bottomToolbar.SetButtonOneEnabled(Browser.CanGoBack);
            bottomToolbar.SetButtonTwoEnabled(Browser.CanGoForward);
            LoadingLabel.IsVisible = false;
            url = e.Url;
        }

        private void SetBrowser(string urlParm)
        {
            // The chained assignment keeps url equal to the requested source before navigation
            // finishes.
            Browser.Source = url = urlParm;
            Browser.VerticalOptions = LayoutOptions.FillAndExpand;

            bottomToolbar.SetButtonOneEnabled(Browser.CanGoBack);
            bottomToolbar.SetButtonTwoEnabled(Browser.CanGoForward);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<Page, string>(this, "SetBrowser");
            MessagingCenter.Send(Application.Current.MainPage, "SetMediaMode", false);
        }
    }
}
