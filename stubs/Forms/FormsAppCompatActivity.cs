// Stand-in for Xamarin.Forms' Android platform (FormsAppCompatActivity, its Platform and the
// renderers' part, done headless): pages live at a phone's size and get Appearing/Disappearing as
// they come and go, dialogs wait for the user's answer, focus requests are granted, web views keep
// a URL history (no page is fetched), and the device's light/dark setting reaches the app.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Stubs;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public const double ScreenWidth = 360;
        public const double ScreenHeight = 640;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>The device's theme setting (light on a new phone); Forms reads it as RequestedTheme.</summary>
        public static OSAppTheme DeviceTheme { get; private set; } = OSAppTheme.Light;

        Application application;
        Page shown;
        VisualElement focused;
        readonly ConditionalWeakTable<Element, object> hooked = new ConditionalWeakTable<Element, object>();

        /// <summary>Action sheets (ActionSheetArguments) and alerts (AlertArguments) waiting for the user, the last on top.</summary>
        public List<object> Dialogs { get; } = new List<object>();

        /// <summary>The page the user sees: the top modal page, else the main page, down to the current page of its navigation.</summary>
        public Page TopPage
        {
            get
            {
                var page = application?.NavigationProxy.ModalStack.LastOrDefault() ?? application?.MainPage;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                return page;
            }
        }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowTop(application.MainPage);
            };
            application.ModalPushed += (sender, e) => ShowTop(e.Modal);
            application.ModalPopped += (sender, e) => ShowTop(null);
            application.DescendantAdded += (sender, e) => Hook(e.Element);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            // As Android does once OnCreate has returned: the activity starts and its views attach.
            UiThread.Post(() =>
            {
                application.SendStart();
                ShowTop(application.MainPage);
            });
        }

        /// <summary>The user's answer to the top dialog: one of its buttons (an alert's accept is true, its cancel false).</summary>
        public bool Answer(string button)
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog is ActionSheetArguments sheet && (sheet.Buttons.Contains(button) || button == sheet.Cancel || button == sheet.Destruction))
                sheet.SetResult(button);
            else if (dialog is AlertArguments alert && (button == alert.Accept || button == alert.Cancel))
                alert.SetResult(button == alert.Accept);
            else
                return false;
            Dialogs.Remove(dialog);
            return true;
        }

        /// <summary>The hardware back button: cancels a dialog, else the top page handles it (popping).</summary>
        public virtual void OnBackPressed()
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                Dialogs.Remove(dialog);
                if (dialog is ActionSheetArguments sheet)
                    sheet.SetResult(null);
                else
                    ((AlertArguments)dialog).SetResult(false);
                return;
            }
            var root = application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;
            if (!root.SendBackButtonPressed())
                DeviceLog.Print("[back] the app goes to the background");
        }

        /// <summary>The user switches the device between light and dark: the configuration change reaches Forms.</summary>
        public void OnDeviceThemeChanged(OSAppTheme theme)
        {
            DeviceTheme = theme;
            application?.TriggerThemeChanged(new AppThemeChangedEventArgs(theme));
        }

        /// <summary>
        /// After a change of main page, modal stack or navigation: the page that left gets
        /// Disappearing, then the page on top is laid out at the screen's size and gets Appearing.
        /// </summary>
        void ShowTop(Page added)
        {
            Hook(added);
            var top = TopPage;
            if (top == shown)
                return;
            var old = shown;
            shown = top;
            if (focused != null && old != null && IsWithin(focused, old))
                SetFocus(focused, false);
            old?.SendDisappearing();
            if (top == null)
                return;
            var screen = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
            for (Element page = top; page is Page; page = page.Parent)
                ((Page)page).Layout(screen);
            top.SendAppearing();
        }

        static bool IsWithin(Element element, Element ancestor)
        {
            for (; element != null; element = element.Parent)
                if (element == ancestor)
                    return true;
            return false;
        }

        /// <summary>What creating a renderer does for each element that joins the app.</summary>
        void Hook(Element root)
        {
            if (root == null)
                return;
            foreach (var element in new[] { root }.Concat(((IElementController)root).Descendants()))
            {
                if (hooked.TryGetValue(element, out _))
                    continue;
                hooked.Add(element, null);
                if (element is VisualElement visual)
                {
                    visual.IsPlatformEnabled = true;
                    visual.FocusChangeRequested += (sender, e) =>
                    {
                        SetFocus(visual, e.Focus);
                        e.Result = true;
                    };
                }
                if (element is NavigationPage navigation)
                {
                    navigation.Pushed += (sender, e) => ShowTop(null);
                    navigation.Popped += (sender, e) => ShowTop(null);
                    navigation.PoppedToRoot += (sender, e) => ShowTop(null);
                }
                if (element is WebView web)
                    new Browser(web);
            }
        }

        void SetFocus(VisualElement element, bool focus)
        {
            if (focus && focused != null && focused != element)
                SetFocus(focused, false);
            if (focus)
                focused = element;
            else if (focused == element)
                focused = null;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focus);
        }

        /// <summary>A web view's history: each load or step back/forward finishes (Navigated) on a later turn of the main thread.</summary>
        class Browser : IWebViewDelegate
        {
            readonly WebView view;
            readonly List<string> history = new List<string>();
            int current = -1;
            bool ignoreSource;

            public Browser(WebView view)
            {
                this.view = view;
                view.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(WebView.Source) && !ignoreSource)
                        view.Source?.Load(this);
                };
                IWebViewController controller = view;
                controller.GoBackRequested += (sender, e) => Go(-1);
                controller.GoForwardRequested += (sender, e) => Go(1);
                view.Source?.Load(this);
            }

            public void LoadUrl(string url)
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(url);
                current++;
                Navigate(WebNavigationEvent.NewPage);
            }

            public void LoadHtml(string html, string baseUrl) => LoadUrl(baseUrl ?? "about:blank");

            void Go(int step)
            {
                if (current + step < 0 || current + step >= history.Count)
                    return;
                current += step;
                Navigate(step < 0 ? WebNavigationEvent.Back : WebNavigationEvent.Forward);
            }

            void Navigate(WebNavigationEvent navigationEvent)
            {
                var url = history[current];
                UiThread.Post(() =>
                {
                    IWebViewController controller = view;
                    var source = new UrlWebViewSource { Url = url };
                    ignoreSource = true;
                    controller.SetValueFromRenderer(WebView.SourceProperty, source);
                    ignoreSource = false;
                    controller.CanGoBack = current > 0;
                    controller.CanGoForward = current < history.Count - 1;
                    controller.SendNavigated(new WebNavigatedEventArgs(navigationEvent, source, url, WebNavigationResult.Success));
                });
            }
        }
    }
}
