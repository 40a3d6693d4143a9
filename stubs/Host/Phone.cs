// Stand-in for the phone and Xamarin.Forms' platform (there is no Android or iOS here): one
// main-loop thread that runs BeginInvokeOnMainThread work and timers, the platform services that
// Xamarin.Forms asks for, and alerts printed and answered on the console.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public class Phone : IPlatformServices, ISystemResourcesProvider
    {
        private readonly BlockingCollection<Action> _mainLoop = new BlockingCollection<Action>();
        private readonly Thread _mainThread;

        private Phone()
        {
            _mainThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainLoopContext(this));
                foreach (var work in _mainLoop.GetConsumingEnumerable())
                {
                    try { work(); }
                    catch (Exception ex) { Console.WriteLine($"[unhandled] {ex.GetType().Name}: {ex.Message}"); }
                }
            }) { IsBackground = true, Name = "main" };
            _mainThread.Start();
        }

        public static Phone Current { get; private set; }

        // Installs the platform once; later calls return the same phone.
        public static Phone Start()
        {
            if (Current != null) return Current;
            Current = new Phone();
            Device.PlatformServices = Current;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(Current);
            MessagingCenter.Subscribe<Page, AlertArguments>(Current, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message} [{alert.Cancel}]");
                alert.SetResult(true);
            });
            return Current;
        }

        // Runs work on the main loop and waits for its result.
        public T Run<T>(Func<T> work)
        {
            if (!IsInvokeRequired) return work();
            var done = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(() =>
            {
                try { done.SetResult(work()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Run(Action work) => Run(() => { work(); return true; });

        public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;

        /// <summary>
        /// Always Android and always light here, whatever a real device would report.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _mainLoop.Add(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        /// <summary>
        /// Anything that animates throws here, where a real platform supplies a ticker.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("no animations without a screen");

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using var md5 = MD5.Create();
            return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
        }

        /// <summary>
        /// Every NamedSize gives 14 here; real platforms return a size per named size and element
        /// type.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("no downloads without a screen");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

        public void QuitApplication() => _mainLoop.CompleteAdding();

        /// <summary>
        /// Every view measures 100 by 20 here, whatever its content and constraints, where a real
        /// renderer measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        private class MainLoopContext : SynchronizationContext
        {
            private readonly Phone _phone;

            public MainLoopContext(Phone phone) => _phone = phone;

            public override void Post(SendOrPostCallback d, object state) => _phone.BeginInvokeOnMainThread(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _phone.Run(() => d(state));
        }
    }
}
