/*
 * Small helpers: a digits-only check, an MD5 digest as hex of a string's UTF-8 bytes, and a
 * blocking HTTP GET that returns error text in place of throwing.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace CustomRenderer.Models
{
    public class FunClass
    {
        public bool IsNumber(string str)
        {
            // Only ASCII 0-9 count, so "13800138000" is true while "1380013800x", "+86…", spaces,
            // null and "" are false.
            return !string.IsNullOrEmpty(str) && str.All(c => c >= '0' && c <= '9');
        }

        public string GetMD5(string str)
        {
            // Convert.ToHexString writes uppercase hex, 32 characters for the 16-byte hash; a null
            // str makes GetBytes throw.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str)));
        }

        // The response body, or the exception's full text when the request fails.
        public string Get(string url)
        {
            try
            {
                // The calling thread waits for the whole response.
                using (var client = new HttpClient())
                    return client.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
    }
}
