// Stand-in for the crash-report web script (MBsendcrash.php), which mails each report it is
// posted: this one prints the posted form fields and answers 200.
// Run: mono crashreports.exe http://127.0.0.1:8085/
using System;
using System.IO;
using System.Net;
using System.Web;

namespace crashreports
{
    static class Program
    {
        static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Waiting for crash reports on " + args[0]);
            while (true)
            {
                var context = listener.GetContext();
                var fields = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                foreach (string name in fields)
                {
                    Console.WriteLine(name + ": " + fields[name]);
                }
                Console.WriteLine();
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
    }
}
