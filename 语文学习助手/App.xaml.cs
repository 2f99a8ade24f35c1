/*
 * Starts the Xamarin.Forms app: it loads its XAML, registers MockDataStore with DependencyService,
 * then makes AppShell the main page; the lifecycle hooks do nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using 语文学习助手.Services;
using 语文学习助手.Views;

namespace 语文学习助手
{
    public partial class App : Application
    {

        public App()
        {
            InitializeComponent();

            DependencyService.Register<MockDataStore>();
            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
