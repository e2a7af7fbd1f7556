using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using fenmeLia.Models;
using fenmeLia.Process;
using NetOpenX50;
using welriDor.Common.Models.Enums;

namespace fenmeLia
{
    /// <summary>
    /// Lists the open cheques or bills of a row's kind; the ticked ones are in selectedCheckBills
    /// once the user chooses them.
    /// </summary>
    public class CheckBillForm : Form
    {
        public List<CheckBillModel> selectedCheckBills = new List<CheckBillModel>();

        private readonly CheckedListBox checkBillListBox;
        private readonly List<CheckBillModel> checkBills;

        /// <summary>
        /// type is the row's side: "Credit" or "Alacak" lists the customer cheques (csMCEK) or
        /// bills (csMSEN), any other side the firm's own (csBCEK, csBSEN).
        /// </summary>
        public CheckBillForm(string type, TransactionVoucherType voucherType)
        {
            var isCredit = type == "Credit" || type == "Alacak";
            var cekSenType = voucherType == TransactionVoucherType.Bill
                ? (isCredit ? TCekSenType.csMSEN : TCekSenType.csBSEN)
                : (isCredit ? TCekSenType.csMCEK : TCekSenType.csBCEK);
            checkBills = ProcessHelper.GetCheckBills(cekSenType);

            Text = voucherType == TransactionVoucherType.Bill ? "Senet Seçimi" : "Çek Seçimi";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 300);

            checkBillListBox = new CheckedListBox { Name = "checkBillListBox", Dock = DockStyle.Fill, CheckOnClick = true };
            checkBillListBox.Items.AddRange(checkBills.Select(c => (object)$"{c.CheckBillNo}  {c.SeriNo}  {c.DueDate:dd.MM.yyyy}  {c.Amount:N2} TL  {c.DovTutar:N2} {c.DovCinsi}").ToArray());

            var chooseButton = new Button { Text = "Seç", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            chooseButton.Click += (s, e) =>
                selectedCheckBills = checkBillListBox.CheckedIndices.Cast<int>().Select(i => checkBills[i]).ToList();

            Controls.Add(checkBillListBox);
            Controls.Add(chooseButton);
        }
    }
}
