using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using 语文学习助手.ViewModels;
using 语文学习助手.Services;

namespace 语文学习助手.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadingPage : ContentPage
    {
        ReadingViewModel _viewModel;

        public ReadingPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new ReadingViewModel();

            // The view model reaches the page through this delegate rather than holding a
            // reference to it.
            this._viewModel.GetParent = () =>
            {
                return this;
            };

            // I need to know when the device orientation change.
            // We don't have a DeviceOrientationChanged event, so we use this Essentials event
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
        }

        // We need to unregister the events when we leave of the page, the VM could be still alive and receive these events outside the page scope
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Essentials holds the handler, so without this the page and view model keep receiving
            // display changes after leaving.
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }

        void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            _viewModel.ResetOrientation();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Unsubscribing first keeps one handler attached when OnAppearing runs more than once,
            // including the first time after the constructor already subscribed.
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            _viewModel.OnAppearing();
        }
    }
}
