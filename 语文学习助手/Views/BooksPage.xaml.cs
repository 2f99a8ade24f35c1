/*
 * Page bound to a BooksViewModel that resets the view model's orientation on appearing and on each
 * display change while visible, and sends the user to the login route when no user name is set.
 */
using Xamarin.Forms;
using 语文学习助手.Models;
using 语文学习助手.ViewModels;
using Xamarin.Essentials;
using 语文学习助手.Services;

namespace 语文学习助手.Views
{
    public partial class BooksPage : ContentPage
    {
        BooksViewModel _viewModel;

        public BooksPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new BooksViewModel();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pairs with the subscription in OnAppearing, so a hidden page stops handling display
            // changes.
            DeviceDisplay.MainDisplayInfoChanged -=
                OnMainDisplayInfoChanged;
        }

        void OnMainDisplayInfoChanged(object sender,
                                      DisplayInfoChangedEventArgs e)
        {
           _viewModel.ResetOrientation();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();

            // Called directly because the handler below only fires on later display changes.
            _viewModel.ResetOrientation();
            DeviceDisplay.MainDisplayInfoChanged +=OnMainDisplayInfoChanged;
            if(string.IsNullOrEmpty(RestfulAPI.instance.UserName))
                Shell.Current.GoToAsync("//LoginPage");
        }
    }
}
