// Stand-in for the phone a user holds: starts the app's MainLauncher activity as Android does, turns
// the launcher's text commands (README.md) into the user's taps, typing and answers, and
// describes the screen. The launcher and the tests drive the same object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using DLToolkit.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs
{
    public class Phone
    {
        static readonly Assembly forms = typeof(Element).Assembly;

        public FormsAppCompatActivity Activity { get; private set; }

        /// <summary>Exceptions thrown on the main thread so far (each is a crash on a phone).</summary>
        public IReadOnlyList<Exception> Crashes
        {
            get { lock (UiThread.Errors) return UiThread.Errors.ToList(); }
        }

        /// <summary>The device's events so far (toasts, opened activities, URIs, e-mail ...).</summary>
        public IReadOnlyList<string> Log
        {
            get { lock (DeviceLog.Lines) return DeviceLog.Lines.ToList(); }
        }

        public Page TopPage => Read(() => Activity?.TopPage);

        /// <summary>Runs read on the main thread and returns its result (for looking at elements).</summary>
        public T Read<T>(Func<T> read)
        {
            var result = default(T);
            UiThread.Invoke(() => result = read());
            return result;
        }

        /// <summary>A named element of the top page (as the screen names it), or null.</summary>
        public Element Find(string name) => Read(() => FindOrNull(name));

        /// <summary>Android starts the app: the MainLauncher activity is created and gets OnCreate on the main thread.</summary>
        public void Start()
        {
            var type = typeof(rentazo.App).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            UiThread.Post(() =>
            {
                Activity = (FormsAppCompatActivity)Activator.CreateInstance(type);
                var onCreate = type.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(Android.OS.Bundle) });
                ((Action<Android.OS.Bundle>)onCreate.CreateDelegate(typeof(Action<Android.OS.Bundle>), Activity))(null);
            });
            UiThread.WaitIdle();
        }

        /// <summary>One command line of the launcher's protocol; returns the screen, or one "! ..." line.</summary>
        public string Run(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => args.Length > i ? args[i] : "";
            switch (parts[0])
            {
                case "tap": return Tap(rest);
                case "type": return Type(Arg(0), Arg(1));
                case "pick": return int.TryParse(Arg(1), out var index) ? Pick(Arg(0), index) : "! pick NAME INDEX";
                case "date":
                    return DateTime.TryParseExact(Arg(1), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                        ? Date(Arg(0), date) : "! date NAME YYYY-MM-DD";
                case "toggle": return Toggle(rest);
                case "swipe": return Swipe(Arg(0), args.Length > 1 ? Arg(1) : null);
                case "choose": return Choose(rest);
                case "back": return Back();
                case "theme": return Theme(rest);
                case "wait":
                    return double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) ? Wait(seconds) : "! wait SECONDS";
                case "screen": return Screen();
                default: return "! unknown command: " + parts[0];
            }
        }

        /// <summary>A button, a view with a tap gesture (or inside one), a text field or picker (focuses it), a list row (NAME#ROW) or a toolbar item by its text or icon.</summary>
        public string Tap(string target) => Act(() =>
        {
            var hash = target.LastIndexOf('#');
            if (hash > 0 && int.TryParse(target.Substring(hash + 1), out var row))
                return new[] { TapRow(Usable(target.Substring(0, hash)), row) };
            var element = FindOrNull(target);
            if (element == null)
                element = ToolbarItems(Activity.TopPage).FirstOrDefault(item => ToolbarLabel(item) == target)
                    ?? throw new Refusal($"no element or toolbar item '{target}'");
            return new[] { TapElement(Usable(element, target), target) };
        });

        /// <summary>Focuses the field, then the user's text replaces its text; on a web view, follows a link to the URL.</summary>
        public string Type(string name, string text) => Act(() =>
        {
            var element = Usable(name);
            if (element is WebView web)
                return new Action[] { () => web.Source = text };
            var input = element as InputView ?? throw new Refusal(name + " is not a text field or web view");
            return new Action[]
            {
                () => input.Focus(),
                () => ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text)
            };
        });

        /// <summary>Opens the picker's dialog (focus), picks the item, and the dialog closes.</summary>
        public string Pick(string name, int index) => Act(() =>
        {
            var picker = Usable(name) as Picker ?? throw new Refusal(name + " is not a picker");
            if (index < 0 || index >= picker.Items.Count)
                throw new Refusal($"{name} has {picker.Items.Count} items");
            return new Action[]
            {
                () => picker.Focus(),
                () =>
                {
                    ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    picker.Unfocus();
                }
            };
        });

        public string Date(string name, DateTime date) => Act(() =>
        {
            var picker = Usable(name) as DatePicker ?? throw new Refusal(name + " is not a date picker");
            return new Action[]
            {
                () => picker.Focus(),
                () =>
                {
                    ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
                    picker.Unfocus();
                }
            };
        });

        public string Toggle(string name) => Act(() =>
        {
            var element = Usable(name);
            if (element is Switch toggle)
                return new Action[] { () => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled) };
            if (element is CheckBox box)
                return new Action[] { () => ((IElementController)box).SetValueFromRenderer(CheckBox.IsCheckedProperty, !box.IsChecked) };
            throw new Refusal(name + " is not a switch");
        });

        /// <summary>A finger swipes across the named element (or the first one on the page that takes swipes).</summary>
        public string Swipe(string direction, string name = null) => Act(() =>
        {
            var distance = direction == "left" ? -200 : direction == "right" ? 200 : throw new Refusal("swipe left|right [NAME]");
            var view = name != null
                ? Ancestors(Usable(name)).OfType<View>().FirstOrDefault(Swipes)
                : ((IElementController)Activity.TopPage).Descendants().OfType<View>().FirstOrDefault(v => Swipes(v) && Flags(v, Activity.TopPage) == "");
            if (view == null)
                throw new Refusal((name ?? "the page") + " takes no swipe");
            return new Action[]
            {
                () =>
                {
                    foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().ToList())
                    {
                        ISwipeGestureController controller = swipe;
                        // One movement of the whole distance is sent and then detection runs,
                        // where a real finger produces a stream of touch moves.
                        controller.SendSwipe(view, distance, 0);
                        controller.DetectSwipe(view, swipe.Direction);
                    }
                }
            };
        });

        /// <summary>Answers the pending action sheet or alert with one of its buttons.</summary>
        public string Choose(string button) => Act(() =>
        {
            var dialog = Activity.Dialogs.LastOrDefault() ?? throw new Refusal("no dialog is open");
            if (!DialogButtons(dialog).Contains(button))
                throw new Refusal($"the dialog has no button '{button}'");
            return new Action[] { () => Activity.Answer(button) };
        }, true);

        /// <summary>The hardware back button.</summary>
        public string Back() => Act(() => new Action[] { Activity.OnBackPressed }, true);

        public string Theme(string theme) => Act(() =>
        {
            var requested = theme == "dark" ? OSAppTheme.Dark : theme == "light" ? OSAppTheme.Light : throw new Refusal("theme dark|light");
            return new Action[] { () => Activity.OnDeviceThemeChanged(requested) };
        }, true);

        public string Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            UiThread.WaitIdle();
            return Screen();
        }

        /// <summary>The top page: type and title, toolbar, one line per named element (list rows by index), a pending dialog.</summary>
        public string Screen()
        {
            try
            {
                return Read(Describe);
            }
            catch (Exception e)
            {
                return "! the screen cannot be read: " + (e.InnerException ?? e).Message;
            }
        }

        string Describe()
        {
            var page = Activity?.TopPage;
            if (page == null)
                return "(no page)";
            var lines = new List<string> { $"== {page.GetType().Name} {Quote(page.Title)}{Hex(page.BackgroundColor)}" };
            var items = ToolbarItems(page);
            if (items.Count > 0)
                lines.Add("toolbar: " + string.Join(" ", items.Select(item => "[" + ToolbarLabel(item) + (item.IsEnabled ? "" : " disabled") + "]")));
            foreach (var (name, element) in Named(page))
            {
                var flags = Flags(element, page);
                lines.Add($"{name}: {element.GetType().Name}{Value(element)}{flags}");
                if (element is ListView list && flags == "")
                    lines.AddRange(Rows(list).Select((row, index) => $"{name}#{index}: {row}"));
            }
            foreach (var dialog in Activity.Dialogs)
            {
                var head = dialog is AlertArguments alert ? $"alert: {Quote(alert.Title)} {Quote(alert.Message)}" : $"sheet: {Quote(((ActionSheetArguments)dialog).Title)}";
                lines.Add(head + " " + string.Join(" ", DialogButtons(dialog).Select(button => "[" + button + "]")));
            }
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Looks the command's element up and checks it on the main thread, then performs its steps
        /// as the user would, one after another once the app has settled; then shows the screen.
        /// While a dialog is open only its answer (or back) reaches the app.
        /// </summary>
        string Act(Func<Action[]> prepare, bool dialogAnswer = false)
        {
            Action[] steps = null;
            string refusal = null;
            UiThread.Invoke(() =>
            {
                try
                {
                    if (Activity == null)
                        throw new Refusal("the phone is not started");
                    if (!dialogAnswer && Activity.Dialogs.Count > 0)
                        throw new Refusal("a dialog is open: choose a button or go back");
                    steps = prepare();
                }
                catch (Exception e)
                {
                    refusal = e is Refusal ? e.Message : e.GetType().Name + ": " + e.Message;
                }
            });
            if (refusal != null)
                return "! " + refusal;
            for (var i = 0; i < steps.Length; i++)
            {
                UiThread.Post(steps[i]);
                UiThread.WaitIdle(i < steps.Length - 1 ? 50 : 300);
            }
            return Screen();
        }

        class Refusal : Exception
        {
            public Refusal(string message) : base(message)
            {
            }
        }

        Action TapElement(Element element, string name)
        {
            switch (element)
            {
                case MenuItem item:
                    return ((IMenuItemController)item).Activate;
                case Button button:
                    return button.SendClicked;
                case ImageButton button:
                    return ((IButtonController)button).SendClicked;
                case InputView _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    return () => ((VisualElement)element).Focus();
            }
            var view = Ancestors(element).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                ?? throw new Refusal(name + " is not tappable");
            return () =>
            {
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
            };
        }

        static Action TapRow(Element element, int row)
        {
            if (element is FlowListView flow)
            {
                var items = flow.FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
                return row < items.Count ? () => flow.TapItem(items[row]) : throw new Refusal($"the list has {items.Count} rows");
            }
            if (element is ListView list)
            {
                var count = list.TemplatedItems.Count;
                // No cell is passed here, while the Android list renderer passes the tapped row's
                // cell.
                return row < count ? () => ((IListViewController)list).NotifyRowTapped(row, null) : throw new Refusal($"the list has {count} rows");
            }
            throw new Refusal("not a list");
        }

        static bool Swipes(View view) => view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any();

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (; element != null && !(element is Page); element = element.Parent)
                yield return element;
        }

        Element Usable(string name) => Usable(FindOrNull(name) ?? throw new Refusal($"no element '{name}'"), name);

        Element Usable(Element element, string name)
        {
            var flags = Flags(element, Activity.TopPage);
            if (flags != "")
                throw new Refusal(name + " is " + flags.Trim().Replace(" ", " and "));
            return element;
        }

        /// <summary>By its screen name (bottomToolbar.btnOne), or a bare name that only one named control holds.</summary>
        Element FindOrNull(string name)
        {
            var named = Named(Activity.TopPage);
            var exact = named.FirstOrDefault(n => n.Name == name).Element;
            if (exact != null)
                return exact;
            var inner = named.Where(n => n.Name.EndsWith("." + name)).ToList();
            if (inner.Count > 1)
                throw new Refusal($"'{name}' is ambiguous: " + string.Join(", ", inner.Select(n => n.Name)));
            return inner.FirstOrDefault().Element;
        }

        /// <summary>The page's x:Name fields (and other fields holding elements), then those of its named controls.</summary>
        static List<(string Name, Element Element)> Named(Page page)
        {
            var named = new List<(string, Element)>();
            if (page != null)
                AddFields(page, "", named, new HashSet<Element> { page });
            return named;
        }

        static void AddFields(object owner, string prefix, List<(string, Element)> named, HashSet<Element> seen)
        {
            for (var type = owner.GetType(); type != null && type.Assembly != forms; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.Name.Contains('<') || !typeof(Element).IsAssignableFrom(field.FieldType)
                        || !(field.GetValue(owner) is Element element) || !seen.Add(element))
                        continue;
                    named.Add((prefix + field.Name, element));
                    if (element is View && element.GetType().Assembly != forms)
                        AddFields(element, prefix + field.Name + ".", named, seen);
                }
        }

        /// <summary>" gone" when the element is not on the page, else " hidden" and/or " disabled", else "".</summary>
        static string Flags(Element element, Page page)
        {
            var hidden = false;
            var e = element;
            for (; e != null && e != page; e = e.Parent)
                hidden |= e is VisualElement visual && !visual.IsVisible;
            if (e == null)
                return " gone";
            var disabled = element is VisualElement view ? !view.IsEnabled : element is MenuItem item && !item.IsEnabled;
            return (hidden ? " hidden" : "") + (disabled ? " disabled" : "");
        }

        static string Value(Element element)
        {
            switch (element)
            {
                case Label label: return " " + Quote(label.Text ?? label.FormattedText?.ToString());
                case Button button: return " " + Quote(button.Text);
                case Entry entry when entry.IsPassword: return " " + Quote(new string('*', entry.Text?.Length ?? 0));
                case InputView input: return " " + Quote(input.Text);
                case Picker picker:
                    return " " + Quote(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")
                        + " [" + string.Join("|", picker.Items) + "]";
                case DatePicker date: return " " + date.Date.ToString("yyyy-MM-dd");
                case TimePicker time: return " " + time.Time;
                case Switch toggle: return toggle.IsToggled ? " on" : " off";
                case CheckBox box: return box.IsChecked ? " checked" : " unchecked";
                case MenuItem item: return " " + Quote(item.Text);
                case FlowListView flow: return $" ({flow.FlowItemsSource?.Cast<object>().Count() ?? 0} rows)";
                case ListView list: return $" ({list.TemplatedItems.Count} rows)";
                case BoxView box: return Hex(box.BackgroundColor != Color.Default ? box.BackgroundColor : box.Color);
            }
            var source = element.GetType().GetProperty("Source")?.GetValue(element);
            switch (source)
            {
                case null: return "";
                case FileImageSource file: return " " + Quote(file.File);
                case UriImageSource uri: return " " + Quote(uri.Uri?.ToString());
                case UrlWebViewSource url: return " " + Quote(url.Url);
                case string text: return " " + Quote(text);
                default: return " " + Quote(source.GetType().Name);
            }
        }

        /// <summary>Each row as its template makes it for the item: the texts of its labels and cells.</summary>
        static IEnumerable<string> Rows(ListView list)
        {
            if (list is FlowListView flow)
                return (flow.FlowItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(item => RowText(flow.FlowItemTemplate, item, flow));
            var cells = list.TemplatedItems;
            return Enumerable.Range(0, cells.Count).Select(index => Texts(cells[index]));
        }

        static string RowText(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            if (template == null)
                return item?.ToString() ?? "";
            var content = (Element)template.CreateContent();
            content.BindingContext = item;
            return Texts(content);
        }

        static string Texts(Element content)
        {
            if (content is ViewCell cell)
                content = cell.View;
            if (content == null)
                return "";
            var texts = new List<string>();
            foreach (var element in new[] { content }.Concat(((IElementController)content).Descendants()))
            {
                if (element is TextCell textCell)
                    texts.AddRange(new[] { textCell.Text, textCell.Detail });
                else if ((element is Label || element is Button) && !Ancestors(element).TakeWhile(e => e != content.Parent).OfType<VisualElement>().Any(v => !v.IsVisible))
                    texts.Add(element is Label label ? label.Text ?? label.FormattedText?.ToString() : ((Button)element).Text);
            }
            return string.Join(" | ", texts.Where(text => !string.IsNullOrEmpty(text)));
        }

        /// <summary>What the action bar shows: the page's items and its navigation page's, unless the bar is hidden.</summary>
        static List<ToolbarItem> ToolbarItems(Page page)
        {
            var items = new List<ToolbarItem>();
            if (page == null || page.Parent is NavigationPage && !NavigationPage.GetHasNavigationBar(page))
                return items;
            for (Element e = page; e is Page owner; e = e.Parent)
                items.AddRange(owner.ToolbarItems);
            return items;
        }

        static string ToolbarLabel(ToolbarItem item) =>
            !string.IsNullOrEmpty(item.Text) ? item.Text : (item.IconImageSource as FileImageSource)?.File ?? "?";

        static List<string> DialogButtons(object dialog)
        {
            if (dialog is AlertArguments alert)
                return new[] { alert.Accept, alert.Cancel }.Where(button => button != null).ToList();
            var sheet = (ActionSheetArguments)dialog;
            return sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(button => button != null).ToList();
        }

        static string Hex(Color color) => color == Color.Default ? "" : " " + color.ToHex();

        static string Quote(string text) => "\"" + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
    }
}
