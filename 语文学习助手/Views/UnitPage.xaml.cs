/*
 * Sets up a lesson list page backed by a UnitViewModel, with list items built from a nested
 * LessonTemplate that receives this page. Each time the page appears it refreshes the view model,
 * resets orientation and listens for display changes, which reset orientation again; it stops
 * listening when the page disappears.
 */
using Xamarin.Forms;
using 语文学习助手.Models;
using 语文学习助手.ViewModels;
using Xamarin.Essentials;

namespace 语文学习助手.Views
{
    public partial class UnitPage : ContentPage
    {
        UnitViewModel _viewModel;

        public UnitPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new UnitViewModel();
            // This page is the only parent passed, so it is where static resources are searched.
            ItemsListView.ItemTemplate = new DataTemplate(new LessonTemplate(this).LoadDataTemplate);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the handler here pairs with the subscription in OnAppearing, so repeated
            // appear and disappear cycles keep one handler.
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;

        }

        private void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            _viewModel.ResetOrientation();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            // Display changes made while the page was hidden were not observed, so orientation is
            // reset on each appearance.
            _viewModel.ResetOrientation();

            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
        }

        private sealed partial class LessonTemplate {
            /// <summary>
            /// The parents searched for static resources, nearest first.
            /// </summary>
            private readonly object[] parentValues;

            internal LessonTemplate(params object[] parentValues) {
                this.parentValues = parentValues;
            }
        }
    }
}
