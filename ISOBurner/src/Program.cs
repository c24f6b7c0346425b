using System;
using System.Windows.Forms;

namespace ISOBurner
{
    static class Program
    {
        /// <summary>Started by the ics:// handler with one argument: user,password,manifestUrl,proxyFlag.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ISOBurnerForm(args.Length > 0 ? args[0] : string.Empty));
        }
    }
}
