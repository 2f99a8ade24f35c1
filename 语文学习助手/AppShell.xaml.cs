/*
 * Registers string routes for six pages so navigation can push them by name, and logs out through
 * the shared API instance when its menu item is clicked.
 */
using System;
using Xamarin.Forms;
using 语文学习助手.Views;
using 语文学习助手.Services;

namespace 语文学习助手
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();

            Routing.RegisterRoute("UnitsPage", typeof(UnitsPage));
            Routing.RegisterRoute("UnitPage", typeof(UnitPage));
            Routing.RegisterRoute("LessonPage", typeof(LessonPage));
            Routing.RegisterRoute("NewItemPage", typeof(NewItemPage));
            Routing.RegisterRoute("WritingListenedPage", typeof(WritingListenedPage));
            Routing.RegisterRoute("ReadingPage", typeof(ReadingPage));
        }

        private async void OnMenuItemClicked(object sender, EventArgs e)
        {
            RestfulAPI.instance.Logout(true);
            // The // prefix makes an absolute route, so navigation resets to the login page
            // instead of pushing it onto the current stack.
            await Current.GoToAsync("//LoginPage");
        }
    }
}
