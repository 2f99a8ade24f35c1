/*
 * Code-behind that makes a LoginViewModel the page's binding context and keeps its layout matched
 * to the screen orientation. ResetOrientation runs on appearing and on each display change while
 * the page is visible. The handler is removed on disappearing, so the static DeviceDisplay event
 * does not keep a hidden page alive.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using 语文学习助手.ViewModels;

namespace 语文学习助手.Views
{
    public partial class LoginPage : ContentPage
    {
        LoginViewModel _viewModel;

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new LoginViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.ResetOrientation();
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }

        void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            _viewModel.ResetOrientation();
        }
    }
}
