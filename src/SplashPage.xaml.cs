/*
 * Shows the splash page and, when it appears, checks the active network through Android's
 * ConnectivityManager. With no connected network it only shows a message; otherwise a repeating
 * two-second timer runs the first login, then broadcasts "AfterLogin" and "CallAfterSplash"
 * through MessagingCenter.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SplashPage : ContentPage
	{
		public SplashPage ()
		{
			InitializeComponent ();
		}

        Timer currentTimer;
		string userName = "";
		protected override async void OnAppearing()
		{
			base.OnAppearing();

            ConnectivityManager cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo netInfo = cm.ActiveNetworkInfo;

            // A null ActiveNetworkInfo means no default network, so both branches show the same
            // message and no timer starts, leaving the page on the splash.
            if (netInfo == null)
            {
                lblMsg.Text = "Required Internet Connection Not Available";
            }
            else if (!netInfo.IsConnected)
            {
                lblMsg.Text = "Required Internet Connection Not Available";
            }

            else
            {
                currentTimer = new Timer();
                currentTimer.Interval = 2000;
                currentTimer.Enabled = true;
                currentTimer.Elapsed += Timer_Elapsed;
                currentTimer.Start();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            currentTimer?.Dispose(); // a new one starts when the page appears again
            Content = null;
            BindingContext = null;
            GC.Collect(1);
        }

		async void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The shared counter is tested before it is incremented, so only the first tick across
			// every timer and page appearance logs in; later ticks only raise the counter.
			if (Constants.SPLASH_APPEAR_COUNTER++ == 0)
			{
				userName = LoginManager.GetUserName();
				await LoginManager.Login(userName);
				MessagingCenter.Send<Page, bool>(this, "AfterLogin", true);
				MessagingCenter.Send<Page, bool>(this, "CallAfterSplash", true);

			}
		}
	}
}
