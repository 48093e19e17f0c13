/*
 * A WebView with a bindable string Uri and room for one string callback: the platform bridge hands
 * page-script data to InvokeAction, which passes it on to that callback.
 */
using System;
using Xamarin.Forms;

namespace CustomRenderer
{
    public class HybridWebView : WebView
    {
        /// <summary>
        /// Only one callback is held: a second RegisterAction replaces the first, and with none
        /// registered InvokeAction does nothing.
        /// </summary>
        Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        // Called by the platform's JavaScript bridge when the page calls invokeCSharpAction(data).
        public void InvokeAction(string data)
        {
            action?.Invoke(data);
        }
    }
}
