/*
 * Binds the page to its view model, refreshes it and resets its orientation on each appearance,
 * and sends the user to the login route when no user name is stored. While the page is visible,
 * display changes also trigger the orientation reset.
 */
using 语文学习助手.Models;
using 语文学习助手.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace 语文学习助手.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitsPage : ContentPage
    {
        UnitsViewModel _viewModel;

        public UnitsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new UnitsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();

            _viewModel.ResetOrientation();
            // Paired with the removal in OnDisappearing, so repeated appearances keep only one
            // subscription.
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            // The navigation is not awaited, so OnAppearing returns before the route change.
            if (string.IsNullOrEmpty(语文学习助手.Services.RestfulAPI.instance.UserName))
                Shell.Current.GoToAsync("//LoginPage");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }

        private void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            _viewModel.ResetOrientation();
        }
    }
}
