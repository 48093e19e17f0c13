// Stand-in for the order site's web services (the vendor's server can't be had here). It answers
// ASMX-style XML strings for any host name; members come from members.txt beside it: name, the
// lower-case MD5 of the password, and "locked" for a member not yet approved.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace Stubs
{
    public static class ShopServer
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            Start(port);
            Console.WriteLine($"[shop] listening on port {port}");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
        {
            var members = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "members.txt")).Select(line => line.Split(' ')).ToList();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://+:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var query = context.Request.QueryString;
                    string answer;
                    switch (context.Request.Url.AbsolutePath)
                    {
                        case "/buyService.asmx/GetHyLogin":
                            var member = members.FirstOrDefault(m => m[0] == query["UserName"] && m[1] == query["UserPass"]);
                            answer = member == null ? "会员名或密码错误" : member.Contains("locked") ? "帐号已锁定" : "登录成功";
                            break;
                        case "/api.asmx/GetGpsToXY":
                            answer = query["Lng"] + "," + query["Lat"];
                            break;
                        case "/api.asmx/SetUserGpsXY":
                            Console.WriteLine($"[shop] {query["CoName"]}/{query["UserName"]} at {query["Lng"]},{query["Lat"]}");
                            answer = "ok";
                            break;
                        default:
                            context.Response.StatusCode = 404;
                            context.Response.Close();
                            continue;
                    }
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.Close(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">" + SecurityElement.Escape(answer) + "</string>"), false);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
