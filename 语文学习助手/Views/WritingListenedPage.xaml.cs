/*
 * Page that binds to a WritingListenedViewModel and hands it a callback returning the page. While
 * the page is visible, it passes display-info changes to the view model's ResetOrientation;
 * OnAppearing subscribes to them and OnDisappearing unsubscribes.
 */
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
            // The view model gets the page only through this delegate, which calls GetMe.
            _viewModel.GetParent=GetMe;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribe here because OnAppearing subscribed on a static event; without this
            // the display service keeps the page alive.
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }
        /// <summary>
        /// Runs on any main-display change, not only rotation, so ResetOrientation may run more
        /// than once per turn.
        /// </summary>
        void OnMainDisplayInfoChanged(object sender, Xamarin.Essentials.DisplayInfoChangedEventArgs e)
        {
            // Switch orientation
            _viewModel.ResetOrientation();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each subscription here is paired with the removal in OnDisappearing, so repeated
            // visits do not stack handlers.
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            _viewModel.OnAppearing();
        }
        private ContentPage GetMe()
        {
            return this;
        }
    }
}
