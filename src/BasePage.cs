/*
 * Base for item pages: it hosts a notes editor, tap and swipe gestures on a main grid, and mode
 * flags driven by MessagingCenter messages. Page size flows from OnSizeAllocated into
 * SetNotesHeight, and UpdateNotesEditor must register the editor before its height follows the
 * page. Subclasses fill in SetNextItem and SetEditMode. Swipes reach SetNextItem through
 * SetNextItemBase, and subscriptions made in OnAppearing drive SetEditMode, isMediaMode and
 * SetNavigationMode. OnDisappearing drops those subscriptions and, unless media mode is set, also
 * clears the page's content and binding context.
 */
using System;
using Xamarin.Forms;

namespace rentazo
{
    public class BasePage : SuperBasePage
    {
        protected bool isEditMode;
        protected bool isMediaMode;
        protected bool isNavigationMode;
        /// <summary>
        /// True only while SetNextItem runs, so swipes that arrive during that call are ignored.
        /// </summary>
        bool isSavingAndLoading;
        Editor notesElement;
        Grid mainGrid;
        /// <summary>
        /// Last allocated size, starting at 0, so SetNotesHeight before the first layout passes 0
        /// and fades the editor out.
        /// </summary>
        double _height;
        double _width;



        public BasePage() : base()
        {
            var app = (App)Application.Current;
            app.AddHomeButton(this);

            // Sets the back button title that pages pushed on top of this one show, here an empty
            // string.
            NavigationPage.SetBackButtonTitle(this, "");
            isSavingAndLoading = false;
            isEditMode = false;
            isNavigationMode = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called
            // The layout reruns when either size changes.
            if (_height != height || _width != width)
            {
                _height = height;
                _width = width;
                SetNotesHeight(height);
                // FindByName returns null when the page's XAML names no bottomGrid, so such pages
                // skip the resize.
                var bottomGrid = (Grid)FindByName("bottomGrid");

                if (bottomGrid != null)
                {
                    var app = (App)Application.Current;
                    // Fixed 110 plus the app's ad height, e.g. an ad height of 50 gives 160.
                    bottomGrid.HeightRequest = 110 + app.AdHeight;
                }
            }
        }

        public void UpdateNotesEditor(Editor editNotes)
        {
            notesElement = editNotes;
            // Applies the last known page height at once, so an editor registered after layout is
            // sized without waiting for another size change.
            SetNotesHeight(_height);
        }

        public virtual void SetNotesHeight(double height)
        {
            if(notesElement != null)
            {
                notesElement.HeightRequest = height;
                // OnDisappearing passes 0 to hide the editor with a short 100 ms fade, while any
                // other height fades it back in over one second; neither fade is awaited.
                if(height == 0)
                {
                    notesElement.FadeTo(0, 100, Easing.Linear);
                } else
                {
                    notesElement.FadeTo(1, 1000, Easing.Linear);
                }

            }
        }

        public virtual void GenericSetEditModeCommand(object sender, System.EventArgs e)
        {
            var app = (App)Application.Current;
            app.GenericSetEditModeCommand(sender, e);
        }

