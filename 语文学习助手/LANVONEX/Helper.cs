using Xamarin.Forms;

namespace LANVONEX
{
    public static class Helper
    {
        /// <summary>
        /// Shows the message as an alert on the current page; without a page there is nowhere to
        /// show it.
        /// </summary>
        public static void ShowMessage(string message, string title)
        {
            Page page = Application.Current?.MainPage;
            if (page != null)
            {
                Device.BeginInvokeOnMainThread(async () => await page.DisplayAlert(title, message, "确定"));
            }
        }
    }
}
