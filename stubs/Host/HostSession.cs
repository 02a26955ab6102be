// Stand-in for Android and the device's screen (see Program.cs). A HostSession does Android's part and
// no more: it runs the app's main thread, creates SalesAnywhere.Droid.MainActivity and runs its OnCreate,
// and plays the user: each command acts on the top page through the elements' own handlers, then the
// session waits until the app is idle and returns the screen as text (Screen.cs). Tests use it directly.
//
// Commands, one a line (NAME is an x:Name; TEXT a visible text or one line of it, Entry placeholder or row text; a NAME or
// TEXT with spaces may be quoted where another argument follows; NAME/TYPE or TEXT/TYPE is the first element of that
// type from the one named or showing TEXT on, e.g. `Hammer/Entry` the entry in Hammer's row):
//   tap NAME|TEXT        Button/ImageButton click (pressed, released, clicked), tap gesture of the element
//                        or its nearest ancestor, list row of a cell, a row's context action (by its text),
//                        Switch/CheckBox toggle, Entry/Picker focus
//   type NAME TEXT       Entry/Editor/SearchBar: focus, set Text, Completed (the keyboard's Done key;
//                        SearchBar: search button), unfocus; signature pad: TEXT is one stroke ("x,y x,y ...")
//   pick NAME ITEM|INDEX Picker item (text or index); DatePicker date (yyyy-MM-dd); TimePicker time (hh:mm)
//   item LIST ROW        tap a ListView row (ItemSelected, ItemTapped); LIST is a name or list index, ROW a
//                        row index (a number) or row text (a whole row, one part of it, else a substring)
//   hold LIST ROW TEXT   long press on a ListView row, then its context action TEXT (ROW as for item; a ROW
//                        text with spaces is quoted)
//   toggle NAME          Switch, CheckBox or SwitchCell
//   tab NAME|INDEX       select a tab of the TabbedPage shown
//   toolbar NAME|TEXT    activate a toolbar item; `toolbar menu` opens the flyout (drawer) menu, `toolbar up`
//                        is the toolbar's Up arrow (pops the navigation page without asking the page)
//   back                 Android's back key: cancels a dialog, closes a popup, else goes to the pages
//   answer TEXT          an alert's button or an action sheet's item; for a prompt, the text entered
//                        (the prompt's cancel text cancels it)
//   scan TEXT            the scanner page shown (ZXing) reads a QR code holding TEXT
//   push TAG BODY        a push message (Firebase data title, body, tag, click_action) arrives and the user taps
//                        the notification the app posts (the activity gets its intent)
//   show                 print the screen; quit: the app goes to sleep (Properties saved) and the Host ends
//   # ...                comment
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace SalesAnywhere.Host
{
    public sealed partial class HostSession : MarshalByRefObject, IDisposable
    {
        readonly bool tablet;
        Thread thread;
        MainLoop loop;
        bool stopped, asleep;
        int baselineWorkers;
        VisualElement focused;
        SalesAnywhere.Droid.MainActivity activity;

        /// <summary>Longest wait for the app to become idle after a command.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
        /// <summary>While app work is outstanding (an async handler, a background call), the screen counts
        /// as settled once it has not changed for this long.</summary>
        public TimeSpan StableTime { get; set; } = TimeSpan.FromSeconds(2);
        public string DataDir { get; }

        /// <summary>The data folder (created) becomes SALESANYWHERE_DATA for the app and the Android stand-in.</summary>
        public HostSession(string dataDir, bool tablet)
        {
            DataDir = Path.GetFullPath(dataDir);
            this.tablet = tablet;
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("SALESANYWHERE_DATA", DataDir);
            // the app's own files folder (LocalApplicationData: UserDbInfo.db, the offline databases), as on Android per app
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
        }

        /// <summary>Starts the main thread, creates MainActivity, runs OnCreate and waits until the app is idle.</summary>
        public void Start()
        {
            using (var ready = new ManualResetEventSlim())
            {
                thread = new Thread(() => { loop = new MainLoop(); ready.Set(); while (!stopped) loop.RunOne(-1); }) { IsBackground = true, Name = "main" };
                thread.Start();
                ready.Wait();
            }
            Invoke(() =>
            {
                HeadlessPlatform.Tablet = tablet;
                HeadlessPlatform.Overlays = () => PopupNavigation.Instance.PopupStack;
                while (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync(false);
                // A new app process: no DependencyService instance (the notification manager with its handlers) survives
                // from an earlier session in this process.
                foreach (var data in ((System.Collections.IDictionary)typeof(DependencyService).GetField("DependencyImplementations",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Values.OfType<object>())
                    data.GetType().GetProperty("GlobalInstance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(data, null);
                // Android creates the app's [Application] class before its launcher activity.
                new SalesAnywhere.Droid.MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer).OnCreate();
                activity = new SalesAnywhere.Droid.MainActivity();
                activity.PerformCreate(null);
                WaitIdle();
                return 0;
            });
        }

        /// <summary>Runs one command line and returns what it reported ("! ..." lines) and the screen.</summary>
        public string Do(string command)
        {
            var line = command.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            return Invoke(() =>
            {
                string note;
                try { note = Execute(line); }
                catch (CommandError e) { note = "! " + e.Message; }
                catch (Exception e) { note = Describe(e is System.Reflection.TargetInvocationException t ? t.InnerException : e); }
                WaitIdle();
                return (note == null ? "" : note + "\n") + Report();
            });
        }

        /// <summary>The screen as text (and any exceptions the app threw since the last report).</summary>
        public string Screen() => Invoke(Report);

        public void Dispose()
        {
            if (thread == null) return;
            Invoke(() => { Sleep(); stopped = true; return 0; });
            thread.Join();
            thread = null;
        }

        void Sleep()
        {
            if (asleep) return;
            asleep = true;
            Application.Current?.SendSleep();
            WaitIdle();
        }

        T Invoke<T>(Func<T> work)
        {
            T result = default;
            Exception error = null;
            // Pool threads busy before the command (the caller's own, a test runner's) are not the app's work.
            baselineWorkers = PoolThreadsInUse();
            using (var done = new ManualResetEventSlim())
            {
                loop.Post(_ => { try { result = work(); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        string Report()
        {
            var text = new StringBuilder();
            while (loop.Errors.TryDequeue(out var e)) text.AppendLine(Describe(e));
            return text + Render();
        }

        static string Describe(Exception e) =>
            "! exception " + e.GetType().Name + ": " + e.Message + " " +
            (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Contains(" at "))?.Trim();

        /// <summary>Runs the main loop until the app is idle: no queued work, and either no async handler
        /// running and no background work (or a dialog waiting for the user), or a screen that has not
        /// changed for StableTime (5 times that while background work runs). Bounded by Timeout.</summary>
        void WaitIdle()
        {
            var total = Stopwatch.StartNew();
            var stable = Stopwatch.StartNew();
            string last = null;
            while (total.Elapsed < Timeout)
            {
                if (loop.RunOne(0)) continue;
                HeadlessPlatform.Sync();
                if (loop.Pending > 0) continue;
                bool settled = (loop.Operations == 0 || HeadlessPlatform.Dialogs.Count > 0) && BusyWorkers() == 0;
                if (loop.RunOne(settled ? 100 : 50)) continue;
                if (settled) return;
                var screen = Render();
                if (screen != last) { last = screen; stable.Restart(); }
                else if (stable.Elapsed >= (BusyWorkers() == 0 ? StableTime : TimeSpan.FromTicks(StableTime.Ticks * 5))) return;
            }
        }

        int BusyWorkers() => PoolThreadsInUse() - baselineWorkers;

        static int PoolThreadsInUse()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available;
        }

        string Execute(string line)
        {
            var (verb, rest) = Split(line);
            if (HeadlessPlatform.Dialogs.Count > 0 && verb != "answer" && verb != "back" && verb != "show" && verb != "quit")
                throw new CommandError("a dialog is open: answer it or press back");
            switch (verb)
            {
                case "show": return null;
                case "quit": Sleep(); return "(the app went to sleep)";
                case "tap": return Tap(Find(rest));
                case "type": { var (name, text) = Split(rest); return TypeText(Find(name), text); }
                case "pick": { var (name, item) = Split(rest); return Pick(Find(name), item); }
                case "item": { var (list, row) = Split(rest); return Item(list, row); }
                case "hold": { var (list, row) = Split(rest); return Hold(list, row); }
                case "toggle": Unfocus(); return Toggle(Find(rest));
                case "tab": Unfocus(); return Tab(rest);
                case "toolbar": Unfocus(); return Toolbar(rest);
                case "back": Unfocus(); return Back();
                case "answer": return Answer(rest);
                case "scan": return Scan(rest);
                case "push": { var (tag, body) = Split(rest); return Push(tag, body); }
                default: throw new CommandError("unknown command " + verb);
            }
        }

        /// <summary>First word (or "quoted words") and the rest (unquoted if it is quoted as a whole).</summary>
        string Push(string tag, string body)
        {
            Android.App.NotificationManager.LastContentIntent = null;
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.Deliver(new System.Collections.Generic.Dictionary<string, object>
                { { "title", "SalesAnywhere" }, { "body", body }, { "tag", tag }, { "click_action", "OPEN_ACTIVITY" } });
            var intent = Android.App.NotificationManager.LastContentIntent;
            if (intent == null) return "(no notification)";
            activity.PerformNewIntent(intent);
            return null;
        }

        static (string, string) Split(string text)
        {
            text = text.Trim();
            int end = text.StartsWith("\"") ? text.IndexOf('"', 1) : text.IndexOf(' ');
            if (end < 0) return (Unquote(text), "");
            var first = text.StartsWith("\"") ? text.Substring(1, end - 1) : text.Substring(0, end);
            return (first, Unquote(text.Substring(end + 1).Trim()));
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        string Tap(Element e)
        {
            if (e is VisualElement v && !v.IsEnabled) throw new CommandError("disabled: " + Who(e));
            switch (e)
            {
                case Switch _: case CheckBox _: Unfocus(); return Toggle(e);
                case InputView _: case Picker _: case DatePicker _: case TimePicker _: Focus((VisualElement)e); return null;
                case Button _: case ImageButton _: Unfocus(); Click(e); return null;
                case MenuItem m: Unfocus(); ((IMenuItemController)m).Activate(); return null;
            }
            Unfocus();
            for (var x = e; x != null && !(x is Page); x = x.Parent)
            {
                var taps = (x as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps?.Count > 0) { foreach (var t in taps) t.SendTapped((View)x); return null; }
                if (x is Cell cell && cell.Parent is ListView) return TapRow(cell);
            }
            throw new CommandError("nothing to tap on " + Who(e));
        }

        /// <summary>A native touch and click. A button with its own touch/click methods (the app's
        /// CustButton) also gets what its renderer does with them (CustButtonRenderer: OnPressed on touch
        /// down, OnReleased on touch up, SendClickedCommand on click).</summary>
        static void Click(Element button)
        {
            var controller = (IButtonController)button;
            controller.SendPressed();
            Call(button, "OnPressed");
            controller.SendReleased();
            Call(button, "OnReleased");
            controller.SendClicked();
            Call(button, "SendClickedCommand");
        }

        static void Call(object target, string method)
        {
            var m = target.GetType().GetMethod(method, Type.EmptyTypes);
            if (m != null && m.DeclaringType.Assembly != typeof(Button).Assembly) m.Invoke(target, null);
        }

        void Focus(VisualElement v)
        {
            if (focused == v) return;
            Unfocus();
            focused = v;
            ((IElementController)v).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        void Unfocus()
        {
            var v = focused;
            focused = null;
            if (v != null) ((IElementController)v).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        string TypeText(Element e, string text)
        {
            if (e is SignaturePad.Forms.SignaturePadView pad)
            {
                pad.Strokes.Add(text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','))
                    .Select(p => new Point(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))).ToArray());
                return null;
            }
            if (e is Slider slider)
            {
                if (!slider.IsEnabled) throw new CommandError("disabled: " + Who(e));
                slider.Value = double.Parse(text, CultureInfo.InvariantCulture);
                return null;
            }
            if (!(e is InputView input)) throw new CommandError("not a text field: " + Who(e));
            if (!input.IsEnabled || input.IsReadOnly) throw new CommandError("read-only: " + Who(e));
            if (input.MaxLength >= 0 && text.Length > input.MaxLength) text = text.Substring(0, input.MaxLength);
            Focus(input);
            input.Text = text;
            if (e is Entry entry) ((IEntryController)entry).SendCompleted();
            if (e is Editor editor) ((IEditorController)editor).SendCompleted();
            if (e is SearchBar search) ((ISearchBarController)search).OnSearchButtonPressed();
            Unfocus();
            return null;
        }

        string Pick(Element e, string item)
        {
            if (e is VisualElement v && !v.IsEnabled) throw new CommandError("disabled: " + Who(e));
            switch (e)
            {
                case Picker picker:
                    int index = picker.Items.IndexOf(item);
                    if (index < 0) index = picker.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 && (!int.TryParse(item, out index) || index < 0 || index >= picker.Items.Count))
                        throw new CommandError("no item " + item + " in " + Who(e));
                    Focus(picker);
                    picker.SelectedIndex = index;
                    break;
                case DatePicker date:
                    Focus(date);
                    date.Date = DateTime.ParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case TimePicker time:
                    Focus(time);
                    time.Time = TimeSpan.ParseExact(item, @"h\:mm", CultureInfo.InvariantCulture);
                    break;
                default: throw new CommandError("not a picker: " + Who(e));
            }
            Unfocus();
            return null;
        }

        string Item(string listKey, string row) => TapRow(Row(listKey, row));

        /// <summary>Long press on a row: the cell's context action with that text.</summary>
        string Hold(string listKey, string rest)
        {
            var (row, action) = Split(rest);
            var item = Row(listKey, row).ContextActions.FirstOrDefault(m => string.Equals(m.Text, action, StringComparison.OrdinalIgnoreCase))
                ?? throw new CommandError("no context action " + action);
            ((IMenuItemController)item).Activate();
            return null;
        }

        Cell Row(string listKey, string row)
        {
            Unfocus();
            var lists = Shown().Where(s => s.Element is ListView).ToList();
            var list = lists.FirstOrDefault(s => s.Name == listKey)?.Element as ListView
                ?? (int.TryParse(listKey, out var n) && n >= 0 && n < lists.Count ? (ListView)lists[n].Element : null)
                ?? throw new CommandError("no list " + listKey);
            var cells = HeadlessPlatform.Cells(list).ToList();
            var rows = cells.Select(RowText).ToList();
            if (!int.TryParse(row, out var index)) index = rows.FindIndex(r => r == row || r.Split(new[] { " | " }, StringSplitOptions.None).Contains(row));
            if (index < 0) index = rows.FindIndex(r => r.IndexOf(row, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0 || index >= cells.Count) throw new CommandError("no row " + row + " in " + listKey);
            return cells[index];
        }

        static string TapRow(Cell cell)
        {
            var list = (ListView)cell.Parent;
            if (!list.IsEnabled || !cell.IsEnabled) throw new CommandError("disabled row");
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled) { list.NotifyRowTapped(items.IndexOf(cell), cell); return null; }
            for (int g = 0; g < items.Count; g++)
            {
                int i = items.GetGroup(g).IndexOf(cell);
                if (i >= 0) { list.NotifyRowTapped(g, i, cell); return null; }
            }
            throw new CommandError("row not found");
        }

        string Toggle(Element e)
        {
            switch (e)
            {
                case Switch s when s.IsEnabled: s.IsToggled = !s.IsToggled; return null;
                case CheckBox c when c.IsEnabled: c.IsChecked = !c.IsChecked; return null;
                case SwitchCell c when c.IsEnabled: c.On = !c.On; return null;
                default: throw new CommandError("cannot toggle " + Who(e));
            }
        }

        string Tab(string key)
        {
            var tabs = Chain().OfType<TabbedPage>().LastOrDefault() ?? throw new CommandError("no tabs");
            var children = tabs.Children.ToList();
            var page = children.FirstOrDefault(c => string.Equals(c.Title, key, StringComparison.OrdinalIgnoreCase) || c.GetType().Name == key)
                ?? (int.TryParse(key, out var i) && i >= 0 && i < children.Count ? children[i] : throw new CommandError("no tab " + key));
            tabs.CurrentPage = page;
            return null;
        }

        string Toolbar(string key)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) throw new CommandError("a popup covers the toolbar");
            var flyout = Chain().OfType<FlyoutPage>().LastOrDefault();
            if (key == "menu" && flyout != null && !flyout.IsPresented) { flyout.IsPresented = true; return null; }
            if (key == "up" && UpPage(Chain()) is NavigationPage nav) { nav.PopAsync(); return null; }
            var names = Names(Chain());
            var item = ToolbarItems().FirstOrDefault(t => names.TryGetValue(t, out var n) && n == key)
                ?? ToolbarItems().FirstOrDefault(t => string.Equals(t.Text, key, StringComparison.OrdinalIgnoreCase))
                ?? throw new CommandError("no toolbar item " + key);
            if (!item.IsEnabled) throw new CommandError("disabled: " + key);
            ((IMenuItemController)item).Activate();
            return null;
        }

        string Back()
        {
            if (HeadlessPlatform.Dialogs.Count > 0)
            {
                var dialog = HeadlessPlatform.Dialogs[0];
                HeadlessPlatform.Dialogs.RemoveAt(0);
                (dialog as AlertArguments)?.SetResult(false);
                (dialog as ActionSheetArguments)?.SetResult(null);
                (dialog as PromptArguments)?.SetResult(null);
                return null;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return null;
            }
            var main = Application.Current?.MainPage ?? throw new CommandError("no page");
            var root = main.Navigation.ModalStack.LastOrDefault() ?? main;
            return root.SendBackButtonPressed() ? null : "(back not taken by the app: Android would close it)";
        }

        string Scan(string text)
        {
            var scanner = Top() as ZXing.Net.Mobile.Forms.ZXingScannerPage ?? throw new CommandError("no scanner page shown");
            if (!scanner.DeliverScan(text)) throw new CommandError("the scanner is not scanning");
            return null;
        }

        static string Answer(string text)
        {
            var dialog = HeadlessPlatform.Dialogs.FirstOrDefault() ?? throw new CommandError("no dialog");
            bool Is(string button) => button != null && string.Equals(button, text, StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments alert:
                    if (!Is(alert.Accept) && !Is(alert.Cancel)) throw new CommandError("answer " + Buttons(alert.Accept, alert.Cancel));
                    alert.SetResult(Is(alert.Accept));
                    break;
                case ActionSheetArguments sheet:
                    var choice = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(Is)
                        ?? throw new CommandError("answer " + Buttons(sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).ToArray()));
                    sheet.SetResult(choice);
                    break;
                case PromptArguments prompt:
                    prompt.SetResult(prompt.Cancel != null && text == prompt.Cancel ? null : text);
                    break;
            }
            HeadlessPlatform.Dialogs.Remove(dialog);
            return null;
        }

        sealed class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }
    }
}
