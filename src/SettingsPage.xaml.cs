/*
 * Settings screen that edits a working copy of the stored settings and writes it back whenever the
 * page disappears. LoadSettings clones the stored settings into the copy the controls bind to, and
 * Save copies it back, persists it and broadcasts update messages. Logout and account deletion
 * clear the image cache, end the session through LoginManager, broadcast update messages and pop
 * back, which triggers a save again.
 */
using rentazo.Droid;
using rentazo.DependencyServices;
using FFImageLoading;
using FFImageLoading.Cache;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    public partial class SettingsPage : ListBasePage
    {
        private Settings settings;
        /// <summary>
        /// Working copy bound to the controls, so edits don't touch settings until Save copies them
        /// across.
        /// </summary>
        private Settings settingsBound;

        public SettingsPage()
        {
            InitializeComponent();
            ((App)Application.Current).AddHomeButton(this);
			NavigationPage.SetBackButtonTitle(this, "");

            btnAdFree.IsVisible = false;

            maxVideoLength.ItemsSource = GetMaxVideoLengthSource();

            LoadSettings();
            
        }

        private void LoadSettings()
        {
            settings = SettingsDataManager.GetSettings();

            settingsBound = new Settings();
            settings.Clone(settingsBound);

            // All eight controls share one binding context, the working copy.
            this.maxVideoLength.BindingContext =
            this.saveMedia.BindingContext =
            this.maxStorageWeeks.BindingContext =
            this.techniqueInterval.BindingContext =
            this.rollInterval.BindingContext =
            this.beltInterval.BindingContext =
            this.tournamentInterval.BindingContext =
            this.seminarInterval.BindingContext =
            settingsBound;

            // Shows the version, then the build: version 2.1 and build 57 give "2.1 - 57".
            this.version.Text = string.Format("{0} - {1}", DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber(), DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber());
            this.userName.Text = LoginManager.UserName;
            this.email.Text = LoginManager.Email;
        }

        private void Save()
        {
            // Copy the edits back into the stored object, then persist that object.
            settingsBound.Clone(settings);
            SettingsDataManager.UpdateSettings(settings, true);

            // Each message carries a null item and is sent from the main page, so subscribers to
            // these five channels get a notice without a specific record.
            MessagingCenter.Send(Application.Current.MainPage, "UpdateTechnique", (Technique)null);
            MessagingCenter.Send(Application.Current.MainPage, "UpdateRoll", (Roll)null);
            MessagingCenter.Send(Application.Current.MainPage, "UpdateBelt", (Belt)null);
            MessagingCenter.Send(Application.Current.MainPage, "UpdateSeminar", (Seminar)null);
            MessagingCenter.Send(Application.Current.MainPage, "UpdateTournament", (Tournament)null);
        }

        private List<int> GetMaxVideoLengthSource()
        {
            var source = new List<int>();
            // The bound is inclusive, so there are 61 choices, 0 through 60.
            for (int i = 0; i <= 60; i++)
            {
                source.Add(i);
            }

            return source;
        }

        private async void reviewClicked(object sender, EventArgs e)
        {
            MainActivity.Instance.RateAndReview();
        }

        private async void removeAdsClicked(object sender, EventArgs e)
        {
            ((App)Application.Current).AdHeight = Statics.Ad_Banner_Height = 0;

            Statics.AdFreeStatus = 1;
            btnAdFree.IsVisible = false;
        }

        private async void logoutClicked(object sender, EventArgs e)
        {
            var answer = await DisplayActionSheet("Logout?", "Cancel", null, "Ok");
            // Only the "Cancel" answer stops here, and any other result goes on to log out.
            if (answer == "Cancel")
            {
                return;
            }

            // Clears every image cache level before the session ends.
            await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
            LoginManager.Logout();

            // Unlike Save, these are sent from this page and also cover notes, teams and media,
            // eight channels in all.
            MessagingCenter.Send<Page, Technique>(this, "UpdateTechnique", null);
            MessagingCenter.Send<Page, Roll>(this, "UpdateRoll", null);
            MessagingCenter.Send<Page, Belt>(this, "UpdateBelt", null);
            MessagingCenter.Send<Page, Seminar>(this, "UpdateSeminar", null);
            MessagingCenter.Send<Page, Tournament>(this, "UpdateTournament", null);
            MessagingCenter.Send<Page, Note>(this, "UpdateNote", null);
            MessagingCenter.Send<Page, Team>(this, "UpdateTeam", null);
            MessagingCenter.Send<Page, Media>(this, "UpdateMedia", null);

            // Popping back makes this page disappear, which runs Save.
            Application.Current.MainPage.Navigation.PopAsync();
        }

        private async void deleteClicked(object sender, EventArgs e)
        {
            var answer = await DisplayActionSheet("Delete Account?", "Cancel", "Ok");
            if (answer == "Cancel")
            {
                return;
            }

            await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
            // Awaited in order, so data deletion finishes before the account itself is deleted.
            await LoginManager.DeleteData();
            await LoginManager.DeleteAccount();

            MessagingCenter.Send<Page, Technique>(this, "UpdateTechnique", null);
            MessagingCenter.Send<Page, Roll>(this, "UpdateRoll", null);
            MessagingCenter.Send<Page, Belt>(this, "UpdateBelt", null);
            MessagingCenter.Send<Page, Seminar>(this, "UpdateSeminar", null);
            MessagingCenter.Send<Page, Tournament>(this, "UpdateTournament", null);
            MessagingCenter.Send<Page, Note>(this, "UpdateNote", null);
            MessagingCenter.Send<Page, Team>(this, "UpdateTeam", null);
            MessagingCenter.Send<Page, Media>(this, "UpdateMedia", null);

            Application.Current.MainPage.Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // Every disappearance persists the edits, including navigating away to other pages.
            Save();
            base.OnDisappearing();
            // After saving, the page releases its content and binding context and requests a
            // generation-1 collection.
            this.Content = null;
            this.BindingContext = null;
            GC.Collect(1);
        }
    }
}
