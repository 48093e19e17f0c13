/*
 * Handles the login page: it checks three entries, saves the user name (and the password when the
 * switch is on), then sends a login request to the typed host with the password's lowercase MD5.
 * The reply text decides the outcome: on success the host goes into
 * App.Current.Properties["JxcURL"] and a HybridWebViewPage opens that host's wap page. Otherwise
 * an alert is chosen from the reply. The constructor sets a default JxcURL and pushes the default
 * wap page right away.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;
using Xamarin.Essentials;
using CustomRenderer.Models;

namespace CustomRenderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();

            App.Current.Properties["JxcURL"] = "http://www.shop.example";
            string registerUrl = "http://www.shop.example/wap/Default.aspx";
            Navigation.PushAsync(new HybridWebViewPage(registerUrl));
        }

        void OnClick_Login(object sender, EventArgs e)
        {
            // Checks run in order (URL, user, password); the first null entry shows its alert and
            // stops the handler.
            if (entryUrl.Text == null)
            {
                DisplayAlert("提示", "订货域名不能为空", "ok");
                return;
            }
            if (entryUser.Text == null)
            {
                DisplayAlert("提示", "会员名不能为空", "ok");
                return;
            }
            if (entryPass.Text == null)
            {
                DisplayAlert("提示", "密码不能为空", "ok");
                return;
            }
            string postUrl = entryUrl.Text.Trim().Replace("http://", "").Replace("https://", "").Replace("/", "");

            Preferences.Set("key_UserName", entryUser.Text.Trim());   //保存最近登录的手机号
            if (mySwitch.IsToggled)
                SecureStorage.SetAsync("key_PassWrod", entryPass.Text.Trim());   //记住密码时保存最近登录的密码

            myActivity.IsRunning = true;
            var my = new FunClass();
            string loginUrl = "http://" + postUrl + "/buyService.asmx/GetHyLogin?UserName=" + Uri.EscapeDataString(entryUser.Text.Trim()) + "&UserPass=" + my.GetMD5(entryPass.Text.Trim()).ToLower();
            string sPost = my.Get(loginUrl);
            // Success depends only on the reply containing the success text. On failure, a lock
            // marker comes first, then any reply longer than 120 characters counts as an unknown
            // domain, and everything else counts as a bad user name or password.
            if (sPost.IndexOf("成功") > -1)
            {
                Preferences.Set("key_SavePass", mySwitch.IsToggled.ToString());        //保存记住密码
                App.Current.Properties["JxcURL"] = "http://" + postUrl;

                string registerUrl = "http://" + postUrl + "/wap/Default.aspx?UserName=" + Uri.EscapeDataString(entryUser.Text.Trim()) + "&UserPass=" + my.GetMD5(entryPass.Text.Trim()).ToLower();
                Navigation.PushAsync(new HybridWebViewPage(registerUrl));
                myActivity.IsRunning = false;
            }
            else
            {
                myActivity.IsRunning = false;
                if (sPost.IndexOf("锁定") > -1)
                    DisplayAlert("提示", "未审核帐号，不能登录", "ok");
                else if (sPost.Length > 120)
                    DisplayAlert("提示", "订货域名不存在", "ok");
                else
                    DisplayAlert("提示", "会员名或密码错误", "ok");
            }


        }

        void OnTapped_Web(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.vendor.example/sell.asp"));
        }

    }
}
