/*
 * Tests of signing in, remembering a login and registering, each against a stub server started per
 * test except in the unreachable-server case. SignInPage starts the app fresh and returns the
 * login page's view model, so each test drives LoginCommand as the button would. Results are read
 * from the current Shell page, RestfulAPI.instance.UserName, and the 提示 lines the app writes to
 * AppHost.Output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using 语文学习助手.Services;
using 语文学习助手.ViewModels;
using 语文学习助手.Views;

namespace Tests
{
    public class SignInTests
    {
        static async Task<LoginViewModel> SignInPage()
        {
            AppHost.StartApp();
            return (LoginViewModel)(await AppHost.Shown<LoginPage>()).BindingContext;
        }

        [Fact]
        public async Task GoodCredentialsShowHomePage()
        {
            await using var server = await AppHost.StartServer();
            await AppHost.SignedIn();
            Assert.Equal("xiaoming", RestfulAPI.instance.UserName);
        }

        [Fact]
        public async Task RefusedSignInShowsServerReasonAndStays()
        {
            await using var server = await AppHost.StartServer();
            var login = await SignInPage();
            login.InputUserName = "xiaoming";
            login.InputPassword = "wrong";
            login.LoginCommand.Execute(null);
            // The server's refusal text is shown after an "Error: " prefix.
            await AppHost.Until(() => AppHost.Output.Contains("提示: Error: 用户名或密码错误"));

            // Empty fields give their own message and, like the refusal, keep the login page with
            // no user name set.
            login.InputUserName = "";
            login.InputPassword = "";
            login.LoginCommand.Execute(null);
            await AppHost.Until(() => AppHost.Output.Contains("提示: Error: 用户名和密码不能为空"));
            Assert.IsType<LoginPage>(Shell.Current.CurrentPage);
            Assert.Equal("", RestfulAPI.instance.UserName);
        }

        [Fact]
        public async Task UnreachableServerIsSaid()
        {
            AppHost.NoServer();
            var login = await SignInPage();
            login.InputUserName = "xiaoming";
            login.InputPassword = "123456";
            login.LoginCommand.Execute(null);
            // With no server started, the message names the address the app tried,
            // AppHost.Address.
            await AppHost.Until(() => AppHost.Output.Contains("提示: Error: 无法连接服务器 " + AppHost.Address));
            Assert.IsType<LoginPage>(Shell.Current.CurrentPage);
        }

        [Fact]
        public async Task RememberedUserSkipsSignInOnNextStartUntilSignedOut()
        {
            await using var server = await AppHost.StartServer();
            var login = await SignInPage();
            login.InputUserName = "xiaoming";
            login.InputPassword = "123456";
            // Remembering the login lets the next StartApp go straight to the home page with the
            // same user.
            login.IsRememberLogin = true;
            login.LoginCommand.Execute(null);
            await AppHost.Shown<AboutPage>();

            Shell shell = AppHost.StartApp();
            await AppHost.Shown<AboutPage>();
            Assert.Equal("xiaoming", RestfulAPI.instance.UserName);

            // 退出 in the flyout, as the flyout's renderer selects it.
            ((IShellController)shell).OnFlyoutItemSelected(shell.Items.Single(i => i.Title == "退出"));
            await AppHost.Shown<LoginPage>();
            Assert.Equal("", RestfulAPI.instance.UserName);

            // Signing out also drops the remembered login, so the next start shows the login page
            // again.
            AppHost.StartApp();
            await AppHost.Shown<LoginPage>();
        }

        [Fact]
        public async Task RegisterOpensServerPageAndTheNewUserCanSignIn()
        {
            await using var server = await AppHost.StartServer();
            var login = await SignInPage();
            login.RegisterCommand.Execute(null);
            // The register command only opens the server's registernow page, which is seen in the
            // output.
            Assert.Contains($"打开网页: https://{AppHost.Address}/registernow", AppHost.Output);

            // A GUID-based name is new on every run, so the first POST succeeds and the second
            // hits the duplicate-name check.
            string user = "u" + Guid.NewGuid().ToString("N");
            using var client = new HttpClient();
            Assert.Contains("<form", await client.GetStringAsync($"https://{AppHost.Address}/registernow"));
            var form = new Dictionary<string, string> { { "UserName", user }, { "Password", "pw" } };
            var registered = await client.PostAsync($"https://{AppHost.Address}/registernow", new FormUrlEncodedContent(form));
            Assert.True(registered.IsSuccessStatusCode);
            var again = await client.PostAsync($"https://{AppHost.Address}/registernow", new FormUrlEncodedContent(form));
            Assert.Equal("用户名已被使用", await again.Content.ReadAsStringAsync());

            login.InputUserName = user;
            login.InputPassword = "pw";
            login.LoginCommand.Execute(null);
            await AppHost.Shown<AboutPage>();
        }
    }
}
