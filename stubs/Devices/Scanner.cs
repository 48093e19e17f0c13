// Stand-in for ZXing.Net.Mobile (not served): the phone's camera scanner. The code in front
// of the camera is read from standard input; an empty line is a cancelled scan.
using System;
using System.Threading.Tasks;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public Task<Result> Scan()
        {
            Console.WriteLine("[camera] code?");
            var text = Console.ReadLine();
            return Task.FromResult(string.IsNullOrEmpty(text) ? null : new Result(text, null, null, BarcodeFormat.QR_CODE));
        }
    }
}
