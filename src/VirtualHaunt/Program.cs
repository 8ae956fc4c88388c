using System;
using System.Windows.Forms;

namespace VirtualHaunt
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
