/*
 * Root of the application: it builds the themed navigation shell, shows a splash page, and exposes
 * the commands that pages bind to, since every page created here gets the App as its
 * BindingContext. Most coordination runs through MessagingCenter with MainPage, typed as Page, as
 * the sender. A handler pushes a page, then sends messages such as SetEditMode, SetNavigationMode
 * and one carrying a new record. Two shared flags, isEditMode and isListEditMode, hold one edit
 * state for whichever page is on top. Startup runs the constructor, then ShowSplashScreen, then
 * AfterSplash once CallAfterSplash arrives; AfterLogin refreshes cloud data after each login
 * message.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace rentazo
{
    public partial class App : Application
    {

        /// <summary>
        /// One flag for the whole app rather than one per page. The add handlers,
        /// GenericSetEditModeCommand and LeaveEditMode change it, and SetupHyperlink reads it.
        /// After AfterSplash runs, any Page can also set it through the SetMainEditMode message.
        /// </summary>
        public bool isEditMode; //if edit mode has been entered
        /// <summary>
        /// One flag shared by every list page. Each Edit... list handler flips it, so the same
        /// value carries from one list page to the next unless OnClickHome clears it or a
        /// SetMainListEditMode message sets it.
        /// </summary>
        public bool isListEditMode; //if select list items mode has been entered

        /// <summary>
        /// Set once in InitCommands from Statics.Ad_Banner_Height, so it is either 0 or 80. It is a
        /// plain property with no change notification, so bindings only see the value present when
        /// they first read it.
        /// </summary>
        public double AdHeight { get; set; }

        /// <summary>
        /// Filled once in InitCommands from Statics.GetAdPurchaseString. The private setter means
        /// only this class assigns it.
        /// </summary>
        public string AdBuyString { get; private set; }

        //globally available commands

        public Command cmdLogin       { get; private set; }
        public Command cmdHome        { get; private set; }
        public Command cmdDone        { get; private set; }
        public Command cmdWebSite     { get; private set; }
        public Command cmdShop        { get; private set; }
        public Command cmdSettings    { get; private set; }
        public Command cmdAdd         { get; private set; }
        public Command cmdShare       { get; private set; }
        public Command cmdTerms { get; private set; }
        public Command cmdTechniques { get; private set; }
        public Command cmdAddTechnique { get; private set; } 
        public Command cmdDeleteTechnique { get; private set; }
        public Command cmdEditTechniques { get; private set; }
        public Command cmdSelectAllTechniques { get; private set; }
        public Command cmdDeleteSelectedTechniques { get; private set; }
        public Command cmdRolls { get; private set; }
        public Command cmdAddRoll { get; private set; }
        public Command cmdDeleteRoll { get; private set; }
        public Command cmdEditRolls { get; private set; }
        public Command cmdSelectAllRolls { get; private set; }
        public Command cmdDeleteSelectedRolls { get; private set; }
        public Command cmdBelts { get; private set; }
        public Command cmdAddBelt { get; private set; }
        public Command cmdDeleteBelt { get; private set; }
        public Command cmdEditBelts { get; private set; }
        public Command cmdSelectAllBelts { get; private set; }
        public Command cmdDeleteSelectedBelts { get; private set; }
        public Command cmdSeminars { get; private set; }
        public Command cmdAddSeminar { get; private set; }
        public Command cmdDeleteSeminar { get; private set; }
        public Command cmdEditSeminars { get; private set; }
        public Command cmdSelectAllSeminars { get; private set; }
        public Command cmdDeleteSelectedSeminars { get; private set; }
        public Command cmdAddMedia { get; private set; }
        public Command cmdShowMedia { get; private set; }
        public Command cmdSelectMedia { get; private set; }
        public Command cmdSelectAllMedia { get; private set; }
        public Command cmdDeleteSelectedMedia { get; private set; }
        public Command cmdSaveSelectedMedia { get; private set; }
        public Command cmdSubmissions { get; private set; }
        public Command cmdAddSubmission { get; private set; }
        public Command cmdDeleteSubmission { get; private set; }
        public Command cmdEditSubmissions { get; private set; }
        public Command cmdSelectAllSubmissions { get; private set; }
        public Command cmdDeleteSelectedSubmissions { get; private set; }
        public Command cmdTournaments { get; private set; }
        public Command cmdAddTournament { get; private set; }
        public Command cmdDeleteTournament { get; private set; }
        public Command cmdEditTournaments { get; private set; }
        public Command cmdSelectAllTournaments { get; private set; }
        public Command cmdDeleteSelectedTournaments { get; private set; }
        public Command cmdMatches { get; private set; }
        public Command cmdAddMatch { get; private set; }
        public Command cmdDeleteMatch { get; private set; }
        public Command cmdEditMatches { get; private set; }
        public Command cmdSelectAllMatches { get; private set; }
        public Command cmdDeleteSelectedMatches { get; private set; }
        public Command cmdNotes { get; private set; }
        public Command cmdAddNote { get; private set; }
        public Command cmdDeleteNote { get; private set; }
        public Command cmdEditNotes { get; private set; }
        public Command cmdSelectAllNotes { get; private set; }
        public Command cmdDeleteSelectedNotes { get; private set; }
        public Command cmdTeams { get; private set; }
        public Command cmdAddTeam { get; private set; }
        public Command cmdDeleteTeam { get; private set; }
        public Command cmdEditTeams { get; private set; }
        public Command cmdSelectAllTeams { get; private set; }
        public Command cmdDeleteSelectedTeams { get; private set; }
        public Command cmdTeamMembers { get; private set; }
        public Command cmdAddTeamMember { get; private set; }
        public Command cmdDeleteTeamMember { get; private set; }
        public Command cmdEditTeamMembers { get; private set; }
        public Command cmdSelectAllTeamMembers { get; private set; }
        public Command cmdDeleteSelectedTeamMembers { get; private set; }
        public Command cmdAttendances { get; private set; }
        public Command cmdAddAttendance { get; private set; }
        public Command cmdDeleteAttendance { get; private set; }
        public Command cmdEditAttendances { get; private set; }
        public Command cmdSelectAllAttendances { get; private set; }
        public Command cmdDeleteSelectedAttendances { get; private set; }
        public Command cmdBeltPromotions { get; private set; }
        public Command cmdAddBeltPromotion { get; private set; }
        public Command cmdDeleteBeltPromotion { get; private set; }
        public Command cmdEditBeltPromotions { get; private set; }
        public Command cmdSelectAllBeltPromotions { get; private set; }
        public Command cmdDeleteSelectedBeltPromotions { get; private set; }
        public Command cmdAllMedia { get; private set; }
        

        /// <summary>
        /// The order matters: resources and commands must exist before any page binds to this App.
        /// The messaging subscriptions must also be in place before ShowSplashScreen creates the
        /// first pages that could send to them.
        /// </summary>
        public App()
        {
            InitializeComponent();

            // The command properties raise no change notification, so they are assigned here,
            // before ShowSplashScreen creates the first page that binds to them.
            InitCommands();

            DeleteMessages.Subscribe(this);

            // The FlowListView control library needs this initialization before any page that uses
            // one of its controls is built. That is why it comes before the splash and root pages
            // exist.
            DLToolkit.Forms.Controls.FlowListView.Init();

            // Registers the Xamvvm factory with this App before any page is created.
            XamvvmCore.SetCurrentFactory(new XamvvmFormsFactory(this, 6, true)); //initialize vvm

            isEditMode = false; //assume we start out in view mode rather than edit mode
            isListEditMode = false; //assume we start out in normal/view mode rather than bulk edit mode

            // LoginOrRegister sends "LoginScreen" when no user name is stored. This handler turns
            // that message into the "OnClickLogin" broadcast, so every login prompt goes through
            // one place.
            MessagingCenter.Subscribe<Xamarin.Forms.Page, bool>(this, "LoginScreen", (sender, arg) =>
            {
                OnClickLogin(); //start login process
            });

            // AfterLogin is subscribed twice, once for a CredentialsProvider sender and once for a
            // Page sender. MessagingCenter matches on the sender type, so either kind of sender
            // can start the data refresh.
            MessagingCenter.Subscribe<CredentialsProvider, bool>(this, "AfterLogin", (sender, arg) =>
            {
                AfterLogin();
            });

            MessagingCenter.Subscribe<Xamarin.Forms.Page, bool>(this, "AfterLogin", (sender, arg) =>
            {
                AfterLogin();
            });




            // Runs last, because it builds MainPage, and the handlers above reach MainPage only
            // when they are later called.
            ShowSplashScreen();
        }


        /// <summary>
        /// Because this is async void, callers cannot await it. An exception from any awaited step
        /// ends the rest of the chain and is raised on the synchronization context. The downloads
        /// run strictly one after another, in the order written, and S3 setup comes before the
        /// login check.
        /// </summary>
        async private void AfterLogin()
        {

            // Runs before the login check, so the S3 setup is attempted even when no user is
            // logged in.
            await S3Utils.InitS3();

            if (LoginManager.IsLoggedIn())
            {
                // Runs before any download starts. Only a logged-in user reaches this branch.
                SyncManager.AddOffLineFiles();

                //make sure we refresh any data we already have from the cloud and get any new data available

                await SettingsDataManager.DownloadSettings();

                // Each await finishes before the next one starts. For example, rolls are fetched
                // only after techniques complete, and settings come first of all.
                await TechniqueDataManager.DownloadTechniques();
                await RollDataManager.DownloadRolls();
                await RollSubmissionDataManager.DownloadRollSubmissions();
                await DataManager.BeltDataManager.DownloadListItems();
                await SeminarDataManager.DownloadSeminars();
                await TournamentDataManager.DownloadTournaments();
                await DataManager.MatchDataManager.DownloadListItems();
                await DataManager.TeamDataManager.DownloadListItems();
                await DataManager.TeamMemberDataManager.DownloadListItems();
                await DataManager.AttendanceDataManager.DownloadListItems();
                await DataManager.BeltPromotionDataManager.DownloadListItems();
                await NoteDataManager.DownloadNotes();
                // Called last, after every awaited download above has completed.
                MediaDataManager.DownloadMedias();

            }
        }

        /// <summary>
        /// Only OSAppTheme.Dark selects the dark theme. Light and Unspecified both fall through to
        /// the light theme. The method swaps the merged dictionaries, then replaces MainPage with a
        /// fresh NavigationPage. So any theme change resets navigation to a new root page.
        /// </summary>
        private void ApplyAppTheme(OSAppTheme themeRequest)
        {
            Theme theme = Theme.Default; //use default theme unless ...

            if (themeRequest == OSAppTheme.Dark) //...dark theme is requested
                theme = Theme.Dark; //...so use dark theme

            var mergedDic = Resources.MergedDictionaries;

            // If the merged dictionaries are null, the theme is left unchanged and no MainPage is
            // created. In that case the later push in ShowSplashScreen would have no MainPage to
            // use.
            if (mergedDic != null)
            {
                // Cleared first, so exactly one theme dictionary is present and its keys do not
                // mix with the previous theme's keys.
                mergedDic.Clear();

                if (theme == Theme.Default)
                    mergedDic.Add(new LightTheme());      //set window background using light theme
                else if (theme == Theme.Dark)

                    mergedDic.Add(new DarkTheme());       //set window background using dark theme
                else
                    mergedDic.Add(new LightTheme());      //set window background using ELSE light theme


                // Both keys are expected from the theme dictionary just added. The casts below
                // unbox to Color, so a theme without these keys fails there rather than quietly
                // using a default.
                Resources.TryGetValue("NavigationBarColor", out var navigationBarColor);
                Resources.TryGetValue("ButtonTextColor", out var buttonTextColor);

                //set the top bar background and text colors for the app using either light or dark theme

                var root = new rentazoPage { BindingContext = this };

                // The App becomes the root page's BindingContext, which gives the root page access
                // to every command defined here.
                MainPage = new NavigationPage(root)
                {
                    BarBackgroundColor = (Color)navigationBarColor,

                    BarTextColor = (Color)buttonTextColor

                };
            }


        }

        /// <summary>
        /// Theme setup has to come before the splash push, because ApplyAppTheme is what creates
        /// MainPage. The push itself is not awaited.
        /// </summary>
        public void ShowSplashScreen()
        {

            //work around ios bug for theme change

            RequestedThemeChanged += (s, a) =>
            {
                // Each theme change rebuilds MainPage through ApplyAppTheme, which drops whatever
                // pages were pushed.
                ApplyAppTheme(a.RequestedTheme);
            };

            // Clearing any user override makes RequestedTheme follow the operating system setting.
            UserAppTheme = OSAppTheme.Unspecified;

            // Builds the first MainPage from the current system theme.
            ApplyAppTheme(RequestedTheme);

            // The subscription must exist before the splash page is pushed, or a CallAfterSplash
            // sent early by the splash would be lost. The subscriber is the App, which outlives
            // the NavigationPage that a theme change replaces.
            MessagingCenter.Subscribe<Xamarin.Forms.Page, bool>(this, "CallAfterSplash", (sender, arg) =>
                {
                    AfterSplash(); //start the main page
                }
            );

            // The splash is pushed on top of the root page, not set as MainPage. That lets
            // AfterSplash reveal the root simply by popping it.
            SplashPage splash = new SplashPage();

            splash.BindingContext = this;

            // Hides the bar on the splash page only; the NavigationPage keeps its bar for the
            // pages pushed later.
            NavigationPage.SetHasNavigationBar(splash, false); //hide the navigation bar on the splash page

            MainPage.Navigation.PushAsync(splash);

        }

        /// <summary>
        /// Called through the CallAfterSplash message. It registers the subscriptions that let any
        /// Page set the two shared flags, then removes the splash page. If no user is logged in, it
        /// also seeds the demo note.
        /// </summary>
        public void AfterSplash()
        {
            //get global notifications here

            MessagingCenter.Subscribe<Xamarin.Forms.Page, bool>(this, "SetMainEditMode", (sender, arg) =>
            {
                // Copies the sender's value directly into the shared flag. This changes only the
                // flag: no toolbar buttons are added or removed.
                isEditMode = arg;
            });

            //get global notifications here
            
            MessagingCenter.Subscribe<Xamarin.Forms.Page, bool>(this, "SetMainListEditMode", (sender, arg) =>
            {
                isListEditMode = arg;
            });



            // MessagingCenter runs a handler on the sender's thread. Posting the pop to the main
            // thread keeps the navigation change on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                MainPage.Navigation.PopAsync();
            });

            // Logged-in users skip the demo note, because AfterLogin loads their real notes
            // instead.
            if (!LoginManager.IsLoggedIn())
            {
                //start the special note events here. We will use them as demos for the user

                NoteDataManager.AddSpecialNote();

                // The cast of null to Note makes the message's argument type Note. MessagingCenter
                // matches sender type, argument type and message name, so only subscribers
                // registered for Page and Note receive this update.
                MessagingCenter.Send(MainPage, "UpdateNote", (Note)(null));
            }

        }

        /// <summary>
        /// Besides creating the commands, this captures the ad settings once, at startup. Each
        /// Command is built from a parameterless Action, so it ignores any CommandParameter and is
        /// always executable.
        /// </summary>
        void InitCommands()
        {

            // Worked example: when AdFreeStatus is 1, the banner height is 0. Any other value,
            // including 0, gives a height of 80.
            Statics.Ad_Banner_Height = Statics.AdFreeStatus == 1 ? 0 : 80;

            // Copies the value computed just above, so AdHeight and Statics.Ad_Banner_Height agree
            // when the app starts.
            AdHeight = Statics.Ad_Banner_Height;

            AdBuyString = Statics.GetAdPurchaseString();


            //globally available commands

            cmdLogin = new Command(OnClickLogin);
            cmdHome = new Command(OnClickHome);
            cmdDone = new Command(OnClickDone);
            cmdWebSite = new Command(OnClickWebSite);
            cmdShop = new Command(OnClickShop);
            cmdSettings = new Command(OnClickSettings);
            cmdAdd = new Command(OnClickAdd);
            cmdShare = new Command(OnClickShare);
            cmdTerms = new Command(OnClickTerms);
            cmdTechniques = new Command(OnClickTechniques);
            cmdAddTechnique = new Command(OnClickAddTechnique);
            cmdDeleteTechnique = new Command(OnClickDeleteTechnique);
            cmdEditTechniques = new Command(OnClickEditTechniques);
            cmdSelectAllTechniques = new Command(OnClickSelectAllTechniques);
            cmdDeleteSelectedTechniques = new Command(OnClickDeleteSelectedTechniques);
            cmdRolls = new Command(OnClickRolls);
            cmdAddRoll = new Command(OnClickAddRoll);
            cmdDeleteRoll = new Command(OnClickDeleteRoll);
            cmdEditRolls = new Command(OnClickEditRolls);
            cmdSelectAllRolls = new Command(OnClickSelectAllRolls);
            cmdDeleteSelectedRolls = new Command(OnClickDeleteSelectedRolls);
            cmdBelts = new Command(OnClickBelts);
            cmdAddBelt = new Command(OnClickAddBelt);
            cmdDeleteBelt = new Command(OnClickDeleteBelt);
            cmdEditBelts = new Command(OnClickEditBelts);
            cmdSelectAllBelts = new Command(OnClickSelectAllBelts);
            cmdDeleteSelectedBelts = new Command(OnClickDeleteSelectedBelts);
            cmdSeminars = new Command(OnClickSeminars);
            cmdAddSeminar = new Command(OnClickAddSeminar);
            cmdDeleteSeminar = new Command(OnClickDeleteSeminar);
            cmdEditSeminars = new Command(OnClickEditSeminars);
            cmdSelectAllSeminars = new Command(OnClickSelectAllSeminars);
            cmdDeleteSelectedSeminars = new Command(OnClickDeleteSelectedSeminars);           
            cmdAddMedia = new Command(OnClickAddMedia);
            cmdShowMedia = new Command(OnClickShowMedia);
            cmdSelectMedia = new Command(OnClickSelectMedia);
            cmdSelectAllMedia = new Command(OnClickSelectAllMedia);
            cmdDeleteSelectedMedia = new Command(OnClickDeleteSelectedMedia);
            cmdSaveSelectedMedia = new Command(OnClickSaveSelectedMedia);
            cmdSubmissions = new Command(OnClickSubmissions);
            cmdAddSubmission = new Command(OnClickAddSubmission);
            cmdDeleteSubmission = new Command(OnClickDeleteSubmission);
            cmdEditSubmissions = new Command(OnClickEditSubmissions);
            cmdSelectAllSubmissions = new Command(OnClickSelectAllSubmissions);
            cmdDeleteSelectedSubmissions = new Command(OnClickDeleteSelectedSubmissions);
            cmdTournaments = new Command(OnClickTournaments);
            cmdAddTournament = new Command(OnClickAddTournament);
            cmdDeleteTournament = new Command(OnClickDeleteTournament);
            cmdEditTournaments = new Command(OnClickEditTournaments);
            cmdSelectAllTournaments = new Command(OnClickSelectAllTournaments);
            cmdDeleteSelectedTournaments = new Command(OnClickDeleteSelectedTournaments);
            cmdMatches = new Command(OnClickMatches);
            cmdAddMatch = new Command(OnClickAddMatch);
            cmdDeleteMatch = new Command(OnClickDeleteMatch);
            cmdEditMatches = new Command(OnClickEditMatches);
            cmdSelectAllMatches = new Command(OnClickSelectAllMatches);
            cmdDeleteSelectedMatches = new Command(OnClickDeleteSelectedMatches);
            cmdNotes = new Command(OnClickNotes);
            cmdAddNote = new Command(OnClickAddNote);
            cmdDeleteNote = new Command(OnClickDeleteNote);
            cmdEditNotes = new Command(OnClickEditNotes);
            cmdSelectAllNotes = new Command(OnClickSelectAllNotes);
            cmdDeleteSelectedNotes = new Command(OnClickDeleteSelectedNotes);
            cmdTeams = new Command(OnClickTeams);
            cmdAddTeam = new Command(OnClickAddTeam);
            cmdDeleteTeam = new Command(OnClickDeleteTeam);
            cmdEditTeams = new Command(OnClickEditTeams);
            cmdSelectAllTeams = new Command(OnClickSelectAllTeams);
            cmdDeleteSelectedTeams = new Command(OnClickDeleteSelectedTeams);
            cmdTeamMembers = new Command(OnClickTeamMembers);
            cmdAddTeamMember = new Command(OnClickAddTeamMember);
            cmdDeleteTeamMember = new Command(OnClickDeleteTeamMember);
            cmdEditTeamMembers = new Command(OnClickEditTeamMembers);
            cmdSelectAllTeamMembers = new Command(OnClickSelectAllTeamMembers);
            cmdDeleteSelectedTeamMembers = new Command(OnClickDeleteSelectedTeamMembers);
            cmdAttendances = new Command(OnClickAttendances);
            cmdAddAttendance = new Command(OnClickAddAttendance);
            cmdDeleteAttendance = new Command(OnClickDeleteAttendance);
            cmdEditAttendances = new Command(OnClickEditAttendances);
            cmdSelectAllAttendances = new Command(OnClickSelectAllAttendances);
            cmdDeleteSelectedAttendances = new Command(OnClickDeleteSelectedAttendances);
            cmdBeltPromotions = new Command(OnClickBeltPromotions);
            cmdAddBeltPromotion = new Command(OnClickAddBeltPromotion);
            cmdDeleteBeltPromotion = new Command(OnClickDeleteBeltPromotion);
            cmdEditBeltPromotions = new Command(OnClickEditBeltPromotions);
            cmdSelectAllBeltPromotions = new Command(OnClickSelectAllBeltPromotions);
            cmdDeleteSelectedBeltPromotions = new Command(OnClickDeleteSelectedBeltPromotions);
            cmdAllMedia = new Command(OnClickAllMedia);
            

        }

        /// <summary>
        /// Clears any active record and filters before the push, so MediaPage opens on the full
        /// media set and not one scoped to an earlier technique, roll or other item.
        /// </summary>
        void OnClickAllMedia()
        {
            MediaDataManager.ResetActiveObjectsAndFilters();

            MainPage.Navigation.PushAsync(new MediaPage { BindingContext = this });
        }

        /// <summary>
        /// The test uses the stack as it stands when this is called. With only the root page on the
        /// stack, no button is added. Inserting at ToolbarItems.Count appends the button after any
        /// existing items.
        /// </summary>
        public void AddHomeButton(ContentPage page)
        {
            //home button

            if (MainPage.Navigation.NavigationStack.Count > 1)
            {
                var item = new ToolbarItem();

                // The button runs cmdHome, which leaves both edit modes and pops back to the root
                // page.
                item.Icon = "home.png";
                item.Command = cmdHome;

                page.ToolbarItems.Insert(page.ToolbarItems.Count, item);

            }
        }

        /// <summary>
        /// The Done item is found again only by its Text, so this label must stay identical to the
        /// string RemoveDoneButton compares against.
        /// </summary>
        public void AddDoneButton(Page page)
        {
            ToolbarItem item = new ToolbarItem();

            item.Text = "Done";
            item.Command = cmdDone;

            page.ToolbarItems.Insert(page.ToolbarItems.Count, item);
        }

        /// <summary>
        /// Matches items by their exact "Done" text, the label set by AddDoneButton. LeaveEditMode
        /// calls this when editing ends.
        /// </summary>
        public void RemoveDoneButton(Page page)
        {
            for (int ix = 0; ix < page.ToolbarItems.Count; ix++)
            {
                ToolbarItem item = page.ToolbarItems[ix];

                if (item.Text == "Done")
                {
                    page.ToolbarItems.Remove(item);
                }
            }
        }

        public void AddLoginButton(ContentPage page)
        {
            string userName = LoginManager.GetUserName();
        }

        /// <summary>
        /// The App does not navigate here; it only broadcasts "OnClickLogin" with MainPage as the
        /// sender, and whoever subscribes performs the login.
        /// </summary>
        public void OnClickLogin()
        {
            MessagingCenter.Send(MainPage, "OnClickLogin", true);
        }

        /// <summary>
        /// Both flags are cleared here because popping to the root discards the pages that were
        /// editing. The active media record and filters are reset too, so the next media view
        /// starts unscoped. PopToRootAsync is not awaited.
        /// </summary>
        void OnClickHome()
        {

            isEditMode = false; //if edit mode has been entered
            isListEditMode = false; //if select list items mode has been entered

            MediaDataManager.ResetActiveObjectsAndFilters();

            MainPage.Navigation.PopToRootAsync();
        }

        void OnClickWebSite()
        {
            LoginManager.RemoveLoginButton();

            OpenWebSite("https://www.grapplinglog.example");
        }


        /// <summary>
        /// The push is awaited before SetBrowser is sent. That way the URL message goes out only
        /// after WebSitePage is already on the navigation stack.
        /// </summary>
        public async void OpenWebSite(string url)
        {

            await MainPage.Navigation.PushAsync(new WebSitePage { BindingContext = this });

            MessagingCenter.Send(MainPage, "SetBrowser", url);

        }


        void OnClickShop()
        {

            LoginManager.RemoveLoginButton();

            MainPage.Navigation.PushAsync(new ShopPage { BindingContext = this });
        }

        /// <summary>
        /// A non-empty stored user name counts as logged in. Otherwise this sends "LoginScreen",
        /// which the constructor's subscription turns into OnClickLogin, and returns false at once.
        /// It does not wait for the login to finish, so callers simply stop.
        /// </summary>
        bool LoginOrRegister()
        {
            string userName = LoginManager.GetUserName();

            if (string.IsNullOrEmpty(userName))
            {
                MessagingCenter.Send(MainPage, "LoginScreen", true);

                return false;
            }

            return true;
        }


        void OnClickSettings()
        {

            // Unlike most handlers here, a failed check just returns, without popping the current
            // page.
            if (!LoginOrRegister()) //will not return unless logged in
                return;

            MainPage.Navigation.PushAsync(new SettingsPage { BindingContext = this });
        }

        void OnClickTechniques()
        {
            MainPage.Navigation.PushAsync(new TechniquesPage { BindingContext = this });
        }

        /// <summary>
        /// This is the pattern every Add... handler follows. If not logged in, it pops the top page
        /// and stops. Otherwise it awaits the push of the edit page, sets isEditMode and broadcasts
        /// it, then sends the new record. Because the push is awaited, the new page is on the stack
        /// before the messages go out.
        /// </summary>
        public async void OnClickAddTechnique()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditTechniquePage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            // The flag is set before this send, so the shared state and the message always agree.
            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Technique technique = TechniqueDataManager.GetNewTechnique();

            // The explicit type arguments fix the message signature to Page and Technique, and
            // subscribers must use the same pair to receive it.
            MessagingCenter.Send<Xamarin.Forms.Page, Technique>(MainPage, "SetTechnique", technique); //parameter could be null or an object

            // Makes the new technique the active media target, so media added while this page is
            // open belongs to it.
            MediaDataManager.SetActiveTechnique(technique);
        }

        void OnClickDeleteTechnique()
        {

        }


        void OnClickRolls()
        {

            MainPage.Navigation.PushAsync(new RollsPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique, for a roll, which also becomes the active media
        /// target.
        /// </summary>
        public async void OnClickAddRoll()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditRollPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Roll roll = RollDataManager.GetNewRoll();

            MessagingCenter.Send<Xamarin.Forms.Page, Roll>(MainPage, "SetRoll", roll); //parameter could be null or an object

            MediaDataManager.SetActiveRoll(roll);
        }




        void OnClickDeleteRoll()
        {

        }


        void OnClickBelts()
        {

            MainPage.Navigation.PushAsync(new BeltsPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The one difference is that every new belt is given the
        /// color "White" before it is broadcast and made the active media target.
        /// </summary>
        public async void OnClickAddBelt()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditBeltPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Belt belt = DataManager.BeltDataManager.GetNewBelt();

            // Set before SetBelt is sent, so the page receives the belt with its color already
            // filled in.
            belt.Color = "White"; //set the belt to white on create

            MessagingCenter.Send(MainPage, "SetBelt", belt); //parameter could be null or an object

            MediaDataManager.SetActiveBelt(belt);
        }

        void OnClickDeleteBelt()
        {

        }



        void OnClickSeminars()
        {
            MainPage.Navigation.PushAsync(new SeminarsPage { BindingContext = this });
        }


        /// <summary>
        /// Same flow as OnClickAddTechnique, for a seminar, which also becomes the active media
        /// target.
        /// </summary>
        public async void OnClickAddSeminar()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditSeminarPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Seminar seminar = SeminarDataManager.GetNewSeminar();

            MessagingCenter.Send(MainPage, "SetSeminar", seminar); //parameter could be null or an object

            MediaDataManager.SetActiveSeminar(seminar);
        }

        void OnClickDeleteSeminar()
        {

        }



        /// <summary>
        /// SetMediaMode is sent before the prompt, so it goes out even if the user then cancels.
        /// </summary>
        public async void OnClickAddMedia()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            MessagingCenter.Send(MainPage, "SetMediaMode", true); //in add media mode

            string result = await MainPage.DisplayActionSheet("Take Picture or Video?", "Cancel", null, "Picture", "Video");

            if (result == "Cancel")
                return;

            // Only "Picture" gives true. Every other result that is not "Cancel", "Video"
            // included, gives false.
            bool action = result == "Picture";

            MessagingCenter.Send(MainPage, "OnClickAddMedia", action);  //true for picture, false for video
        }

        void OnClickShowMedia()
        {
            MessagingCenter.Send(MainPage, "SetMediaMode", true); //in add media mode

            MainPage.Navigation.PushAsync(new MediaPage { BindingContext = this });
        }

        /// <summary>
        /// Each call flips the shared list-edit flag and broadcasts the new value. Starting from
        /// false, one tap gives true and a second tap gives false again. The same flow is used by
        /// every Edit... list handler below.
        /// </summary>
        public void OnClickSelectMedia()
        {

            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;


            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);

        }

        void OnClickSelectAllMedia()
        {
            

        }



        void OnClickDeleteSelectedMedia()
        {

        }

        void OnClickSaveSelectedMedia()
        {

        }


        /// <summary>
        /// Toggles the same shared isListEditMode flag used by every list page, so the techniques
        /// list starts from whatever state another list left it in.
        /// </summary>
        void OnClickEditTechniques()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;


            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }

        void OnClickSelectAllTechniques()
        {

        }



        void OnClickDeleteSelectedTechniques()
        {

        }



        /// <summary>
        /// Same toggle-and-broadcast flow as OnClickEditTechniques, applied to the rolls list.
        /// </summary>
        void OnClickEditRolls()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }

        void OnClickSelectAllRolls()
        {

        }



        void OnClickDeleteSelectedRolls()
        {

        }

        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the belts list.
        /// </summary>
        void OnClickEditBelts()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }

        void OnClickSelectAllBelts()
        {

        }



        void OnClickDeleteSelectedBelts()
        {

        }



        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the seminars list.
        /// </summary>
        void OnClickEditSeminars()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }




        void OnClickSelectAllSeminars()
        {

        }




        void OnClickDeleteSelectedSeminars()
        {

        }

        void OnClickShare()
        {
            MessagingCenter.Send(MainPage, "OnClickShare", true);
        }

        /// <summary>
        /// The login check happens once, up front. After that, the chosen label is dispatched to a
        /// handler. Five choices go to the Quick variants, which are mostly async void and are not
        /// awaited here, so this method returns before their pages are pushed.
        /// </summary>
        public async void OnClickAdd()
        {
           
            if (!LoginOrRegister()) //will not return unless logged in
                return;

            // The thirteen labels here must match the case strings below exactly. Cancel, or any
            // label without a case, falls through the switch and does nothing.
            string result = await MainPage.DisplayActionSheet("Add...", "Cancel", null,
                    "Media", "Technique", "Roll", "Roll Submission", "Belt",
                    "Seminar", "Tournament", "Match", "Training Note", "Team", "Team Member", "Attendance", "Belt Promotion");

            switch (result)
            {
                case "Media":
                    OnClickAddMedia();
                    break;

                case "Technique":
                    OnClickAddTechnique();
                    break;

                case "Roll":
                    OnClickAddRoll();
                    break;

                case "Belt":
                    OnClickAddBelt();
                    break;

                case "Seminar":
                    OnClickAddSeminar();
                    break;

                case "Tournament":
                    OnClickAddTournament();
                    break;

                case "Training Note":
                    OnClickAddNote();
                    break;

                case "Team":
                    OnClickAddTeam();
                    break;

                case "Attendance":
                    OnClickAddQuickAttendance();
                    break;

                case "Belt Promotion":
                    OnClickAddQuickBeltPromotion();
                    break;

                case "Roll Submission":
                    OnClickAddQuickRollSubmission();
                    break;

                case "Match":
                    OnClickAddQuickMatch();
                    break;

                case "Team Member":
                    OnClickAddQuickTeamMember();
                    break;

            }
        }


        void OnClickTerms()
        {

        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        /// <summary>
        /// SetMediaMode goes out before the list page is pushed, so it reaches only subscribers
        /// that already exist.
        /// </summary>
        void OnClickSubmissions()
        {

            MessagingCenter.Send(MainPage, "SetMediaMode", true); //in add media mode

            MainPage.Navigation.PushAsync(new SubmissionsPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The new roll submission is dated with the current
        /// local time before it is sent.
        /// </summary>
        public async void OnClickAddSubmission()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditSubmissionPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            RollSubmission rollSubmission = RollSubmissionDataManager.GetNewRollSubmission();

            // DateTime.Now is local time, so the record takes the device's time zone.
            rollSubmission.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetRollSubmission", rollSubmission); //parameter could be null or an object
        }

        void OnClickDeleteSubmission()
        {

        }

        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the submissions list.
        /// </summary>
        void OnClickEditSubmissions()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }



        void OnClickSelectAllSubmissions()
        {

        }



        void OnClickDeleteSelectedSubmissions()
        {

        }


        void OnClickTournaments()
        {

            MainPage.Navigation.PushAsync(new TournamentsPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique, for a tournament, which also becomes the active media
        /// target.
        /// </summary>
        public async void OnClickAddTournament()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditTournamentPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Tournament tournament = TournamentDataManager.GetNewTournament();

            MessagingCenter.Send(MainPage, "SetTournament", tournament); //parameter could be null or an object

            MediaDataManager.SetActiveTournament(tournament);
        }

        void OnClickDeleteTournament()
        {

        }

        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the tournaments list.
        /// </summary>
        void OnClickEditTournaments()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }



        void OnClickSelectAllTournaments()
        {

        }



        void OnClickDeleteSelectedTournaments()
        {

        }


        void OnClickMatches()
        {
            MessagingCenter.Send(MainPage, "SetMediaMode", true); //in add media mode

            MainPage.Navigation.PushAsync(new MatchesPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The new match is stamped with the current local time
        /// before SetMatch is sent.
        /// </summary>
        public async void OnClickAddMatch()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditMatchPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Match match = DataManager.MatchDataManager.GetNewMatch();

            match.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetMatch", match); //parameter could be null or an object

        }


        void OnClickDeleteMatch()
        {

        }

        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the matches list.
        /// </summary>
        void OnClickEditMatches()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }



        void OnClickSelectAllMatches()
        {

        }



        void OnClickDeleteSelectedMatches()
        {

        }


        void OnClickNotes()
        {

            MainPage.Navigation.PushAsync(new NotesPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The note is dated now, then made the active media
        /// target after it is sent.
        /// </summary>
        public async void OnClickAddNote()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditNotePage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Note note = NoteDataManager.GetNewNote();

            note.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetNote", note); //parameter could be null or an object

            MediaDataManager.SetActiveNote(note);
        }

        void OnClickDeleteNote()
        {

        }

        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the notes list.
        /// </summary>
        void OnClickEditNotes()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }



        void OnClickSelectAllNotes()
        {

        }



        void OnClickDeleteSelectedNotes()
        {

        }

        void OnClickTeams()
        {
            MainPage.Navigation.PushAsync(new TeamsPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The team is dated now, then made the active media
        /// target.
        /// </summary>
        public async void OnClickAddTeam()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditTeamPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Team team = DataManager.TeamDataManager.GetNewTeam();

            team.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetTeam", team); //parameter could be null or an object

            MediaDataManager.SetActiveTeam(team);

        }


        void OnClickDeleteTeam()
        {

        }


        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the teams list.
        /// </summary>
        void OnClickEditTeams()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }

        void OnClickSelectAllTeams()
        {

        }


        void OnClickDeleteSelectedTeams()
        {

        }

        void OnClickTeamMembers()
        {

            MessagingCenter.Send(MainPage, "SetMediaMode", true); //in add media mode

            MainPage.Navigation.PushAsync(new TeamMembersPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The team member is dated now, then made the active
        /// media target.
        /// </summary>
        public async void OnClickAddTeamMember()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditTeamMemberPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            TeamMember teamMember = DataManager.TeamMemberDataManager.GetNewTeamMember();

            teamMember.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetTeamMember", teamMember); //parameter could be null or an object

            MediaDataManager.SetActiveTeamMember(teamMember);
        }

        void OnClickDeleteTeamMember()
        {

        }


        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the team members list.
        /// </summary>
        void OnClickEditTeamMembers()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }

        void OnClickSelectAllTeamMembers()
        {

        }


        void OnClickDeleteSelectedTeamMembers()
        {

        }


        void OnClickAttendances()
        {

            MessagingCenter.Send(MainPage, "SetMediaMode", true); //in add media mode

            MainPage.Navigation.PushAsync(new AttendancesPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The attendance record is dated with the current local
        /// time.
        /// </summary>
        public async void OnClickAddAttendance()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditAttendancePage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Attendance attendance = DataManager.AttendanceDataManager.GetNewAttendance();

            attendance.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetAttendance", attendance); //parameter could be null or an object
        }

        void OnClickDeleteAttendance()
        {

        }

        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the attendances list.
        /// </summary>
        void OnClickEditAttendances()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }



        void OnClickSelectAllAttendances()
        {

        }



        void OnClickDeleteSelectedAttendances()
        {

        }



        void OnClickBeltPromotions()
        {

            MessagingCenter.Send(MainPage, "SetMediaMode", true); //in add media mode

            MainPage.Navigation.PushAsync(new BeltPromotionsPage { BindingContext = this });
        }

        /// <summary>
        /// Same flow as OnClickAddTechnique. The belt promotion is dated with the current local
        /// time.
        /// </summary>
        public async void OnClickAddBeltPromotion()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            await MainPage.Navigation.PushAsync(new AddEditBeltPromotionPage { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            BeltPromotion beltPromotion = DataManager.BeltPromotionDataManager.GetNewBeltPromotion();

            beltPromotion.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetBeltPromotion", beltPromotion); //parameter could be null or an object
        }

        void OnClickDeleteBeltPromotion()
        {

        }

        /// <summary>
        /// Same toggle-and-broadcast flow, applied to the belt promotions list.
        /// </summary>
        void OnClickEditBeltPromotions()
        {
            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            //toggle the edit list mode on and off
            isListEditMode = !isListEditMode;

            MessagingCenter.Send(MainPage, "SetListEditMode", isListEditMode);
        }



        void OnClickSelectAllBeltPromotions()
        {

        }



        void OnClickDeleteSelectedBeltPromotions()
        {

        }
        
        /// <summary>
        /// Reached from OnClickAdd. On a failed login check it just returns, without popping a
        /// page.
        /// </summary>
        public async void OnClickAddQuickRollSubmission()
        {

            if (!LoginOrRegister()) //will not return unless logged in
            {

                return;
            }

            await MainPage.Navigation.PushAsync(new QuickAddRollSubmission { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            RollSubmission rollSubmission = RollSubmissionDataManager.GetNewRollSubmission();

            MessagingCenter.Send(MainPage, "SetRollSubmission", rollSubmission); //parameter could be null or an object

            // Runs after the record is sent, so media selection is cleared and not tied to the new
            // submission.
            MediaDataManager.ResetActiveObjectsAndFilters();
        }

        /// <summary>
        /// This handler runs no login check of its own. From OnClickAdd, the caller has already
        /// checked.
        /// </summary>
        public async void OnClickAddQuickMatch()
        {

            await MainPage.Navigation.PushAsync(new QuickAddMatch { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Match match = DataManager.MatchDataManager.GetNewMatch();

            MessagingCenter.Send(MainPage, "SetMatch", match); //parameter could be null or an object

            MediaDataManager.ResetActiveObjectsAndFilters();
        }


        /// <summary>
        /// Here the reset runs before the push, while the other Quick handlers run it after sending
        /// the record.
        /// </summary>
        public async void OnClickAddQuickTeamMember()
        {
            MediaDataManager.ResetActiveObjectsAndFilters();

            await MainPage.Navigation.PushAsync(new QuickAddTeamMember { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            TeamMember teamMember = DataManager.TeamMemberDataManager.GetNewTeamMember();

            teamMember.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetTeamMember", teamMember); //parameter could be null or an object
        }

        /// <summary>
        /// Like OnClickAddQuickMatch, this relies on the caller for the login check.
        /// </summary>
        public async void OnClickAddQuickAttendance()
        {

            await MainPage.Navigation.PushAsync(new QuickAddAttendance { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            Attendance attendance = DataManager.AttendanceDataManager.GetNewAttendance();

            attendance.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetAttendance", attendance); //parameter could be null or an object

            MediaDataManager.ResetActiveObjectsAndFilters();
        }

        /// <summary>
        /// Follows the same order as OnClickAddQuickAttendance, with the record dated now before it
        /// is sent.
        /// </summary>
        public async void OnClickAddQuickBeltPromotion()
        {
            
            await MainPage.Navigation.PushAsync(new QuickAddBeltPromotion { BindingContext = this });

            //new additions starts in edit state

            isEditMode = true;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

            MessagingCenter.Send(MainPage, "SetNavigationMode", true);

            BeltPromotion beltPromotion = DataManager.BeltPromotionDataManager.GetNewBeltPromotion();

            beltPromotion.Date = DateTime.Now;

            MessagingCenter.Send(MainPage, "SetBeltPromotion", beltPromotion); //parameter could be null or an object

            MediaDataManager.ResetActiveObjectsAndFilters();
        }

        /// <summary>
        /// Shows the item only while counter is positive. With counter 0, an item on the page is
        /// removed. With counter 3, an absent item gets a command and is added. A positive counter
        /// with the item already present leaves the toolbar unchanged.
        /// </summary>
        public void HandleEditButton(Page page, ToolbarItem item, int counter)
        {
            if (counter == 0 && page.ToolbarItems.Contains(item))
            {
                page.ToolbarItems.Remove(item);

                return;
            }
            else if (counter > 0 && !page.ToolbarItems.Contains(item))
            {
                item.Command = cmdEditTechniques;

                page.ToolbarItems.Add(item);
            }
        }

        /// <summary>
        /// Finds at most one link in the notes, and only when not in edit mode. In edit mode the
        /// label is emptied and hidden, so the raw text can be edited without a tap target. When
        /// not in edit mode, notes must not be null, because Regex.Matches throws on null input.
        /// </summary>
        public void SetupHyperlink(ref Label linkLabel, string notes)
        {

            string link = "";

            if (!isEditMode)
            {

                Regex r = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);

                foreach (System.Text.RegularExpressions.Match result in r.Matches(notes))
                {
                    link = " Tap to follow link: " + result.Value;
                    // Stops after the first match, so later links in the same notes are never
                    // shown.
                    break;
                }
            }

            linkLabel.Text = link;
            // Every visual property follows whether a link was found. With no link, the label is
            // hidden, given 0 height and made transparent. With a link, it is shown 37 units tall
            // on a light gray background.
            linkLabel.IsVisible = link != "";
            linkLabel.HeightRequest = link == "" ? 0 : 37;
            linkLabel.BackgroundColor = link == "" ? Color.Transparent : Color.LightGray;


        }

        /// <summary>
        /// The top page is the last entry in the navigation stack. With three pages on the stack,
        /// Count - 1 is 2, which picks the page the user sees.
        /// </summary>
        void OnClickDone()
        {

            int cnt = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 1;

            Page page = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[cnt];

            LeaveEditMode(page);
        }

        /// <summary>
        /// Does nothing unless the app is in edit mode, so a repeated Done tap is harmless.
        /// Otherwise it removes the Done button from the given page, sets the flag to false and
        /// broadcasts it.
        /// </summary>
        public void LeaveEditMode(Xamarin.Forms.Page page)
        {


            if (!isEditMode)
                return;

            RemoveDoneButton(page);

            // The early return above means the flag is true at this point, so flipping it always
            // gives false.
            isEditMode = !isEditMode;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);

        }

        /// <summary>
        /// Has the (object, EventArgs) shape, so it can be attached directly as an event handler.
        /// It only enters edit mode; leaving edit mode goes through Done and LeaveEditMode.
        /// </summary>
        public void GenericSetEditModeCommand(System.Object sender, EventArgs e)
        {
            
            if (isEditMode)
                return;

            if (!LoginOrRegister()) //will not return unless logged in
            {
                MainPage.Navigation.PopAsync();

                return;
            }

            // Like OnClickDone, this picks the top page at index Count - 1 to receive the Done
            // button.
            int cnt = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 1;

            Page page = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[cnt];

            AddDoneButton(page);

            //toggle the edit mode on and off

            isEditMode = !isEditMode;

            MessagingCenter.Send(MainPage, "SetEditMode", isEditMode);
        }

        /// <summary>
        /// Reads EditBackgroundColor from the app resources. The theme in use must define this key,
        /// because the unboxing cast below fails on a missing value instead of falling back to a
        /// default.
        /// </summary>
        public Color GetEditColor()
        {
            Resources.TryGetValue("EditBackgroundColor", out var colorObj);

            return (Color)colorObj; //return color so its not transparent
        }
    }
}
