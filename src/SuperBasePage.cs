/*
 * Root ContentPage that gives every page empty virtual delete and camera click handlers for
 * subclasses to override.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;

namespace rentazo
{
    public class SuperBasePage : ContentPage
    {
        public SuperBasePage()
        {
            
        }

        public async virtual void DeleteSelected(object sender, EventArgs e)
        {
        }
        public async virtual void CameraClicked(object sender, EventArgs e)
        {
        }

    }
}
