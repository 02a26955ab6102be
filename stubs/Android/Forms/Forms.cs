// Stand-in for the Android half of Xamarin.Forms (Forms.Init, FormsMaterial): instead of Android's
// renderers, Init installs a headless platform. Work for the main thread runs on a MainLoop that the
// Host's main thread pumps; alerts, action sheets and prompts wait in HeadlessPlatform.Dialogs for the
// Host to answer; Application.Properties persist in PropertyStore.forms in the data folder
// (SALESANYWHERE_DATA), so settings and a saved session survive a restart.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity that called Init (obsolete in Forms, still used by the app).</summary>
        [Obsolete("Context is obsolete as of version 2.5.")]
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Platform.Android.HeadlessPlatform.Install();
        }
    }

    public static class FormsMaterial
    {
        public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The main thread's work queue: a SynchronizationContext whose Post queues work that the
    /// thread which created it runs (RunOne), so `await` on the main thread resumes there.</summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;

        public static MainLoop Main { get; private set; }
        public Thread Thread { get; } = Thread.CurrentThread;
        /// <summary>Exceptions thrown by work on the loop (on a device the app would crash); the Host reports them.</summary>
        public ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();
        /// <summary>async void methods started on the main thread that have not finished yet.</summary>
        public int Operations => Volatile.Read(ref operations);
        public int Pending => queue.Count;

        public MainLoop() { Main = this; SetSynchronizationContext(this); }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) d(state);
            else using (var done = new ManualResetEventSlim()) { Post(_ => { try { d(state); } finally { done.Set(); } }, null); done.Wait(); }
        }

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>Runs the next queued piece of work, waiting up to timeoutMs for one; false if none came.</summary>
        public bool RunOne(int timeoutMs)
        {
            if (!queue.TryTake(out var work, timeoutMs)) return false;
            SetSynchronizationContext(this);
            try { work(); }
            catch (Exception e) { Errors.Enqueue(e); }
            return true;
        }
    }

    /// <summary>What Forms.Init installs, and what Android's renderers would do for the elements.</summary>
    public static class HeadlessPlatform
    {
        /// <summary>Set by the Host before Init: the device is a tablet (else a phone).</summary>
        public static bool Tablet { get; set; }
        public static Size ScreenSize => Tablet ? new Size(1280, 800) : new Size(411, 731);
        /// <summary>Alerts (AlertArguments), action sheets (ActionSheetArguments) and prompts
        /// (PromptArguments) shown and not yet answered, oldest first.</summary>
        public static List<object> Dialogs { get; } = new List<object>();
        /// <summary>Pages shown above the page stacks (the Host gives the popup stack).</summary>
        public static Func<IEnumerable<Page>> Overlays { get; set; }

        static List<Page> shown = new List<Page>();
        static readonly ConditionalWeakTable<Cell, object> rowsShown = new ConditionalWeakTable<Cell, object>();

        internal static void Install()
        {
            if (MainLoop.Main == null) new MainLoop();
            Device.PlatformServices = new Services();
            Device.Info = new Info();
            Device.SetIdiom(Tablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Dialogs.Clear();
            shown.Clear();
        }

        static HeadlessPlatform()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs, Page.PromptSignalName, (p, a) => Dialogs.Add(a));
        }

        /// <summary>The renderers' part, run when the main loop has no work: every element of the app's
        /// pages is platform-enabled (so pages show their alerts), pages that became visible are laid out
        /// on the screen and get Appearing, pages no longer visible get Disappearing.</summary>
        public static void Sync()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return;
            var overlays = Overlays?.Invoke().ToList() ?? new List<Page>();
            var roots = new List<Page> { main };
            roots.AddRange(main.Navigation.ModalStack);
            roots.AddRange(overlays);
            foreach (var root in roots) Enable(root);

            var visible = new List<Page>();
            AddVisible(roots[roots.Count - overlays.Count - 1], visible);
            visible.AddRange(overlays);
            var gone = shown.Where(p => !visible.Contains(p)).ToList();
            shown = visible;
            foreach (var page in gone) ((IPageController)page).SendDisappearing();
            foreach (var page in visible)
            {
                if (page.Width <= 0) page.Layout(new Rectangle(Point.Zero, ScreenSize));
                ((IPageController)page).SendAppearing();
                if (page is ContentPage) ShowRows(page);
            }
        }

        /// <summary>A list shows the rows that fit on the screen (about 50 units each) at its top: those
        /// cells get ItemAppearing once; rows further down would need scrolling.</summary>
        static void ShowRows(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            if (element is ListView list)
                foreach (var cell in Cells(list).Take((int)(ScreenSize.Height / 50)).ToList())
                    if (!rowsShown.TryGetValue(cell, out _)) { rowsShown.Add(cell, null); list.SendCellAppearing(cell); }
            foreach (var child in ((IElementController)element).LogicalChildren) ShowRows(child);
        }

        static void AddVisible(Page page, List<Page> visible)
        {
            if (page == null) return;
            visible.Add(page);
            if (page is FlyoutPage flyout) { AddVisible(flyout.Flyout, visible); AddVisible(flyout.Detail, visible); }
            else AddVisible((page as IPageContainer<Page>)?.CurrentPage, visible);
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual && !((IVisualElementController)visual).IsPlatformEnabled)
                ((IVisualElementController)visual).IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren) Enable(child);
            if (element is FlyoutPage flyout) { Enable(flyout.Flyout); Enable(flyout.Detail); }
            if (element is ListView list)
                foreach (var cell in Cells(list)) if (cell is ViewCell viewCell && viewCell.View != null) Enable(viewCell.View);
        }

        /// <summary>The cells of a list's rows, in order (rows of all groups for a grouped list).</summary>
        public static IEnumerable<Cell> Cells(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return list.IsGroupingEnabled ? Enumerable.Range(0, items.Count).SelectMany(g => items.GetGroup(g)) : items;
        }

        class Services : IPlatformServices
        {
            static readonly HashSet<Timer> timers = new HashSet<Timer>();

            public bool IsInvokeRequired => Thread.CurrentThread != MainLoop.Main.Thread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => MainLoop.Main.Post(_ => action(), null);
            public Ticker CreateTicker() => new NoAnimationTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            static readonly double[] sizes = { 14, 10, 14, 17, 22, 16, 14, 24, 16, 12 }; // by NamedSize, Android's values

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => sizes[(int)size];

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                Task.Run(() => System.Net.WebRequest.Create(uri).GetResponse().GetResponseStream(), cancellationToken);

            /// <summary>The app's private storage (the image cache of UriImageSource): the folder "isolated" in the data folder.</summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();

            sealed class Store : IIsolatedStorageFile
            {
                static string Full(string path) => Path.Combine(global::Android.StandInData.Folder, "isolated", path.TrimStart('/'));
                public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
                public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
                public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
                public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
                public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
                public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                    Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }

            /// <summary>Android opens the URI in another app (ACTION_VIEW): recorded in intents.log.</summary>
            public void OpenUriAction(Uri uri) => global::Android.StandInData.Log("intents.log", "OpenUri " + uri);

            /// <summary>The callback runs on the main loop, again after each interval while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => MainLoop.Main.Post(__ =>
                {
                    if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else lock (timers) { timers.Remove(timer); timer.Dispose(); }
                }, null));
                lock (timers) timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() { }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(100, widthConstraint), 40));
        }

        /// <summary>Nothing is drawn: animations are off, so they end at once with their final values.</summary>
        class NoAnimationTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() => MainLoop.Main.Post(_ => SendFinish(), null);
            protected override void DisableTimer() { }
        }

        class Info : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(ScreenSize.Width * ScalingFactor, ScreenSize.Height * ScalingFactor);
            public override Size ScaledScreenSize => ScreenSize;
            public override double ScalingFactor => 2;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class Deserializer : IDeserializer
        {
            static string File => Path.Combine(global::Android.StandInData.Folder, "PropertyStore.forms");
            static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!System.IO.File.Exists(File)) return Task.FromResult<IDictionary<string, object>>(null);
                using (var stream = System.IO.File.OpenRead(File))
                    return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                using (var stream = System.IO.File.Create(File))
                    Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                return Task.CompletedTask;
            }
        }
    }
}