        /// <summary>
        /// The stored mainGrid is the grid that the swipe handler dims and FadeGrid restores.
        /// </summary>
        public void AddGridTapEvent(Grid grid)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += GenericSetEditModeCommand;
            grid.GestureRecognizers.Add(tapGestureRecognizer);
            mainGrid = grid;
            var leftSwipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Left};
            leftSwipe.Swiped += OnSwipedStarted;
            leftSwipe.Threshold = 10;
            var rightSwipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            rightSwipe.Swiped += OnSwipedStarted;
            rightSwipe.Threshold = 10;
            mainGrid.GestureRecognizers.Add(leftSwipe);
            mainGrid.GestureRecognizers.Add(rightSwipe);
        }

        public void AddNotesTapEvent(Editor notesEditor)
        {
            // Focusing the inline editor opens the separate NotesEditor page instead of editing in
            // place.
            notesEditor.Focused += (sender, e) =>
            {
                SetNotes(sender, e);
            };
        }

        public virtual void SetNotes(object sender, System.EventArgs e)
        {
            Application app = Application.Current;
            ((App)app).GenericSetEditModeCommand(sender, e);
            // The focused editor itself becomes the NotesEditor's binding context.
            var notesView = new NotesEditor
            {
                BindingContext = sender
            };
            // Sent before the push, so subscribed pages, this one included, have isMediaMode true
            // when OnDisappearing runs and keep their content for the return.
            MessagingCenter.Send(app.MainPage, "SetMediaMode", true);
            app.MainPage.Navigation.PushAsync(notesView);
        }

        protected override void OnAppearing()
        {
            // Restores the notes height that OnDisappearing set to 0.
            SetNotesHeight(_height);
            base.OnAppearing();

            MessagingCenter.Subscribe<Page, bool>(this, "SetEditMode", (sender, arg) =>
            {
                SetEditMode(arg);
            });

            MessagingCenter.Subscribe<Page, bool>(this, "SetMediaMode", (sender, arg) =>
            {
                isMediaMode = arg;
            });

            MessagingCenter.Subscribe<Page, bool>(this, "SetNavigationMode", (sender, arg) =>
            {
                SetNavigationMode(arg);
            });

            var app = (App)Application.Current;
            // Runs after the subscriptions so that any SetEditMode message it triggers reaches
            // this page.
            app.LeaveEditMode(this);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SetNotesHeight(0);
            MessagingCenter.Unsubscribe<Page, bool>(this, "SetEditMode");

            MessagingCenter.Unsubscribe<Page, bool>(this, "SetNavigationMode");
            // With media mode off, the page is treated as left for good: its last subscription is
            // removed, its content and binding are released, and generations 0 and 1 are
            // collected.
            if (!isMediaMode)
            {
                MessagingCenter.Unsubscribe<Page, bool>(this, "SetMediaMode");
                MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", false);
                this.Content = null;
                this.BindingContext = null;
                GC.Collect(1);
            }
        }

        void OnSwipedStarted(object sender, SwipedEventArgs e)
        {
            // Swipes are dropped while an item is loading or while the page is in navigation mode.
            if (isSavingAndLoading || isNavigationMode)
            {
                return;
            }
            if (mainGrid != null)
            {
                mainGrid.Opacity = 0.3;
            }
            // A left swipe passes true (next item), and a right swipe passes false.
            SetNextItemBase(e.Direction == SwipeDirection.Left);
            // Fades the grid from 0.3 back to full opacity over one second after the item changes.
            FadeGrid();
        }

        protected void SetNextItemBase(bool next)
        {
            isSavingAndLoading = true;
            SetNextItem(next);
            isSavingAndLoading = false;
        }

        protected virtual void SetNextItem(bool next)
        {
        }

        /// <summary>
        /// Ignores its argument and always fades mainGrid.
        /// </summary>
        protected virtual void FadeGrid(Grid grid)
        {
            FadeGrid();
        }

        protected virtual void FadeGrid()
        {
            if (mainGrid != null)
                mainGrid.FadeTo(1, 1000, Easing.Linear); 
        }

        /// <summary>
        /// The pop is not awaited.
        /// </summary>
        protected void OnClickCancel()
        {
            isEditMode = false;
            Application.Current.MainPage.Navigation.PopAsync();
        }

        protected virtual void SetEditMode(bool isEdit)
        {
        }

        protected void SetNavigationMode(bool isNavMode)
        {
            isNavigationMode = isNavMode;
            // Each call with true adds another Cancel item, and a call with false clears the flag
            // but leaves any added items in place.
            if (isNavigationMode)
            {
                var cancelCommand = new Command(OnClickCancel);
                var toolBarCancel = new ToolbarItem { Text = "Cancel", Command = cancelCommand };
                this.ToolbarItems.Add(toolBarCancel);
            }
        }

    }
}
