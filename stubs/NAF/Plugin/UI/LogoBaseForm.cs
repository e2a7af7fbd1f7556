// Stand-in for the ERP host's plug-in SDK (NAF): the base form every plug-in window derives from.
using System.Windows.Forms;

namespace NAF.Plugin.UI
{
    public class LogoBaseForm : Form
    {
        /// <summary>The host keeps a margin of 5 (left, right, bottom) and 26 (top) around a plug-in's content.</summary>
        public LogoBaseForm() { Padding = new Padding(5, 26, 5, 5); }

        /// <summary>The caption the host shows for the plug-in window; sets the form's Text.</summary>
        public string FormCaption
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
