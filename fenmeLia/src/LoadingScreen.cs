/*
 * A single shared instance keeps at most one top-most wait window. ShowScreen builds and shows it
 * only when none is open; HideScreen closes it, clears the reference, and passes any non-empty
 * message to the notification screen.
 */
using System.Drawing;
using System.Windows.Forms;

namespace fenmeLia
{
    /// <summary>
    /// A small top-most "please wait" window shown while the plug-in works.
    /// </summary>
    public class LoadingScreen
    {
        public static LoadingScreen Instance { get; } = new LoadingScreen();

        private Form _form;

        public void ShowScreen()
        {
            if (_form != null)
                return;

            _form = new Form
            {
                Name = "LoadingScreen",
                Text = "Lütfen bekleyiniz",
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(260, 60),
                TopMost = true,
                ShowInTaskbar = false,
                ControlBox = false
            };
            _form.Controls.Add(new Label { Text = "Yükleniyor...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            _form.Show();
            // Refresh paints the label at once, so the text shows even if the calling thread stays
            // busy right after this call.
            _form.Refresh();
        }

        /// <summary>
        /// Closes the window, then shows the message when there is one.
        /// </summary>
        public void HideScreen(string message = null)
        {
            _form?.Close();
            // Clearing the field lets the next ShowScreen build a new window, since a closed form
            // cannot be shown again.
            _form = null;

            if (!string.IsNullOrEmpty(message))
                NotificationScreen.Instance.ShowScreen(message, MessageBoxIcon.Information);
        }
    }
}
