/*
 * Base for list pages. It sizes a bottom grid to include the ad height, supplies empty virtual
 * toolbar handlers for subclasses to override, and slides a search bar and its list upward
 * together as the list scrolls.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;

namespace rentazo
{
    public class ListBasePage : SuperBasePage
    {
        double _height;
        double _width;

        public ListBasePage()
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called
            // Layout reruns only when both width and height differ from the stored values; a
            // change in just one of them is skipped.
            if (_height != height && _width != width)
            {
                _height = height;
                _width = width;
                var bottomGrid = (Grid)FindByName("bottomGrid");
                if (bottomGrid != null)
                {
                    var app = (App)Application.Current;
                    // 73 plus the ad height, e.g. an ad height of 50 gives 123.
                    bottomGrid.HeightRequest = 73 + app.AdHeight;
                }
            }
        }

        public virtual async void MarkAll(object sender, EventArgs e)
        {
        }

        public virtual async void AddClicked(object sender, EventArgs e)
        {
            
        }

        public virtual async void SaveSelected(object sender, EventArgs e)
        {
        }

       

        public  virtual void BackClicked(object sender, EventArgs e)
        {
        }
        public virtual void ForwardClicked(object sender, EventArgs e)
        {
        }
        public virtual void BrowserClicked(object sender, EventArgs e)
        {
        }

        //hide search on scroll down

        protected void View_Scrolled(ListView sender, SearchBar searchInput, double scrollY)
        {

            // The bar stays put while it holds search text or sits below its resting place.
            if (!String.IsNullOrEmpty(searchInput.Text) || searchInput.TranslationY > 0)
            {
                return;
            }
            // Both views move up by the scroll offset, e.g. scrollY 20 with a 50-high bar gives
            // -20; at scrollY 80 the next check clamps both to -50, so the bar is just hidden.
            searchInput.TranslationY = sender.TranslationY = -scrollY;
            if (searchInput.TranslationY > 0)
                searchInput.TranslationY = 0;

            if (searchInput.TranslationY <= -searchInput.Height)
                searchInput.TranslationY = sender.TranslationY = -searchInput.Height;
        }

        protected virtual void SetEditMode(bool isEdit)
        {
        }



    }
}
