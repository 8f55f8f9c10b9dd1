// Stand-in for Rox.Xamarin.Video's VideoView: no picture is drawn; the view keeps the player's state
// (an auto-playing view starts playing when it gets a source; Stop stops it).
using Xamarin.Forms;

namespace Rox
{
    public enum VideoStateType
    {
        Stopped,
        Playing,
        Paused
    }

    public class VideoView : View
    {
        string source;
        bool autoPlay;

        public string Source
        {
            get => source;
            set { source = value; AutoStart(); }
        }

        public bool AutoPlay
        {
            get => autoPlay;
            set { autoPlay = value; AutoStart(); }
        }

        public bool ShowController { get; set; }

        public VideoStateType VideoState { get; private set; }

        public void Stop()
        {
            VideoState = VideoStateType.Stopped;
        }

        void AutoStart()
        {
            if (AutoPlay && !string.IsNullOrEmpty(Source) && VideoState == VideoStateType.Stopped)
                VideoState = VideoStateType.Playing;
        }
    }
}
