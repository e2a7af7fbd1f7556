// Stand-in for the ERP host's plug-in SDK (NAF): opening an ERP form (a voucher screen of the
// host). Here a plain window names the form code, type, mode and parameters it was asked for.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NAF.Dialog
{
    public class NetsisFormWindow : Form
    {
        /// <summary>Opens (modelessly) the window standing for ERP form <paramref name="formCode"/>.</summary>
        public static void Show(int formCode, int type, IList<string> parameters, string mode) =>
            new NetsisFormWindow(formCode, type, parameters ?? new List<string>(), mode).Show();

        private NetsisFormWindow(int formCode, int type, IList<string> parameters, string mode)
        {
            Text = "ERP formu " + formCode;
            Size = new Size(420, 260);
            StartPosition = FormStartPosition.CenterParent;
            var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            list.Items.Add("Form kodu: " + formCode);
            list.Items.Add("Tip: " + type);
            list.Items.Add("Mod: " + mode);
            list.Items.Add("Parametreler:");
            foreach (var p in parameters) list.Items.Add("  " + p);
            Controls.Add(list);
        }
    }
}
