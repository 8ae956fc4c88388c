/*
 * Runs frmMain with unhandled exceptions routed to ReportCrash. ReportCrash uses clsFunctions to
 * send the exception text and the machine's MAC address to the address in the CrashReportEmail
 * setting.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace VirtualHaunt
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // ThrowException stops Windows Forms from catching UI-thread exceptions itself, so
            // they reach the AppDomain handler registered next.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            AppDomain.CurrentDomain.UnhandledException += ReportCrash;
            Application.Run(new frmMain());
        }

        internal static void ReportCrash(object sender, UnhandledExceptionEventArgs e)
        {
            var functions = new clsFunctions();
            functions.SendEmail(ConfigurationManager.AppSettings["CrashReportEmail"], "VirtualHaunt crash report",
                                e.ExceptionObject + Environment.NewLine + functions.GetMACaddress());
        }
    }
}
