/*
 * A notes page whose save handler pops it off the navigation stack. On disappearing it sends
 * "SetMediaMode" with false, drops its content and binding context, and runs a garbage collection.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    public partial class NotesEditor : ContentPage
    {
        public NotesEditor()
        {
            InitializeComponent();
        }

        public void SaveNotes(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //Fix for scrolling up/down for phones manual adj
            editNotes.Focused += NotesEditorFocused;
        }

        /// <summary>
        /// Scrolls the ScrollView back to its top-left corner, animated, each time the editor gains
        /// focus.
        /// </summary>
        private void NotesEditorFocused(object sender, FocusEventArgs e)
        {
            scrollview.ScrollToAsync(0, 0, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Send(this as Page, "SetMediaMode", false);

            // Clearing content and binding context releases the view tree and data before
            // GC.Collect(1), which collects generations zero and one.
            this.Content = null;
            this.BindingContext = null;

            GC.Collect(1);
        }
    }
}
