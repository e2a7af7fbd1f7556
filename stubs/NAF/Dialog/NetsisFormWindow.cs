// Stand-in for the ERP host's plug-in SDK (NAF): opening an ERP form (a voucher screen of the
// host). Here a plain window names the form code, type, mode and parameters it was asked for.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NAF.Dialog
{
    public class NetsisFormWindow : Form
    {
        public static int? LastFormCode { get; private set; }
        public static int? LastType { get; private set; }
        public static IList<string> LastParameters { get; private set; }
        public static string LastMode { get; private set; }

        /// <summary>Opens (modelessly) the window standing for ERP form <paramref name="formCode"/>.</summary>
        public static void Show(int formCode, int type, IList<string> parameters, string mode)
        {
            LastFormCode = formCode;
            LastType = type;
            LastParameters = (parameters ?? new List<string>()).ToList();
            LastMode = mode;
            new NetsisFormWindow().Show();
        }

        private NetsisFormWindow()
        {
            Text = "ERP formu " + LastFormCode;
            Size = new Size(420, 260);
            StartPosition = FormStartPosition.CenterParent;
            var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            list.Items.Add("Form kodu: " + LastFormCode);
            list.Items.Add("Tip: " + LastType);
            list.Items.Add("Mod: " + LastMode);
            list.Items.Add("Parametreler:");
            foreach (var p in LastParameters) list.Items.Add("  " + p);
            Controls.Add(list);
        }
    }
}
