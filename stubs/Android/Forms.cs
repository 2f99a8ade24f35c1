// Stand-in for Xamarin.Forms' Android platform: Forms.Init gives Forms its platform services, and
// LoadApplication shows the pages the way a phone would, printing what a person would see change.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object alertSubscriber = new object();

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, alert) =>
            {
                // The person presses the first button offered.
                Console.WriteLine($"提示: {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }

        class PlatformServices : IPlatformServices
        {
            static readonly HttpClient client = new HttpClient();

            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                // Runs the action at once on the calling thread and IsInvokeRequired is always
                // false; Xamarin.Forms on Android checks for the main thread and posts the action
                // to its looper, returning before it runs.
                action();
            }

            public Ticker CreateTicker()
            {
                return new TimerTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return client.GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                // Throws in this stub; on Android, Xamarin.Forms returns the application's
                // isolated storage.
                throw new NotSupportedException("无本地存储");
            }

            public void OpenUriAction(Uri uri)
            {
                Console.WriteLine($"打开网页: {uri}");
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                // The callback runs on thread-pool threads; on Android, Xamarin.Forms runs it on
                // the main thread.
                timer = new Timer(_ =>
                {
                    if (!callback())
                        timer.Dispose();
                }, null, interval, interval);
            }

            public void QuitApplication()
            {
                Environment.Exit(0);
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Always 0 by 0 in this stub; on Android the element's native view is measured.
                return new SizeRequest(new Size(0, 0));
            }
        }

        class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => SendSignals(), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Shows the application's main page. A Shell's current page is created here after start
        /// and after each navigation, the part that a phone's renderer plays.
        /// </summary>
        public void LoadApplication(Application application)
        {
            Application.Current = application;
            if (application.MainPage is Shell shell)
            {
                // Shell tells Navigated only once the renderer has made the new page.
                shell.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentState))
                        ShowCurrentPage(shell);
                };
                ShowCurrentPage(shell);
            }
        }

        bool showing;
        bool navigatedAgain;
        Page shown;

        /// <summary>
        /// A page may navigate while it is being created (OnAppearing); that navigation is shown
        /// once the page in hand is done.
        /// </summary>
        void ShowCurrentPage(Shell shell)
        {
            navigatedAgain = true;
            if (showing)
                return;
            showing = true;
            while (navigatedAgain)
            {
                navigatedAgain = false;
                ((IVisualElementController)shell).IsPlatformEnabled = true;
                var content = (IShellContentController)shell.CurrentItem?.CurrentItem?.CurrentItem;
                content?.GetOrCreateContent();
                Page page = shell.CurrentPage;
                if (page == null || page == shown)
                    continue;
                shown = page;
                ((IVisualElementController)page).IsPlatformEnabled = true;
                Console.WriteLine($"显示页面: {page.GetType().Name} {page.Title}");
            }
            showing = false;
        }
    }
}
