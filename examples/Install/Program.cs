// Plays the setup program's part for clsInstaller: Install, then Commit, with the arguments given,
// for example folder=/opt/virtualhaunt/
using System.Collections;
using System.Configuration.Install;
using VirtualHaunt;

static class Program
{
    static void Main(string[] args)
    {
        var installer = new clsInstaller { Context = new InstallContext(null, args) };
        var savedState = new Hashtable();
        installer.Install(savedState);
        installer.Commit(savedState);
    }
}
