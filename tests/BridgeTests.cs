/*
 * Drives the member page reached after a login: xUnit builds a new instance per test, so the
 * constructor logs in before each one. Each test then sends Phone commands, feeds lines to the
 * device classes, and compares what was printed. A js command passes the rest of its line to the
 * page's registered callback, go sends the WebView to a URL, and back presses the back key.
 */
using System.Linq;
using Stubs;
using Xunit;
using static CustomRenderer.Tests.LoginTests;
using static CustomRenderer.Tests.PhoneTests;

namespace CustomRenderer.Tests
{
    // The member's page after a login through the stand-in order server.
    public class BridgeTests
    {
        /// <summary>
        /// The member page that LogIn leaves open, with the password digest the app sends; tests
        /// expect the WebView to return here.
        /// </summary>
        readonly string page = $"http://{Domain}/wap/Default.aspx?UserName=ann&UserPass=e10adc3949ba59abbe56e057f20f883e";

        public BridgeTests() => LogIn(Domain, "ann", "123456");

        /// <summary>
        /// Also asserts that the command left the app open, meaning the back key did not close it.
        /// </summary>
        static string Run(string input, string command) => Capture(input, () => Assert.True(Phone.Command(command)));

        [Fact]
        public void GpsFixReachesThePageThroughTheOrderSite()
        {
            // Input is latitude,longitude, but the script gets longitude first: 30.25,120.16
            // becomes SetLonLat("120.16,30.25").
            Assert.Equal("[gps] latitude,longitude?\n[web] eval SetLonLat(\"120.16,30.25\")\n", Run("30.25,120.16\n", "js gpsxy"));
            // "nowhere" cannot be parsed as a number, so the fix fails and no eval is printed.
            Assert.Equal("[gps] latitude,longitude?\n", Run("nowhere\n", "js gpsxy"));
        }

        [Fact]
        public void ScannedCodeReachesThePageUnlessCancelled()
        {
            // Spaces around the scanned text are trimmed before SetQRCode; only the start of the
            // output is checked.
            Assert.StartsWith("[camera] code?\n[web] eval SetQRCode(\"ABC-123\")\n", Run("  ABC-123 \n", "js qrcode"));
            // An empty line is a cancelled scan, so nothing reaches the page.
            Assert.Equal("[camera] code?\n", Run("\n", "js qrcode"));
        }

        [Fact]
        public void ScriptDialsAndTextsNumbersOnly()
        {
            Assert.Equal("[phone] dial 13800138000\n", Run("", "js tel:13800138000"));
            // A tel: number with a non-digit is dropped without dialling; sms: opens an empty
            // message to the number.
            Assert.Equal("", Run("", "js tel:1380013800x"));
            Assert.Equal("[sms] to 13800138000: \n", Run("", "js sms:13800138000"));
        }

        [Fact]
        public void ScriptOpensLinksAndMaps()
        {
            // to: drops its prefix and opens the rest outside the app; a link in another scheme is
            // opened whole.
            Assert.Equal("[phone] open http://www.shop.example/map\n", Run("", "js to:http://www.shop.example/map"));
            Assert.Equal("[phone] open androidamap://route/plan\n", Run("", "js androidamap://route/plan"));
        }

        [Fact]
        public void PhoneAndMapLinksLeaveTheWebViewOnItsPage()
        {
            var back = "[web] back to " + page + "\n";
            // Each link is handed to the phone and the WebView goes back to the member page; the
            // dial and text lines come before the open line, the map site's after it.
            Assert.Equal("[phone] dial 13800138000\n[web] open tel:13800138000\n" + back, Run("", "go tel:13800138000"));
            Assert.Equal("[sms] to 13800138000: \n[web] open sms:13800138000\n" + back, Run("", "go sms:13800138000"));
            Assert.Equal("[web] open https://m.amap.com/nav\n[phone] open https://m.amap.com/nav\n" + back, Run("", "go https://m.amap.com/nav"));
        }

        [Fact]
        public void BackKeyGoesBackInTheWebView()
        {
            Run("", "go http://www.shop.example/wap/cart.aspx");
            // After one go the history holds two pages, so back moves within the WebView instead
            // of leaving the page.
            Assert.Equal("[web] back to " + page + "\n", Run("", "back"));
        }

        [Fact]
        public void UserPositionIsSentToTheOrderSite()
        {
            // After the login, the top of the stack is the member page; GetUserGpsXY is called on
            // it directly.
            var shown = (HybridWebViewPage)Phone.App.MainPage.Navigation.NavigationStack.Last();
            // The server logs an empty company name before the slash, then longitude before
            // latitude.
            Assert.Equal("[gps] latitude,longitude?\n[shop] /ann at 120.16,30.25\n", Capture("30.25,120.16\n", shown.GetUserGpsXY));
        }
    }
}
