/*
 * Test helpers. Append opens the port file with FileShare.ReadWrite so it can write while a
 * listener holds the file open, and PumpUntil runs the form's message loop until a condition holds
 * or time runs out. The assembly attribute turns off parallel test runs, because the tests share
 * forms, ports and the message loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VirtualHaunt.Tests
{
    /// <summary>Writes to a port file as a show program would, and pumps the form's messages.</summary>
    internal static class Port
    {
        internal static void Append(string path, byte[] bytes)
        {
            using (var file = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                file.Write(bytes, 0, bytes.Length);
            }
        }

        internal static void Append(string path, string text)
        {
            Append(path, Encoding.ASCII.GetBytes(text));
        }

        internal static bool PumpUntil(Func<bool> done, int milliseconds = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < milliseconds)
            {
                // DoEvents processes queued messages so that work posted to this thread runs; the
                // sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Checks once more after the loop, so a condition met at the deadline still counts;
            // otherwise returns false.
            return done();
        }
    }
}
