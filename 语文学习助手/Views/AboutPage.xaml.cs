/*
 * Loads books into an AboutViewModel in the background while showing a loading indicator. While
 * the page is visible, it passes display changes to the view model and sends users without a user
 * name to the login page.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Threading.Tasks;
using 语文学习助手.Services;
using 语文学习助手.Models;
using 语文学习助手.ViewModels;

namespace 语文学习助手.Views
{
    public partial class AboutPage : ContentPage
    {
        AboutViewModel _viewModel;

        public AboutPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new AboutViewModel();
            // Loading runs off the UI thread, so the constructor returns before books arrive and
            // indicator changes are marshalled back to the main thread.
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() => { loadingIndicator.IsVisible = true; });
                await _viewModel.LoadBooks();
                Device.BeginInvokeOnMainThread(() => { loadingIndicator.IsVisible= false; });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            if (string.IsNullOrEmpty(RestfulAPI.instance.UserName))
            {
                Shell.Current.GoToAsync("//LoginPage");
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so a hidden page stops receiving display
            // changes.
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }

        void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            _viewModel.ResetOrientation();
        }
    }
}
