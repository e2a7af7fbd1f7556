/*
 * A modal dialog whose drop-down lists the seven voucher types by their description text, with the
 * type passed in preselected. Show builds the dialog, blocks in ShowDialog until a button closes
 * it and returns the form, so the caller reads DialogResult and SlipType afterwards.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;

namespace fenmeLia
{
    /// <summary>
    /// Asks which voucher type the selected rows get; Evet answers Yes with the chosen type.
    /// </summary>
    public class ChangeSlipTypeForm : Form
    {
        /// <summary>
        /// The order here is the order of the drop-down items, so SlipType maps the selected index
        /// straight back through this array; adding or reordering entries changes both together.
        /// </summary>
        private static readonly TransactionVoucherType[] SlipTypes =
        {
            TransactionVoucherType.HavaleEft, TransactionVoucherType.Transfer, TransactionVoucherType.Other,
            TransactionVoucherType.Check, TransactionVoucherType.Bill, TransactionVoucherType.CreditCard,
            TransactionVoucherType.SafeDeposit
        };

        private readonly ComboBox slipTypeComboBox;

        public TransactionVoucherType SlipType => SlipTypes[slipTypeComboBox.SelectedIndex];

        private ChangeSlipTypeForm(TransactionVoucherType slipType)
        {
            Text = "Fiş Türü Değiştir";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 90);
            MinimizeBox = MaximizeBox = false;

            slipTypeComboBox = new ComboBox { Name = "slipTypeComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
            slipTypeComboBox.Items.AddRange(SlipTypes.Select(t => (object)t.GetDescription()).ToArray());
            // A type missing from SlipTypes gives IndexOf -1 and Max turns that into 0, so the
            // first entry, HavaleEft, is preselected.
            slipTypeComboBox.SelectedIndex = System.Math.Max(0, System.Array.IndexOf(SlipTypes, slipType));

            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            panel.Controls.Add(new Button { Text = "Vazgeç", DialogResult = DialogResult.No });
            panel.Controls.Add(new Button { Text = "Evet", DialogResult = DialogResult.Yes });

            Controls.Add(new Label { Text = "Seçilen kayıtların fiş türü:", Dock = DockStyle.Top });
            Controls.Add(slipTypeComboBox);
            Controls.Add(panel);
            // Docking runs from the back of the z-order to the front, so bringing the combo box
            // forward docks it after the label and places it under the label instead of above it.
            slipTypeComboBox.BringToFront();
        }

        public static ChangeSlipTypeForm Show(TransactionVoucherType slipType)
        {
            var form = new ChangeSlipTypeForm(slipType);
            form.ShowDialog();
            return form;
        }
    }
}
