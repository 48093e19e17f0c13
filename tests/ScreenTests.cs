/*
 * Checks three pages outside the login flow, each shown through Phone on a freshly started app.
 */
using System.Linq;
using Stubs;
using Xamarin.Forms;
using Xunit;
using static CustomRenderer.Tests.PhoneTests;

namespace CustomRenderer.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void GreetingPageOpensItsFileAndGreetsWhatItsScriptSends()
        {
            var output = Capture("", () =>
            {
                Phone.Start();
                // Show makes the page the MainPage itself, with no navigation stack.
                Phone.Show(new HybridWebViewPageCS());
                Phone.Command("js Ann");
            });
            Assert.Matches(@"\[web\] open file:///.+/index\.html\n\[page\] HybridWebViewPageCS\n\[alert\] Alert: Hello Ann\n$", output);
        }

        [Fact]
        public void PageWebOpensTheMemberSite()
        {
            var output = Capture("", () =>
            {
                Phone.Start();
                Phone.Show(new PageWeb());
            });
            Assert.EndsWith("[web] open http://buy.shop.example/wapuser\n[page] PageWeb\n", output);
        }

        [Fact]
        public void SupportLabelOpensTheVendorSite()
        {
            // Login stays the root of the stack while the member page is on top.
            var login = (ContentPage)Phone.Start().MainPage.Navigation.NavigationStack[0];
            var label = ((Grid)login.Content).Children.OfType<Label>().Single();
            // Tapping the label's first recognizer opens a site through Device.OpenUri, which
            // Services prints as a phone open line.
            Assert.Equal("[phone] open https://www.vendor.example/sell.asp\n", Capture("", () => ((TapGestureRecognizer)label.GestureRecognizers[0]).SendTapped(label)));
        }
    }
}
