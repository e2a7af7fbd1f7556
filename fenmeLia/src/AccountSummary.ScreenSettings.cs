/*
 * Grid editing events, a bank-to-account cascade and persisted screen settings for the account
 * summary form. The grid's button editor, ShowingEditor handler and focused-row reads all act on
 * the focused row of gridView. Picking a bank rebinds the account combo to that bank's IBANs from
 * _accountInformationList. The grouping combo's index is saved through the settings table, checked
 * against the already loaded _ehoSettingsModels.
 */
using System;
using System.Linq;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;

namespace fenmeLia
{
    public partial class AccountSummary : NAF.Plugin.UI.LogoBaseForm
    {
        public void GetErpSafeDepositCodeRepoItemButtonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            var selectedRow = (Models.NetsisAccountSummaryData)gridView.GetRow(gridView.FocusedRowHandle);
            // The Delete button only clears the code and returns, so no lookup is opened.
            if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)
            {
                gridView.SetFocusedRowCellValue("ErpSafeDepositCode", string.Empty);
                return;
            }

            // Only SafeDeposit vouchers get a lookup; for other voucher types the button does
            // nothing.
            if (selectedRow.VoucherType == (int)TransactionVoucherType.SafeDeposit)
            {
                // Passes true when the row's currency is any of the lira codes TL, TRY or YTL, and
                // false for all others.
                var result = Process.ProcessHelper.GetSafeDepositCodeFromLookUp(selectedRow.Currency == "TL" || selectedRow.Currency == "TRY" || selectedRow.Currency == "YTL");
                // A null or empty lookup result leaves the cell's current value unchanged.
                if (!string.IsNullOrEmpty(result))
                    gridView.SetFocusedRowCellValue("ErpSafeDepositCode", result);
            }
        }

        private void GridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Posted rows, whose status matches the Saved description, are never
            // editable in any column.
            var voucherType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));
            
            //Saved
            if (gridView.GetFocusedRowCellValue("Status")?.ToString() == EnumHelper.GetDescription(DataStatus.Saved))
                e.Cancel = true;

            // DekontNo is editable only for HavaleEft, Transfer, Other and CreditCard vouchers.
            // Either check can cancel, so a Saved row stays locked even for these types.
            if (gridView.FocusedColumn.FieldName == "DekontNo" && voucherType != (int)TransactionVoucherType.HavaleEft &&
                voucherType != (int)TransactionVoucherType.Transfer && voucherType != (int)TransactionVoucherType.Other
                && voucherType != (int)TransactionVoucherType.CreditCard)
                e.Cancel = true;
        }

        private void bankSelectorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Empty bank text skips rebinding, which leaves the previous account list in place.
            if (bankSelectorComboBox.Text != "")
            {
                accountSelectorComboBox.DataSource =    _accountInformationList.Where(x => x.BankName == bankSelectorComboBox.Text).Select(y => y.Iban).ToList(); 
                accountSelectorComboBox.SelectedIndex = 0; 
            }
        }

        private void SaveTransactionsScreenSettings()
        {
            var asGroupingSetting = _ehoSettingsModels.Where(w => w.SettingKey == "TransactionAsGroupComboIndex").FirstOrDefault();
            // Writes only when no setting is stored or the index has changed. The in-memory
            // _ehoSettingsModels list is not updated here.
            if (asGroupingSetting == null || asGroupingSetting.SettingValue != comboAsGrouping.SelectedIndex.ToString())
            {
                Process.ProcessHelper.EhoSettingsTable.InsertUpdate(new welriDor.Common.ExternalTables.EhoSettingsModel()
                {
                    SettingKey = "TransactionAsGroupComboIndex",
                    SettingValue = comboAsGrouping.SelectedIndex.ToString()
                });
            }
        }

        private void ChcShowBalanceColumn_CheckedChanged(object sender, EventArgs e)
        {
            colStringBalance.Visible = chcShowBalanceColumn.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
