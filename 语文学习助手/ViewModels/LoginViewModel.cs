/*
 * Collects a user name, a password and a remember flag through bindable properties and sends them
 * to RestfulAPI.instance.Login. An empty reply navigates to the absolute AboutPage route; any
 * other reply is shown in an error alert. Register opens the registration page on the host at
 * RestfulAPI.instance.Address in the system browser. Orientation is set once from the display, and
 * equal width and height count as horizontal.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using 语文学习助手.Services;

namespace 语文学习助手.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public LoginViewModel()
        {
            LoginCommand = new Command(OnLoginClicked);
            RegisterCommand = new Command(OnRegisterClicked);
            ResetOrientation();
        }
        public void ResetOrientation()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            // Only a strictly taller screen gives Vertical; a square one gives Horizontal.
            Orientation = displayInfo.Width < displayInfo.Height ? StackOrientation.Vertical : StackOrientation.Horizontal;
        }
        StackOrientation _orientation;
        public StackOrientation Orientation
        {
            get => _orientation;
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    OnPropertyChanged();
                }
            }
        }
        string _inputUserName;
        public string InputUserName { get => _inputUserName; set => SetProperty(ref _inputUserName, value); }
        string _inputPassword;
        public string InputPassword { get => _inputPassword; set => SetProperty(ref _inputPassword, value); }
        bool _isRememberLogin;
        public bool IsRememberLogin { get => _isRememberLogin; set => SetProperty(ref _isRememberLogin, value); }
        /// <summary>
        /// Declared async void, so exceptions from Login or from navigation are not caught here.
        /// </summary>
        private async void OnLoginClicked(object obj)
        {
            // Login with server method
            string info = await RestfulAPI.instance.Login(InputUserName, InputPassword, IsRememberLogin);
            // An empty or null reply means success; any other text is the error message shown.
            if (string.IsNullOrEmpty(info))
            { // i.e. Succeed

                // The "//" prefix makes this an absolute Shell route, which replaces the
                // navigation stack instead of pushing onto it.
                await Shell.Current.GoToAsync($"//{nameof(Views.AboutPage)}");
            }
            else
            {
                // If failed.
                await Shell.Current.DisplayAlert("Error", info, "OK");
            }
        }
        private void OnRegisterClicked(object obj)
        {
            // Open the server's registration page
            Launcher.OpenAsync(new Uri($"https://{RestfulAPI.instance.Address}/registernow"));
        }
        public Command RegisterCommand { get; set; }
        public Command LoginCommand { get; }
    }
}
