/*
 * Installer hooks that RunInstaller(true) exposes to the installer tools. Install calls the base
 * step, shows loader errors in message boxes and does not rethrow them. Commit runs after the base
 * commit. It writes a register.bat into the folder given by the "folder" context parameter and
 * starts that batch file, which silently registers hhdspmc.dll with regsvr32. Rollback and
 * Uninstall only call the base class.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;

namespace VirtualHaunt
{
    [RunInstaller(true)]
    public class clsInstaller : Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Install(IDictionary savedState)
        {
            try
            {
                base.Install(savedState);
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Each loader error is shown separately. Because the exception is not rethrown, it
                // does not fail the install.
                foreach (var exSub in ex.LoaderExceptions)
                {
                    MessageBox.Show(exSub.Message);
                }
            }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);


            try
            {
                // If the parameter is missing, the indexer gives null, so ToString throws. The
                // general catch below then shows that error. The value is joined directly to file
                // names, so it must end with a separator: "C:\App\" gives "C:\App\register.bat".
                var folder = Context.Parameters["folder"].ToString();
                if (!string.IsNullOrEmpty(folder))
                {
                    using (var stream = new FileStream(folder + "register.bat", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        var strWriter = new StreamWriter(stream);
                        // The quotes keep paths with spaces intact, and /s stops regsvr32 from
                        // showing dialogs.
                        strWriter.WriteLine("regsvr32.exe \"" + folder + "hhdspmc.dll\" /s");
                        // Closing the writer flushes it before the batch file is started; without
                        // the flush the file could still be empty when it runs.
                        strWriter.Close();
                    }

                    // Process.Start does not wait, so Commit can return before registration has
                    // finished.
                    Process.Start(folder + "register.bat");
                }
            }
            catch (ReflectionTypeLoadException rex)
            {
                foreach (var exSub in rex.LoaderExceptions)
                {
                    MessageBox.Show(exSub.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        /// <summary>
        /// Disposes the designer container when it was created, then lets the base installer
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
