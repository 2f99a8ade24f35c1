using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;
using 语文学习助手.Droid;
using 语文学习助手.Services;

// Xamarin.Forms keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the server stand-in and the app the way Android does, and reads what the app printed.
    /// </summary>
    static class AppHost
    {
        static readonly StringWriter output = new StringWriter();
        static readonly TextWriter writer = TextWriter.Synchronized(output);

        static AppHost()
        {
            Console.SetOut(writer);
            // The remembered user name lives under LocalApplicationData.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        public static string Address { get; private set; }

        public static string Output
        {
            get { lock (writer) return output.ToString(); }
        }

        public static async Task<WebApplication> StartServer()
        {
            var server = Server.Program.Create(new[] { "--urls", "https://127.0.0.1:0", "--Logging:LogLevel:Default", "None" });
            await server.StartAsync();
            Address = new Uri(server.Urls.First()).Authority;
            return server;
        }

        /// <summary>
        /// Points the app at a loopback port where nothing listens.
        /// </summary>
        public static void NoServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }

        /// <summary>
        /// A new start of the app, as a new process would see it.
        /// </summary>
        public static Shell StartApp()
        {
            lock (writer) output.GetStringBuilder().Clear();
            RestfulAPI.instance = new RestfulAPI { Address = Address };
            new MainActivity().PerformCreate(null);
            return Shell.Current;
        }

        public static async Task<Shell> SignedIn()
        {
            Shell shell = StartApp();
            var login = (语文学习助手.ViewModels.LoginViewModel)(await Shown<语文学习助手.Views.LoginPage>()).BindingContext;
            login.InputUserName = "xiaoming";
            login.InputPassword = "123456";
            login.LoginCommand.Execute(null);
            await Shown<语文学习助手.Views.AboutPage>();
            return shell;
        }

        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
                await Task.Delay(20);
            Assert.True(condition(), Output);
        }

        public static async Task<T> Shown<T>() where T : Page
        {
            await Until(() => Shell.Current.CurrentPage is T);
            return (T)Shell.Current.CurrentPage;
        }
    }
}
