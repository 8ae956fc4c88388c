/*
 * Checks that ReportCrash sends its report as an HTTP form post. A local HttpListener takes one
 * request, decodes the form-encoded body into a dictionary, and the test compares the mail fields
 * with the exception text and the MAC address. The expected address has to match the
 * CrashReportEmail setting in the test configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace VirtualHaunt.Tests
{
    public class CrashReportTests
    {
        [Fact]
        public void AnUnhandledExceptionPostsTheReport()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18085/");
            listener.Start();
            // Takes exactly one request. '+' is turned back into a space before unescaping,
            // because form encoding writes spaces as '+'.
            var received = Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
                return body.Split('&').Select(field => field.Split('='))
                           .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')));
            });

            Program.ReportCrash(null, new UnhandledExceptionEventArgs(new FormatException("channel is not a number"), true));
            // Result blocks with no timeout, so a report that is never posted leaves the test
            // hanging.
            var fields = received.Result;
            listener.Stop();

            Assert.Equal("test@example.com", fields["MailEmail"]);
            Assert.Equal("VirtualHaunt crash report", fields["MailSubject"]);
            Assert.Contains("channel is not a number", fields["MailMessage"]);
            Assert.Contains(new clsFunctions().GetMACaddress(), fields["MailMessage"]);
        }
    }
}
