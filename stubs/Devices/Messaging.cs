// Stand-in for Xam.Plugins.Messaging (not served): the phone's SMS app.
using System;

namespace Plugin.Messaging
{
    public class SmsMessenger
    {
        /// <summary>
        /// Always true here; the plugin's answer depends on the device.
        /// </summary>
        public bool CanSendSms => true;

        public void SendSms(string recipient, string message) => Console.WriteLine($"[sms] to {recipient}: {message}");
    }

    public class CrossMessaging
    {
        public static CrossMessaging Current { get; } = new CrossMessaging();

        public SmsMessenger SmsMessenger { get; } = new SmsMessenger();
    }
}
