/*
 * Builds a new form on each ShowScreen call and opens it modeless with Show, so the call returns
 * at once and several notices can be open together. The shared Instance keeps no state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace fenmeLia
{
    /// <summary>
    /// A small top-most window with a message and its icon; it does not wait for the user.
    /// </summary>
    public class NotificationScreen
    {
        public static NotificationScreen Instance { get; } = new NotificationScreen();

        public void ShowScreen(string message, MessageBoxIcon icon)
        {
            // The icon only picks the caption: Error gives Hata and every other value gives Bilgi.
            // No image is drawn.
            var form = new Form
            {
                Name = "NotificationScreen",
                Text = icon == MessageBoxIcon.Error ? "Hata" : "Bilgi",
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(380, 90),
                TopMost = true,
                ShowInTaskbar = false
            };
            var button = new Button { Text = "Tamam", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // On a form opened with Show, the button's DialogResult does not close the window, so
            // the Click handler closes it.
            button.Click += (s, e) => form.Close();
            form.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            form.Controls.Add(button);
            form.Show();
        }
    }
}
