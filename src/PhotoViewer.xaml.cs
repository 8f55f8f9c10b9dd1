/*
 * Displays one picture or video file chosen elsewhere in the app. The constructor subscribes to
 * the "MediaToView" message, so a Media must be sent after this page is created. The handler
 * resolves the Media's Source under the documents folder and clears the grid. If the file exists,
 * it adds a ZoomImage or an auto-playing VideoView. Leaving the page stops a playing video, drops
 * the subscription and releases the content, so the page takes no further messages after it
 * disappears.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoViewer : ContentPage
    {
        Rox.VideoView videoView;
        int mediaID;
        public PhotoViewer()
        {
            InitializeComponent();

            ((App)Xamarin.Forms.Application.Current).AddHomeButton(this);

            NavigationPage.SetBackButtonTitle(this, "");

            MessagingCenter.Subscribe<Page, Media>(this, "MediaToView", (sender, arg) => {
                mediaID = arg.ID;
                string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), arg.Source);

                mediaGrid.Children.Clear();

                // A missing file leaves the grid empty, since it was already cleared.
                if (File.Exists(path))
                {
                    if (arg.Type == MediaType.Picture)
                    {
                        mediaGrid.Children.Add(new ZoomImage(mediaID, this, path), 0, 4, 0, 1);
                    }
                    else
                    {
                        videoView = new Rox.VideoView
                        {
                            Source = path,
                            AutoPlay = true,
                            ShowController = true,
                        };

                        mediaGrid.Children.Add(videoView, 0, 4, 0, 1);
                    }
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if(videoView != null)
            {
                if (videoView.VideoState == Rox.VideoStateType.Playing)
                {
                    videoView.Stop();
                }
            }

            MessagingCenter.Unsubscribe<Page, Media>(this, "MediaToView");

            this.Content = null;
            this.BindingContext = null;
            GC.Collect(1);
        }
    }
}
