/*
 * Starts ShopServer once on a free local port and drives the Login page through Phone, checking
 * the alerts, the saved preferences and the page each login leaves.
 */
using System.Net;
using System.Net.Sockets;
using Stubs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static CustomRenderer.Tests.PhoneTests;

namespace CustomRenderer.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Static, so the server starts once for every test class that reads Domain; it holds
        /// host:port with no scheme.
        /// </summary>
        public static readonly string Domain = StartShop();

        static string StartShop()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped so ShopServer can bind
            // to it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            ShopServer.Start(port);
            return "127.0.0.1:" + port;
        }

        // Starts the app, goes back to the login form, fills what is given and taps 登 录.
        public static string LogIn(string domain, string user, string password) => Capture("", () =>
        {
            var app = Phone.Start();
            // The app opens on the member site, so back first pops to the Login page.
            Phone.Command("back");
            // Set directly rather than through type, so a null domain stays possible, as the first
            // refusal case needs.
            app.MainPage.Navigation.NavigationStack[0].FindByName<Entry>("entryUrl").Text = domain;
            if (user != null)
                Phone.Command("type 用户名或手机号 " + user);
            if (password != null)
                Phone.Command("type 登录密码 " + password);
            Phone.Command("tap 登 录");
        });

        [Fact]
        public void EmptyFieldsAreRefusedInOrder()
        {
            // Each missing field gets its own alert.
            Assert.EndsWith("[alert] 提示: 订货域名不能为空\n", LogIn(null, "ann", "123456"));
            Assert.EndsWith("[alert] 提示: 会员名不能为空\n", LogIn(Domain, null, "123456"));
            Assert.EndsWith("[alert] 提示: 密码不能为空\n", LogIn(Domain, "ann", null));
        }

        [Fact]
        public void ApprovedMemberOpensTheMemberPage()
        {
            var output = LogIn(Domain, "ann", "123456");
            Assert.EndsWith($"[web] open http://{Domain}/wap/Default.aspx?UserName=ann&UserPass=e10adc3949ba59abbe56e057f20f883e\n[page] HybridWebViewPage\n", output);
            // The user name is kept, the save-password flag is False, so no password is stored,
            // and the site's base URL goes into the app properties.
            Assert.Equal("ann", Preferences.Get("key_UserName", null));
            Assert.Equal("False", Preferences.Get("key_SavePass", null));
            Assert.Null(Preferences.Get("key_PassWrod", null));
            Assert.Equal("http://" + Domain, Phone.App.Properties["JxcURL"]);
            // A user name with a plus sign and a country code also reaches the member page.
            Assert.EndsWith("[page] HybridWebViewPage\n", LogIn(Domain, "+8613800138000", "123456"));
        }

        [Fact]
        public void RefusedLoginsSayWhy()
        {
            // Refusals come from the server's answer for a locked member or a wrong password, and
            // from a domain whose request fails.
            Assert.EndsWith("[alert] 提示: 未审核帐号，不能登录\n", LogIn(Domain, "bob", "123456"));
            Assert.EndsWith("[alert] 提示: 会员名或密码错误\n", LogIn(Domain, "ann", "654321"));
            Assert.EndsWith("[alert] 提示: 订货域名不存在\n", LogIn("127.0.0.1:1", "ann", "123456"));
        }
    }
}
