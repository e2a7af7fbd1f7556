using System.Windows.Forms;

namespace fenmeLia
{
    /// <summary>
    /// The plug-in's dashboard window; the statement window only keeps a reference to it.
    /// </summary>
    public class Dashboard : Form
    {
    }
}
