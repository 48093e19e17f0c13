/*
 * Hosts a HybridWebView and acts on string messages that the page's JavaScript posts through the
 * registered action. Show turns those messages into native actions: a GPS lookup, dialing, SMS,
 * opening external URIs, or QR scanning. Scan results and looked-up coordinates go back to the
 * page by evaluating the JavaScript functions SetQRCode and SetLonLat. Separate navigation
 * handlers catch tel:, sms: and amap links, hand them to the device, then step the web view back
 * so it does not stay on that URL. The back button walks web history and ends the process once no
 * history is left.
 */
using System;
using System.Xml;
using Xamarin.Forms;
using Plugin.Geolocator;
using ZXing.Mobile;
using Xamarin.Essentials;
using Plugin.Messaging;
using Plugin.Geolocator.Abstractions;
using Newtonsoft.Json;

namespace CustomRenderer
{
    public partial class HybridWebViewPage : ContentPage
    {
        /// <summary>
        /// Shared helper used here for the number checks and for the HTTP GET that both GPS methods
        /// send.
        /// </summary>
        private Models.FunClass Fun = new Models.FunClass();

        public HybridWebViewPage(string Str)
        {
            InitializeComponent();
            hybridWebView.Source = Str;

            // Every message the page posts arrives in Show as a plain string.
            hybridWebView.RegisterAction(data => Show(data));
        }

        /// <summary>
        /// The prefix tests are separate ifs rather than else-ifs, so each one is checked on its
        /// own. GPS and QR work is queued onto the main thread before it starts.
        /// </summary>
        public void Show(string Str)
        {
            if (Str.StartsWith("gpsxy", StringComparison.InvariantCultureIgnoreCase))
            {
                Device.BeginInvokeOnMainThread(() => GetGpsXY());
            }
            // The prefix is 4 characters, so Length > 10 means the number part has at least 7
            // characters: "tel:1234567" (11 chars) dials "1234567", while "tel:123456" is ignored.
            if (Str.StartsWith("tel:", StringComparison.InvariantCultureIgnoreCase) && Str.Length > 10)
            {
                var num = Str.Substring(4);
                if (Fun.IsNumber(num))
                {
                    PhoneDialer.Open(num);
                }
            }

            if (Str.StartsWith("sms:", StringComparison.InvariantCultureIgnoreCase) && Str.Length > 10)
            {
                var num = Str.Substring(4);
                if (Fun.IsNumber(num))
                {
                    var messenger = CrossMessaging.Current.SmsMessenger;
                    if (messenger.CanSendSms) messenger.SendSms(num, "");
                }
            }
            // After the 3-character prefix is dropped, the rest must be an absolute URI, or the
            // Uri constructor throws.
            if (Str.StartsWith("to:", StringComparison.InvariantCultureIgnoreCase) && Str.Length > 10)
            {
                Device.OpenUri(new Uri(Str.Substring(3)));
            }
            if (Str.StartsWith("androidamap://", StringComparison.InvariantCultureIgnoreCase))
            {
                Device.OpenUri(new Uri(Str));
            }
            // Only the whole message "qrcode", in any letter case, starts a scan.
            switch (Str.ToLower())
            {
                case "qrcode":
                    Device.BeginInvokeOnMainThread(() => GetQRCode());
                    break;
                default:
                    break;
            }            
        }
        private async void GetQRCode()
        {
            var scanner = new MobileBarcodeScanner();
            var result = await scanner.Scan();
            if (result != null)
            {
                // Serializing the trimmed text as JSON makes it a quoted, escaped JavaScript
                // string literal, so quotes in the scanned text cannot break the evaluated call. A
                // cancelled scan returns null and sends nothing.
                hybridWebView.Eval("SetQRCode(" + JsonConvert.SerializeObject(result.Text.Trim()) + ")");
                Console.WriteLine("Scanned Barcode: " + result.Text);
            }
        }
        
