/*
 * Holds the output capture shared by the other test classes and one test of start-up and the back
 * key. The assembly attribute turns off parallel runs, since Phone and Console are process-wide
 * static state.
 */
using System;
using System.IO;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomRenderer.Tests
{
    public class PhoneTests
    {
        // Runs the phone's work with the given lines for its devices; returns what it printed.
        public static string Capture(string input, Action work)
        {
            // A "\n" line ending keeps the expected strings the same on every OS.
            var output = new StringWriter { NewLine = "\n" };
            Console.SetOut(output);
            // Each ReadLine by the GPS or scanner takes the next input line, and gets null once
            // the input runs out.
            Console.SetIn(new StringReader(input));
            work();
            return output.ToString();
        }

        [Fact]
        public void StartOpensTheOrderSiteAndTheBackKeyPopsToLoginThenCloses()
        {
            var output = Capture("", () =>
            {
                Phone.Start();
                Assert.True(Phone.Command("back"));
                Assert.False(Phone.Command("back"));
            });
            // Start opens the member site; the first back pops to Login, and the second returns
            // false because nothing is left to pop.
            Assert.Equal("[web] open http://www.shop.example/wap/Default.aspx\n[page] HybridWebViewPage\n[page] Login\n", output);
        }
    }
}
