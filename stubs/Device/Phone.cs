// Stands in for the phone: Launch starts the Android head's main launcher activity as Android
// would (created, and OnCreate called, on the main thread); Screen shows the app as text; Run takes
// a typed touch (tap TEXT, back, scroll, push KEY=VALUE..., link URL) and shows the screen once the
// page is no longer busy. All Forms work runs on the main thread, posted and waited for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.AppCenter.Push;
using Plugin.Toast;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using WebView = Xamarin.Forms.WebView;

namespace MiteMex.Device
{
    public sealed class Phone
    {
        /// <summary>Longest wait for the page to stop being busy after a command.</summary>
        public static readonly TimeSpan BusyTimeout = TimeSpan.FromSeconds(8);

        private static Phone current;
        private readonly List<string> notes = new List<string>();
        private readonly List<object> dialogs = new List<object>();

        static Phone()
        {
            Context.ActivityStarted += (context, intent) => current?.Note("opened: " + intent.DataString);
            CrossToastPopUp.Shown += message => current?.Note("toast: " + message);
            Looper.Crashed += ex => current?.Crash(ex);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, args) => current?.Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Phone), Page.ActionSheetSignalName, (page, args) => current?.Open(args));
        }

        private Phone()
        {
        }

        /// <summary>
        /// Starts the app: the Android head's activity marked [Activity(MainLauncher = true)] is created
        /// and its OnCreate called on the main thread; returns once the first page is idle. One phone
        /// at a time: a new launch replaces the previous one.
        /// </summary>
        public static Phone Launch()
        {
            var phone = current = new Phone();
            var activityType = Assembly.Load("MiteMex.Mobile.Droid").GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            phone.OnMainThread(() => new Instrumentation().CallActivityOnCreate((Activity)Activator.CreateInstance(activityType), null));
            phone.WaitUntilIdle();
            return phone;
        }

        /// <summary>Runs one typed command, waits until the page is idle and returns the screen.</summary>
        public string Run(string command)
        {
            lock (notes)
            {
                notes.Clear();
            }

            var words = command.Trim().Split(new[] { ' ' }, 2);
            var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            string notice = null;
            try
            {
                switch (words[0])
                {
                    case "tap":
                        notice = OnMainThread(() => Tap(argument));
                        break;
                    case "back":
                        OnMainThread(Back);
                        break;
                    case "scroll":
                        var loading = OnMainThread(Scroll);
                        notice = loading == null ? "no list that loads more" : null;
                        loading?.Wait(BusyTimeout);
                        break;
                    case "push":
                        var data = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(pair => pair.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : string.Empty);
                        OnMainThread(() => Push.Deliver(data));
                        break;
                    case "link":
                        notice = OnMainThread(() => Link(argument));
                        break;
                    case "quit":
                        return string.Empty;
                    default:
                        notice = "unknown command: " + words[0];
                        break;
                }
            }
            catch (Exception ex) when (!(ex is TimeoutException))
            {
                // As on a phone, what the app throws while handling a touch ends up as a crash.
                Crash(ex);
            }

            WaitUntilIdle();
            return notice == null ? Screen() : notice + "\n" + Screen();
        }

        /// <summary>The screen, one shown thing a line, then what happened since the last command (toasts, what opened, crashes).</summary>
        public string Screen()
        {
            var lines = OnMainThread(() => Look().Select(shown => shown.Line).ToList());
            lock (notes)
            {
                lines.AddRange(notes);
            }

            return string.Join("\n", lines);
        }

        /// <summary>Waits until no shown busy indicator is busy and no shown web view loads, for half a second in a row (BusyTimeout at most).</summary>
        public void WaitUntilIdle()
        {
            var deadline = DateTime.UtcNow + BusyTimeout;
            for (var quiet = 0; quiet < 5 && DateTime.UtcNow < deadline;)
            {
                Thread.Sleep(100);
                quiet = OnMainThread(() => Look().Any(shown => shown.Busy)) ? 0 : quiet + 1;
            }
        }

        public void OnMainThread(Action action) => OnMainThread(() =>
        {
            action();
            return true;
        });

        /// <summary>Runs the function on the app's main thread and returns its result, or throws its exception.</summary>
        public T OnMainThread<T>(Func<T> function)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                return function();
            }

            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception ex)
                {
                    result.SetException(ex);
                }
            });
            if (!result.Task.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The app is not responding: its main thread is blocked.");
            }

            return result.Task.Result;
        }

        private void Note(string line)
        {
            lock (notes)
            {
                notes.Add(Display(line));
            }
        }

        private void Crash(Exception ex)
        {
            ex = ex.GetBaseException();
            Note($"crash: {ex.GetType().Name}: {ex.Message}");
        }

        private void Open(object dialog)
        {
            lock (dialogs)
            {
                dialogs.Add(dialog);
            }
        }

        private object[] Dialogs()
        {
            lock (dialogs)
            {
                return dialogs.ToArray();
            }
        }

        private string Tap(string text)
        {
            var dialog = Dialogs().LastOrDefault();
            if (dialog != null)
            {
                return Answer(dialog, text) ? null : $"no '{text}' in the open dialog";
            }

            var target = Look().FirstOrDefault(shown => shown.Texts.Any(t => t == text || Display(t) == text));
            var problem = target == null ? "not on screen" : !Enabled(target.Element) ? "disabled" : target.Tap == null ? "nothing happens" : null;
            if (problem != null)
            {
                return $"{problem}: {text}";
            }

            target.Tap();
            return null;
        }

        private bool Answer(object dialog, string text)
        {
            if (dialog is AlertArguments alert && (text == alert.Accept || text == alert.Cancel))
            {
                alert.SetResult(text == alert.Accept);
            }
            else if (dialog is ActionSheetArguments sheet && (sheet.Buttons.Contains(text) || text == sheet.Cancel || text == sheet.Destruction))
            {
                sheet.SetResult(text);
            }
            else
            {
                return false;
            }

            lock (dialogs)
            {
                dialogs.Remove(dialog);
            }

            return true;
        }

        /// <summary>As Android's back key: cancels an open dialog, else the top page handles it (a navigation page pops, a modal page closes).</summary>
        private void Back()
        {
            var dialog = Dialogs().LastOrDefault();
            if (dialog != null)
            {
                Answer(dialog, (dialog as AlertArguments)?.Cancel ?? (dialog as ActionSheetArguments)?.Cancel);
                return;
            }

            var main = Application.Current?.MainPage;
            (main?.Navigation.ModalStack.LastOrDefault() ?? main)?.SendBackButtonPressed();
        }

        /// <summary>Scrolls the shown list that loads on demand to its last item; returns the load that starts.</summary>
        private Task Scroll()
        {
            var list = Look().Select(shown => shown.Element).OfType<RadListView>()
                .FirstOrDefault(l => l.IsLoadOnDemandEnabled && l.ItemsSource is ListViewLoadOnDemandCollection);
            if (!(list?.ItemsSource is ListViewLoadOnDemandCollection source) || source.Count == 0)
            {
                return list == null ? null : Task.CompletedTask;
            }

            list.ScrollItemIntoView(source[source.Count - 1]);
            return source.LoadMoreAsync();
        }

        private string Link(string url)
        {
            var web = Look().Select(shown => shown.Element).OfType<WebView>().FirstOrDefault();
            if (!(web != null && Platform.GetRenderer(web) is WebViewRenderer renderer))
            {
                return "no web view on screen";
            }

            renderer.Control.FollowLink(url);
            return null;
        }

        /// <summary>What the screen shows, in order: the page, its title and toolbar items, its content, open dialogs.</summary>
        private List<Shown> Look()
        {
            var list = new List<Shown>();
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }

            if (page == null)
            {
                return list;
            }

            list.Add(new Shown("page", page.GetType().Name));
            if (!string.IsNullOrEmpty(page.Title))
            {
                list.Add(new Shown("title", page.Title));
            }

            foreach (var item in page.ToolbarItems)
            {
                list.Add(new Shown("toolbar", item.Text, item.IsEnabled ? null : "disabled", item.Text) { Tap = ((IMenuItemController)item).Activate });
            }

            Walk(page, list);
            foreach (var dialog in Dialogs())
            {
                var sheet = dialog as ActionSheetArguments;
                var alert = dialog as AlertArguments;
                var buttons = sheet?.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }) ?? new[] { alert.Accept, alert.Cancel };
                var title = sheet == null ? $"alert: {alert.Title} | {alert.Message}" : "sheet: " + sheet.Title;
                list.Add(new Shown(title + " |" + string.Concat(buttons.Where(b => b != null).Select(b => $" [{b}]")), string.Empty));
            }

            return list;
        }

        private static void Walk(Element element, List<Shown> list)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            switch (element)
            {
                case TabViewHeaderItem tab:
                    list.Add(Tappable("tab", tab, tab.IsSelected ? "selected" : null, tab.Text));
                    return;
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        list.Add(Tappable("label", label, null, text));
                    }

                    return;
                case Button button:
                    var shown = Tappable("button", button, null, button.Text);
                    shown.Tap = ((IButtonController)button).SendClicked;
                    list.Add(shown);
                    return;
                case WebView web:
                    // Shown now: the platform gives it its renderer (once), which loads its source.
                    var control = (Platform.GetRenderer(web) as WebViewRenderer)?.Control;
                    list.Add(new Shown("web", $"{control?.Url} height {web.HeightRequest}", control?.BackgroundColor.A == 0 ? "transparent" : null)
                    {
                        Element = web,
                        Busy = control?.Progress < 100,
                    });
                    return;
                case Map map:
                    list.Add(new Shown("map", $"{map.Pins.Count} pins"));
                    foreach (var pin in map.Pins)
                    {
                        var icon = pin.Icon == null ? "default" : pin.Icon.Type == BitmapDescriptorType.Stream ? $"image {pin.Icon.Stream.Length} bytes" : "view";
                        list.Add(new Shown("pin", $"{pin.Label} | {pin.Address} | {pin.Position.Latitude:0.######}, {pin.Position.Longitude:0.######} | {icon}"));
                    }

                    return;
                case RadBusyIndicator busy when busy.IsBusy:
                    list.Add(new Shown("busy", string.Empty) { Busy = true });
                    break;
                case RadSideDrawer drawer when drawer.IsOpen:
                    // The open drawer lies over the main content, so it comes first.
                    Walk(drawer.DrawerContent, list);
                    Walk(drawer.MainContent, list);
                    return;
                case RadListView listView:
                    list.Add(new Shown("list", $"{listView.Children.Count} items") { Element = listView });
                    foreach (var itemView in listView.Children.Where(v => v.IsVisible))
                    {
                        // An item is one line of its texts; a tap on any of them taps the item.
                        var parts = new List<Shown>();
                        Walk(itemView, parts);
                        var texts = parts.SelectMany(part => part.Texts).ToArray();
                        list.Add(Tappable("item", itemView, null, texts));
                    }

                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, list);
            }
        }

        /// <summary>Shown texts that a tap reaches through the nearest tap gesture on the element or an ancestor.</summary>
        private static Shown Tappable(string kind, Element element, string mark, params string[] texts)
        {
            var shown = new Shown(kind, string.Join(" | ", texts), Enabled(element) ? mark : "disabled", texts) { Element = element };
            for (var e = element; e != null && shown.Tap == null && !(e is Page); e = e.Parent)
            {
                var view = e as View;
                var gesture = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                shown.Tap = gesture == null ? (Action)null : () => gesture.SendTapped(view);
            }

            return shown;
        }

        private static bool Enabled(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Icon glyphs (private use characters, e.g. Font Awesome's) as U+XXXX; line breaks as " / ".</summary>
        private static string Display(string text)
        {
            var builder = new StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                builder.Append(c >= '\uE000' && c <= '\uF8FF' ? $"U+{(int)c:X4}" : c == '\n' ? " / " : c == '\r' ? string.Empty : c.ToString());
            }

            return builder.ToString();
        }

        private sealed class Shown
        {
            public Shown(string kind, string text, string mark = null, params string[] texts)
            {
                Line = Display(kind + (text.Length == 0 ? null : ": " + text) + (mark == null ? null : $" [{mark}]"));
                Texts = texts;
            }

            public string Line { get; }

            /// <summary>The texts a tap can name.</summary>
            public string[] Texts { get; }

            public Element Element { get; set; }

            public Action Tap { get; set; }

            public bool Busy { get; set; }
        }
    }
}
