using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using 语文学习助手.Services;
using 语文学习助手.ViewModels;
using 语文学习助手.Views;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartWithNoUserShowsSignInPage()
        {
            AppHost.NoServer();
            AppHost.StartApp();
            await AppHost.Shown<LoginPage>();
            Assert.Contains("显示页面: LoginPage", AppHost.Output);
        }

        [Fact]
        public async Task RotatingTheScreenRelayoutsBooksPage()
        {
            await using var server = await AppHost.StartServer();
            Shell shell = await AppHost.SignedIn();
            await shell.GoToAsync("//BooksPage");
            var books = (BooksViewModel)(await AppHost.Shown<BooksPage>()).BindingContext;
            Assert.True(books.ShowVertical);
            DeviceDisplay.Rotate();
            try
            {
                Assert.True(books.ShowHorizontal);
                Assert.False(books.ShowVertical);
            }
            finally
            {
                // DeviceDisplay keeps its state in statics, so the screen is turned back even if
                // an assertion fails, leaving portrait for the tests that follow.
                DeviceDisplay.Rotate();
            }
        }
    }
}
