/*
 * A four-button bottom bar whose labels and commands are bindable properties. Each
 * property-changed callback copies the new value onto the matching XAML button. For text, it also
 * copies the value into a plain cache field, so the SetButtonXEnabled methods can blank a label
 * and later restore it. Presses routed through BtnClicked are dispatched by the button's current
 * text to a method on the page at the top of the navigation stack, so the label also decides the
 * action. Font size follows the control's allocated width.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace rentazo
{
    public partial class BottomToolbar : ContentView
    {
        /// <summary>
        /// Last text set through the bindable property. SetButtonOneEnabled restores the label from
        /// here after blanking it, while SetListButtonsState writes labels without touching these
        /// caches.
        /// </summary>
        public string btnOneText;
        public string btnTwoText;
        public string btnThreeText;
        public string btnFourText;

        /// <summary>
        /// Last command set through the bindable property; it holds the same instance as the
        /// matching button's Command.
        /// </summary>
        public Command btnOneCommand;
        public Command btnTwoCommand;
        public Command btnThreeCommand;
        public Command btnFourCommand;

        /// <summary>
        /// Text properties default to an empty string and bind two-way. Each change runs its static
        /// callback, which writes both the button label and the cache field.
        /// </summary>
        public static readonly BindableProperty BtnOneTextProperty = BindableProperty.Create(nameof(BtnOneText), typeof(string), typeof(BottomToolbar), "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnOneTextPropertyChanged);
        public static readonly BindableProperty BtnTwoTextProperty = BindableProperty.Create(nameof(BtnTwoText), typeof(string), typeof(BottomToolbar), "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnTwoTextPropertyChanged);
        public static readonly BindableProperty BtnThreeTextProperty = BindableProperty.Create(nameof(BtnThreeText), typeof(string), typeof(BottomToolbar), "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnThreeTextPropertyChanged);
        public static readonly BindableProperty BtnFourTextProperty = BindableProperty.Create(nameof(BtnFourText), typeof(string), typeof(BottomToolbar), "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnFourTextPropertyChanged);

        /// <summary>
        /// Command properties default to null; a null new value clears the button's command as
        /// well.
        /// </summary>
        public static readonly BindableProperty BtnOneCommandProperty = BindableProperty.Create(nameof(BtnOneCommand), typeof(Command), typeof(BottomToolbar), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnOneCommandPropertyChanged);
        public static readonly BindableProperty BtnTwoCommandProperty = BindableProperty.Create(nameof(BtnTwoCommand), typeof(Command), typeof(BottomToolbar), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnTwoCommandPropertyChanged);
        public static readonly BindableProperty BtnThreeCommandProperty = BindableProperty.Create(nameof(BtnThreeCommand), typeof(Command), typeof(BottomToolbar), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnThreeCommandPropertyChanged);
        public static readonly BindableProperty BtnFourCommandProperty = BindableProperty.Create(nameof(BtnFourCommand), typeof(Command), typeof(BottomToolbar), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: BtnFourCommandPropertyChanged);

        /// <summary>
        /// Last size handled in OnSizeAllocated. Both start at zero, so the first nonzero size
        /// always resizes the fonts.
        /// </summary>
        double _height;
        double _width;

        public string BtnOneText { get => (string)GetValue(BtnOneTextProperty); set => SetValue(BtnOneTextProperty, value); }
        public string BtnTwoText { get => (string)GetValue(BtnTwoTextProperty); set => SetValue(BtnTwoTextProperty, value); }
        public string BtnThreeText { get => (string)GetValue(BtnThreeTextProperty); set => SetValue(BtnThreeTextProperty, value); }
        public string BtnFourText { get => (string)GetValue(BtnFourTextProperty); set => SetValue(BtnFourTextProperty, value); }

        public Command BtnOneCommand { get => (Command)GetValue(BtnOneCommandProperty); set => SetValue(BtnOneCommandProperty, value); }
        public Command BtnTwoCommand { get => (Command)GetValue(BtnTwoCommandProperty); set => SetValue(BtnTwoCommandProperty, value); }
        public Command BtnThreeCommand { get => (Command)GetValue(BtnThreeCommandProperty); set => SetValue(BtnThreeCommandProperty, value); }
        public Command BtnFourCommand { get => (Command)GetValue(BtnFourCommandProperty); set => SetValue(BtnFourCommandProperty, value); }

        public static void BtnOneTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cache field and the visible label both get the value's string form in one
            // chained assignment.
            BottomToolbar b = (BottomToolbar)bindable;
            b.btnOneText = b.btnOne.Text = newValue.ToString();
        }

        public static void BtnTwoTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BottomToolbar b = (BottomToolbar)bindable;
            b.btnTwoText = b.btnTwo.Text = newValue.ToString();
        }

        public static void BtnThreeTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BottomToolbar b = (BottomToolbar)bindable;
            b.btnThreeText = b.btnThree.Text = newValue.ToString();
        }

        public static void BtnFourTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BottomToolbar b = (BottomToolbar)bindable;
            b.btnFourText = b.btnFour.Text = newValue.ToString();
        }

        static void BtnOneCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BottomToolbar b = (BottomToolbar)bindable;

            // Field and button receive the same instance, so replacing the property swaps the
            // command in both places.
            b.btnOneCommand = (Command)newValue;
            b.btnOne.Command = (Command)newValue;
        }

        static void BtnTwoCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BottomToolbar b = (BottomToolbar)bindable;

            b.btnTwoCommand = (Command)newValue;
            b.btnTwo.Command = (Command)newValue;
        }

        static void BtnThreeCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BottomToolbar b = (BottomToolbar)bindable;

            b.btnThreeCommand = (Command)newValue;
            b.btnThree.Command = (Command)newValue;
        }

        static void BtnFourCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BottomToolbar b = (BottomToolbar)bindable;

            b.btnFourCommand = (Command)newValue;
            b.btnFour.Command = (Command)newValue;
        }

        /// <summary>
        /// InitializeComponent creates btnOne to btnFour from the XAML, and the property callbacks
        /// write to those buttons.
        /// </summary>
        public BottomToolbar()
        {
            InitializeComponent();
        }

        void BtnClicked(object sender, EventArgs e)
        {
            // The last entry of the navigation stack is the page being shown; Count() from LINQ
            // gives its index plus one.
            int backPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count() - 1;
            Page currentPage = Application.Current.MainPage.Navigation.NavigationStack[backPageIndex];
            // Dispatch compares the exact label text, so "Mark All" and "Delete" as set by
            // SetListButtonsState reach the page, while a blanked or unmatched label does nothing.
            // The top page must be a ListBasePage for most branches and a SuperBasePage for Delete
            // and Camera, or the cast throws.
            var button = (Button)sender;

            // Super Base Page Commands
            if (button.Text == "Delete")
                ((SuperBasePage)currentPage).DeleteSelected(sender, e);
            else if (button.Text == "Mark All")
                ((ListBasePage)currentPage).MarkAll(sender, e);
            else if (button.Text == "Add")
                ((ListBasePage)currentPage).AddClicked(sender, e);
            else if (button.Text == "Camera")
                ((SuperBasePage)currentPage).CameraClicked(sender, e);
            else if (button.Text == "Save")
                ((ListBasePage)currentPage).SaveSelected(sender, e);
            else if (button.Text == "Back")
                ((ListBasePage)currentPage).BackClicked(sender, e);
            else if (button.Text == "Forward")
                ((ListBasePage)currentPage).ForwardClicked(sender, e);
            else if (button.Text == "Browser")
                ((ListBasePage)currentPage).BrowserClicked(sender, e);
        }

        /// <summary>
        /// Hides the action by blanking the label instead of disabling the button; an empty label
        /// also matches no branch in BtnClicked. Passing true puts back the cached bound text.
        /// </summary>
        public void SetButtonOneEnabled(bool isEnabled)
        {
            btnOne.Text = isEnabled ? btnOneText : "";
        }

        public void SetButtonTwoEnabled(bool isEnabled)
        {
            btnTwo.Text = isEnabled ? btnTwoText : "";
        }

        public void SetButtonThreeEnabled(bool isEnabled)
        {
            btnThree.Text = isEnabled ? btnThreeText : "";
        }

        public void SetButtonFourEnabled(bool isEnabled)
        {
            btnFour.Text = isEnabled ? btnFourText : "";
        }

        /// <summary>
        /// In edit mode, buttons one and three show "Mark All" and "Delete" and button four is
        /// disabled. Leaving edit mode blanks one and three and re-enables four, without restoring
        /// their cached texts.
        /// </summary>
        public void SetListButtonsState(bool isEditMode)
        {
            btnOne.Text = isEditMode ? "Mark All" : "";
            btnThree.Text = isEditMode ? "Delete" : "";
            btnFour.IsEnabled = !isEditMode;
        }

        /// <summary>
        /// Only button three's label changes here; neither "Log in" nor "Settings" matches a branch
        /// in BtnClicked.
        /// </summary>
        public void SetSettingsButtonsState(bool isNotLoggedIn)
        {
            btnThree.Text = isNotLoggedIn ? "Log in" : "Settings";
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips the font work when the size is unchanged, so repeated calls with the same
            // values do nothing.
            if (_height != height || _width != width)
            {
                _height = height;
                _width = width;

                // Font size is a thirty-sixth of the width, truncated: a 360-wide bar gives 10,
                // and a 400-wide bar gives 11 from 11.11.
                if (btnOne != null)
                    btnOne.FontSize = (int)(width / 36);

                if (btnTwo != null)
                    btnTwo.FontSize = (int)(width / 36);

                if (btnThree != null)
                    btnThree.FontSize = (int)(width / 36);

                if (btnFour != null)
                    btnFour.FontSize = (int)(width / 36);
            }
        }
    }

}
