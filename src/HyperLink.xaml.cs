/*
 * Shows a tappable gray label under some text when that text contains a link. SetupHyperlink scans
 * the notes with a regular expression and takes the first match that IsValidUri can turn into an
 * absolute Uri. It writes that match after a fixed prompt. In edit mode, or with no usable match,
 * the label is hidden and the view collapses to zero height. Tapping the label strips the prompt
 * back off and normalises the text again through IsValidUri. Mailto links then open with the
 * device, and other links go to the app's web page after media mode is flagged.
 */
using Xamarin.Forms;
using System;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HyperLink : ContentView
    {
        public HyperLink()
        {
            InitializeComponent();

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += HyperLinkCommand;
            lblLink.GestureRecognizers.Add(tapGestureRecognizer);
        }

        public void SetupHyperlink(string notes, bool isEditMode)
        {
            if (notes == null)
                notes = "";
            string link = "";

            if (!isEditMode)
            {
                var matches = new Regex(@"\b(?<![@.,%&#-])(?<protocol>\w{2,10}:\/\/)?((?:[a-zA-z0-9@]|\&\#\d{1,5};)[.-]?)+(\.([a-z]{2,15})|(?(protocol)(?:\:\d{1,6})|(?!)))\b(?![@])(\/)?(?:([\w\d\?\-=#:%@&.;])+(?:\/(?:([\w\d\?\-=#:%@&;.])+))*)?(?<![.,?!-])", RegexOptions.IgnoreCase | RegexOptions.Compiled)
                    .Matches(notes);

                foreach (System.Text.RegularExpressions.Match m in matches)
                {
                    if (IsValidUri(m.Value, out Uri validUri))
                    {
                        // The break keeps only the first match that parses, so later links in the
                        // notes are never shown.
                        link = " Tap to follow link: " + m.Value;
                        break;
                    }
                }
            }

            lblLink.Text = link;
            lblLink.IsVisible = link != "";
            this.HeightRequest = link == "" ? 0 : 37;
            lblLink.BackgroundColor = link == "" ? Color.Transparent : Color.LightGray;
        }

        public void HyperLinkCommand(object sender, EventArgs e)
        {
            if (((Label)sender).Text == "")
                return;

            // The prompt written in SetupHyperlink is exactly 21 characters, so this leaves just
            // the matched text; changing that prompt means changing this count.
            var link = ((Label)sender).Text.Remove(0, 21);

            if (IsValidUri(link, out Uri validUri))
            {
                if(validUri.AbsoluteUri.Contains("mailto:"))
                {
                    Device.OpenUri(validUri);
                    return;
                }

                //let's the main page know we are showing some media and to use the alternative backbutton method
                MessagingCenter.Send(Application.Current.MainPage, "SetMediaMode", true);
                ((App)Application.Current).OpenWebSite(validUri.AbsoluteUri);
            }
        }
        private bool IsValidUri(string uri, out Uri validUri)
        {
            // Text with "@" and no "/" is taken as an e-mail address, so it opens through mailto
            // instead of the in-app browser.
            if (uri.Contains("@") && !uri.Contains("/"))
                uri = "mailto:" + uri;

            //make sure this is lowercase https
            if(uri.StartsWith("http:"))
            {
                uri = "https:" + uri.Substring(5);
            }

            //we could have a valid uri, but the protocol is missing
            if (!Uri.TryCreate(uri, UriKind.Absolute, out validUri))
            {
                uri = "https://" + uri;
                return Uri.TryCreate(uri, UriKind.Absolute, out validUri);
            }

            return true;
        }
    }
}
