// Stand-in for Xamarin.Essentials' Preferences, SecureStorage (the phone's keystore) and
// PhoneDialer: the served package's netstandard build throws for them (their work is in its
// Android build).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void Set(string key, string value) => values[key] = value;

        public static string Get(string key, string defaultValue) => values.TryGetValue(key, out var value) ? value : defaultValue;
    }

    public static class SecureStorage
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static Task SetAsync(string key, string value)
        {
            values[key] = value;
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine("[phone] dial " + number);
    }
}