        public async void GetGpsXY()
        {
            try          {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                var position = await locator.GetPositionAsync();
                // The base address comes from the app property "JxcURL", and the coordinates use
                // the current culture's number format.
                string URL = App.Current.Properties["JxcURL"]?.ToString() + "/api.asmx/GetGpsToXY?Lng=" + position.Longitude.ToString() + "&Lat=" + position.Latitude.ToString();
                string XY =  Fun.Get(URL);
                // Only a reply containing a closing string element is parsed. The root's first
                // child value, which is its text, goes to SetLonLat. Any failure in the location,
                // request or parsing is caught and dropped, so the page gets no call.
                if (XY.IndexOf("</string>") > -1)
                {
                    XmlDocument xn = new XmlDocument();
                    xn.LoadXml(XY);
                    string s = xn.DocumentElement.ChildNodes[0].Value;
                    hybridWebView.Eval("SetLonLat(" + JsonConvert.SerializeObject(s) + ")");
                }
            }
            catch (Exception)
            {
            }
        }
        public async void GetUserGpsXY()
        {
            try {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                var position = await locator.GetPositionAsync();
                // The user name is escaped and the company name is inserted as stored. The
                // server's reply is not read.
                string URL = App.Current.Properties["JxcURL"]?.ToString() + "/api.asmx/SetUserGpsXY?CoName=" + Preferences.Get("key_CoName", "") + "&UserName=" + Uri.EscapeDataString(Preferences.Get("key_UserName", "")) + "&Lng=" + position.Longitude.ToString() + "&Lat=" + position.Latitude.ToString();
                
                Fun.Get(URL);
            }
            catch (Exception)
            {
            }
        }
        void OnGoPage(System.Object sender, System.EventArgs e)
        {
            hybridWebView.GoBack();
        }

        void hybridWebView_Navigated(System.Object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            // The amap URL is handed to the OS and the web view steps back. If no app can handle
            // it, the exception is only logged and the web view stays on that page.
            if (e.Url.StartsWith("https://m.amap.com", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    Device.OpenUri(new Uri(e.Url));
                    hybridWebView.GoBack();
                }
                catch (Exception ex) when (ex.Message.StartsWith("No Activity found to handle Intent", StringComparison.InvariantCulture))
                {
                    Console.WriteLine(ex);
                }
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the default back handling. When there is no history left, the
            // process is killed instead of popping the page.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (hybridWebView.CanGoBack)
                {
                    hybridWebView.GoBack();
                }
                else
                {
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                }
            });
            return true;
        }
        private void hybridWebView_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            // The URL is lowercased before matching, and the number must be longer than 8
            // characters. The step back is queued whether or not a call or SMS happened.
            var url = e.Url.ToLower();
            if (url.StartsWith("tel:", StringComparison.InvariantCultureIgnoreCase))
            {
                var num = url.Substring(4);
                if (num.Length > 8 && Fun.IsNumber(num))
                {
                    PhoneDialer.Open(num);
                }
                Device.BeginInvokeOnMainThread(() => SetGoBack());
            }

            if (url.StartsWith("sms:", StringComparison.InvariantCultureIgnoreCase))
            {
                var num = url.Substring(4);
                if (num.Length > 8 && Fun.IsNumber(num))
                {
                    var messenger = CrossMessaging.Current.SmsMessenger;
                    if (messenger.CanSendSms) messenger.SendSms(num, "");
                }
                Device.BeginInvokeOnMainThread(() => SetGoBack());
            }
        }
        private void SetGoBack()
        {
            hybridWebView.GoBack();
        }
        private void myWeb_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            var url = e.Url.ToLower();
            // Unlike hybridWebView_Navigating, the number gets no length or digit check here.
            if (url.StartsWith("tel:", StringComparison.InvariantCultureIgnoreCase))
            {
                PhoneDialer.Open(url.Substring(4));
                Device.BeginInvokeOnMainThread(() => SetGoBack());
            }

            if (url.StartsWith("sms:", StringComparison.InvariantCultureIgnoreCase))
            {
                var num = url.Substring(4);
                var messenger = CrossMessaging.Current.SmsMessenger;
                if (messenger.CanSendSms) messenger.SendSms(num, "");
                Device.BeginInvokeOnMainThread(() => SetGoBack());
            }
        }
        /// <summary>
        /// Nested contract declaring a single CloseApp method.
        /// </summary>
        public interface ICloseAppService
        {
            void CloseApp();
        }
    }
}
