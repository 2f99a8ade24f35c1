using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using 语文学习助手.ViewModels;

namespace 语文学习助手.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WritingListenedPage : ContentPage
    {
        WritingListenedViewModel _viewModel;
        public WritingListenedPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new WritingListenedViewModel();
            // Lets the view model reach this page.
            _viewModel.GetParent=GetMe;

            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribe here because the constructor subscribed on a static event; without this
            // the display service keeps the page alive. Only the constructor subscribes, so after
            // a return to the page rotation changes no longer reach the view model.
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }
        void OnMainDisplayInfoChanged(object sender, Xamarin.Essentials.DisplayInfoChangedEventArgs e)
        {
            // Switch orientation
            _viewModel.ResetOrientation();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.OnAppearing();
        }
        private ContentPage GetMe()
        {
            return this;
        }
    }
}
