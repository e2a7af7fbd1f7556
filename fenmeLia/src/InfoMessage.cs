/*
 * A fixed-size, top-most modal box with the message filling the window and a row of buttons along
 * the bottom. Show creates it, waits in ShowDialog, disposes it on return and hands back the
 * result of the button pressed, or Cancel when the window is closed from its title bar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace fenmeLia
{
    /// <summary>
    /// The plug-in's message box: the message with Tamam, or Evet/Hayır for a question.
    /// </summary>
    public class InfoMessage : Form
    {
        private InfoMessage(string message, MessageBoxButtons buttons)
        {
            Text = "Bilgi";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 120);
            MinimizeBox = MaximizeBox = false;
            TopMost = true;

            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            // Only YesNo gets two buttons; any other value, such as OKCancel, falls back to a
            // single Tamam that answers OK.
            if (buttons == MessageBoxButtons.YesNo)
            {
                // With RightToLeft flow the first button added sits at the right edge, so Hayır
                // ends up to the right of Evet.
                panel.Controls.Add(new Button { Text = "Hayır", DialogResult = DialogResult.No });
                panel.Controls.Add(new Button { Text = "Evet", DialogResult = DialogResult.Yes });
            }
            else
            {
                panel.Controls.Add(new Button { Text = "Tamam", DialogResult = DialogResult.OK });
            }

            Controls.Add(new Label { Name = "messageLabel", Text = message, Dock = DockStyle.Fill, Padding = new Padding(10) });
            Controls.Add(panel);
        }

        public static DialogResult Show(string message, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            using (var form = new InfoMessage(message, buttons))
            {
                return form.ShowDialog();
            }
        }
    }
}
