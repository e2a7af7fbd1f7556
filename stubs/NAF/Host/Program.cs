// Stand-in for the ERP host program: it does the host's part only. It starts the plug-in's
// start class with the key the host hands plug-ins, and runs the message loop on its window.
using System;
using System.Windows.Forms;

namespace NAF.Host
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var key = Environment.GetEnvironmentVariable("NETSIS_TRUSTED_UPKEY");
            if (string.IsNullOrEmpty(key)) key = "demo-upkey";
            var form = fenmeLia.PluginEntry.Run(key);
            if (form != null) Application.Run(form);
        }
    }
}
