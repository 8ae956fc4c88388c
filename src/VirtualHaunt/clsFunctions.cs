/*
 * Holds small helpers for opening a named embedded resource stream from an assembly, describing a
 * network adapter, and posting form fields to the URL stored in the "CrashReportUrl" app setting.
 * The three methods share no state, so they can be called in any order.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;

namespace VirtualHaunt
{
    internal class clsFunctions
    {
        /// <summary>
        /// The resource name is built as assemblyName + "." + fileName, so "Foo" and "a.wav" look
        /// up "Foo.a.wav". Any failure, including the not-found case, is rethrown as a plain
        /// Exception whose message is prefixed with the assembly name, and the original exception
        /// type is not kept.
        /// </summary>
        public Stream GetEmbeddedFile(string assemblyName, string fileName)
        {
            try
            {
                var assembly = Assembly.Load(assemblyName);
                var stream = assembly.GetManifestResourceStream(assemblyName + "." + fileName);
                if (stream == null)
                {
                    throw new Exception("Could not locate embedded resource '" + fileName +
                                        "' in assembly '" + assemblyName + "'");
                }

                return stream;
            }
            catch (Exception ex)
            {
                throw new Exception(assemblyName + ": " + ex.Message);
            }
        }
        
        public string GetMACaddress()
        {
            var nics = NetworkInterface.GetAllNetworkInterfaces();
            // The return inside the loop ends it on the first pass, so only the first adapter is
            // described, and "N/A" comes back only when no interfaces exist.
            for (var i = 0; i < nics.Length; i++)
            {
                var ni = nics[i];
                return ni.Description + " " + ni.GetPhysicalAddress().ToString();              
            }
            return "N/A";
        }

        /// <summary>
        /// The message is sent twice, as MailMessage and as MailHTML. Any exception WebClient
        /// throws reaches the caller.
        /// </summary>
        public void SendEmail(string Email, string Subject, string Message)
        {
            var wc = new WebClient();
            var data = new NameValueCollection
            {
                // This values are the inputs of the HTML Form
                {"MailEmail", Email},
                {"MailSubject", Subject},
                {"MailMessage", Message},
                {"MailHTML", Message}
            };
            // UploadValues sends the fields form-encoded with POST and waits for the reply, which
            // is discarded. If the setting is missing, the URL is null and the call throws.
            wc.UploadValues(System.Configuration.ConfigurationManager.AppSettings["CrashReportUrl"], data);
        }
    }
}
