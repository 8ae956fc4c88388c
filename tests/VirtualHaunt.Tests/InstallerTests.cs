/*
 * Checks that running Install and then Commit on clsInstaller, with a folder= argument, replaces
 * register.bat in that folder with a single regsvr32 line that registers hhdspmc.dll silently.
 */
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace VirtualHaunt.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void CommitWritesRegisterBatIntoTheFolder()
        {
            // The trailing slash lets the test join paths by concatenation and match the folder
            // exactly as the installer writes it.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "register.bat", "old install\n");
            // chmod marks the old file executable, so this test needs a system with chmod on the
            // path.
            Process.Start("chmod", "+x " + folder + "register.bat").WaitForExit();

            var installer = new clsInstaller { Context = new InstallContext(null, new[] { "folder=" + folder }) };
            var state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);

            Assert.Equal(new[] { "regsvr32.exe \"" + folder + "hhdspmc.dll\" /s" }, File.ReadAllLines(folder + "register.bat"));
        }
    }
}
