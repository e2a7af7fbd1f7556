/*
 * Reassigns the voucher (slip) type of selected grid rows and keeps each row's ERP codes, DekontNo
 * and Status cells in step with the new type. ChangeSlipType shows a dialog and collects the
 * selected rows that have no ErpFicheNo into two parallel lists: row objects and grid row handles.
 * It passes both lists to a per-type method, then runs a second pass that fills the remaining
 * codes from the firm's SlipSettings. Every loop over those lists advances its index for each
 * element, skipped or not, so position i always pairs an object with its row handle. The rest of
 * the file covers date validation, a TRCODE query fragment, row selection, button enabling and
 * recomputing Status when a code cell is edited.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using fenmeLia.Models;
using welriDor.Common.Models;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;
using fenmeLia.Process;
using NAF.Plugin.UI;
using NetOpenX50;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace fenmeLia
{
    public partial class AccountSummary : LogoBaseForm
    {
        /// <summary>
        /// Sets each row to Transfer and looks up its bank code from the receiver's IBAN or account
        /// number. Status becomes MissingData when no code is found and ReadyToRegister otherwise.
        /// accountSummaries is walked in order and paired by position with indexNumbers, so both
        /// must have the same order and length.
        /// </summary>
        private async Task ChangeSlipTypeToVirement(IEnumerable<NetsisAccountSummaryData> accountSummaries, List<int> indexNumbers)
        {
            TransactionVoucherType voucherType = TransactionVoucherType.Transfer;
            int index = 0;
            foreach (var account in accountSummaries)
            {
                account.HasVoucherTypeChanged = true;
                account.VoucherType = (int)voucherType;
                // The customer code stays empty for Transfer. The bank code is cleared first so
                // that a failed lookup leaves it empty rather than keeping the previous type's
                // value.
                account.ErpCustomerCode = string.Empty;
                account.ErpBankCode = string.Empty;
                // Keeps an existing DekontNo and falls back to BankDekontNo, cut to 15 characters,
                // only when it is null or empty.
                account.DekontNo = string.IsNullOrEmpty(account.DekontNo) ? CutDekontNo(account.BankDekontNo) : account.DekontNo;

                // Awaited inside the loop, so lookups run one row at a time. Each lookup uses the
                // row's receiver IBAN, account number, currency and description with the Transfer
                // type and _netHesCode.
                var erpBankCode = await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(account.ReceiverIban,
                    account.ReceiverAccountNo, account.Currency, account.Description,
                    voucherType, _netHesCode);

                if (string.IsNullOrEmpty(erpBankCode))
                {
                    // Null and empty results are treated the same and mark the row MissingData.
                    gridView.SetRowCellValue(indexNumbers[index], "Status", EnumHelper.GetDescription(DataStatus.MissingData));
                }
                else
                {
                    account.ErpBankCode = erpBankCode;
                    gridView.SetRowCellValue(indexNumbers[index], "Status", EnumHelper.GetDescription(DataStatus.ReadyToRegister));
                }

                gridView.SetRowCellValue(indexNumbers[index], "VoucherType", account.VoucherType);
                gridView.SetRowCellValue(indexNumbers[index], "ErpBankCode", account.ErpBankCode);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCustomerCode", account.ErpCustomerCode);
                // These two codes are reset only through the grid cells; the account object is not
                // assigned here.
                gridView.SetRowCellValue(indexNumbers[index], "ErpSafeDepositCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCreditCardNo", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "DekontNo", account.DekontNo);
                gridView.RefreshRow(indexNumbers[index]);
                index++;
            }
        }
        /// <summary>
        /// Sets each row to Other. Unlike Transfer, it does no lookup, so every row is marked
        /// ReadyToRegister with empty bank and customer codes.
        /// </summary>
        private void ChangeSlipTypeToBank(IEnumerable<NetsisAccountSummaryData> accountSummaries, List<int> indexNumbers)
        {
            TransactionVoucherType voucherType = TransactionVoucherType.Other;
            int index = 0;
            foreach (var account in accountSummaries)
            {
                account.HasVoucherTypeChanged = true;
                account.VoucherType = (int)voucherType;
                account.ErpBankCode = string.Empty;
                account.ErpCustomerCode = string.Empty;
                account.DekontNo = string.IsNullOrEmpty(account.DekontNo) ? CutDekontNo(account.BankDekontNo) : account.DekontNo;

                gridView.SetRowCellValue(indexNumbers[index], "ErpCustomerCode", account.ErpCustomerCode);
                gridView.SetRowCellValue(indexNumbers[index], "ErpBankCode", account.ErpBankCode);
                gridView.SetRowCellValue(indexNumbers[index], "VoucherType", account.VoucherType);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCreditCardNo", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpSafeDepositCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "Status", EnumHelper.GetDescription(DataStatus.ReadyToRegister));
                gridView.SetRowCellValue(indexNumbers[index], "DekontNo", account.DekontNo);
                gridView.RefreshRow(indexNumbers[index]);
                index++;
            }
        }
        /// <summary>
        /// Handles both Check and Bill. The row's Type picks the TCekSenType used to search for
        /// matching checks or bills.
        /// </summary>
        private void ChangeSlipTypeToCheckBill(List<NetsisAccountSummaryData> accountSummaries, List<int> indexNumbers, TransactionVoucherType voucherType)
        {
            // DekontNo is cleared for Check and Bill instead of being kept or taken from
            // BankDekontNo. Status is not written by this method.
            int index = 0;
            foreach (var account in accountSummaries)
            {
                account.HasVoucherTypeChanged = true;
                account.VoucherType = (int)voucherType;

                // csMCEK only survives when voucherType is neither Check nor Bill.
                TCekSenType cekSenType = TCekSenType.csMCEK;
                if (voucherType == TransactionVoucherType.Check)
                {
                    // Any Type other than "Credit" or "Alacak", including null, takes the B
                    // variant. For example, Type "Debit" with Check gives csBCEK, and "Alacak"
                    // with Bill gives csMSEN.
                    cekSenType = account.Type == "Credit" || account.Type == "Alacak" ?
                        TCekSenType.csMCEK
                        : TCekSenType.csBCEK;
                }
                if (voucherType == TransactionVoucherType.Bill)
                {
                    cekSenType = account.Type == "Credit" || account.Type == "Alacak" ?
                        TCekSenType.csMSEN
                        : TCekSenType.csBSEN;
                }

                // Matches are joined with ";". Two matches numbered C1 and C2 give "C1;C2"; a null
                // or empty result leaves the cell as an empty string.
                var checkBillModels = ProcessHelper.GetErpChecksByDescription(account.Description, cekSenType);
                string erpCheckBillNos = string.Empty;
                if (checkBillModels != null && checkBillModels.Count > 0)
                {
                    erpCheckBillNos = string.Join(";", checkBillModels.Select(s => s.CheckBillNo).ToList());
                }

                gridView.SetRowCellValue(indexNumbers[index], "ErpCheckBillNo", erpCheckBillNos);
                gridView.SetRowCellValue(indexNumbers[index], "VoucherType", account.VoucherType);
                gridView.SetRowCellValue(indexNumbers[index], "ErpSafeDepositCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpBankCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCustomerCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCreditCardNo", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "DekontNo", string.Empty);
                gridView.RefreshRow(indexNumbers[index]);
                index++;
            }
        }
        /// <summary>
        /// Sets CreditCard on every row except those whose DebitOrCredit is "A". Skipped rows keep
        /// their old type and HasVoucherTypeChanged value, so the second pass in ChangeSlipType
        /// treats them by that flag. Status is not written here.
        /// </summary>
        private void ChangeSlipTypeToCreditCard(List<NetsisAccountSummaryData> accountSummaries, List<int> indexNumbers, TransactionVoucherType voucherType)
        {
            int index = 0;
            foreach (var account in accountSummaries)
            {
                if (account.DebitOrCredit == "A")
                {
                    // index must still advance on a skipped row, or every later account would be
                    // written to the wrong grid row.
                    index++;
                    continue;
                }

                account.HasVoucherTypeChanged = true;
                account.VoucherType = (int)voucherType;
                account.DekontNo = string.IsNullOrEmpty(account.DekontNo) ? CutDekontNo(account.BankDekontNo) : account.DekontNo;

                gridView.SetRowCellValue(indexNumbers[index], "VoucherType", account.VoucherType);
                gridView.SetRowCellValue(indexNumbers[index], "ErpSafeDepositCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpBankCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCustomerCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCreditCardNo", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "DekontNo", account.DekontNo);
                gridView.RefreshRow(indexNumbers[index]);
                index++;
            }
        }
        /// <summary>
        /// Sets SafeDeposit and looks up the bank code from the form's own _accountInfo IBAN,
        /// account number and currency, not from the row's receiver. Only the description therefore
        /// differs between the rows' lookups.
        /// </summary>
        private async Task ChangeSlipTypeToSafeDeposit(List<NetsisAccountSummaryData> accountSummaries, List<int> indexNumbers, TransactionVoucherType voucherType)
        {
            int index = 0;
            foreach (var account in accountSummaries)
            {
                account.HasVoucherTypeChanged = true;
                account.VoucherType = (int)voucherType;

                account.ErpBankCode = await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(_accountInfo.Iban,
                _accountInfo.AccountNo, _accountInfo.Currency, account.Description, TransactionVoucherType.SafeDeposit, _netHesCode);

                // Uses the first SlipSettings entry for SafeDeposit. Without one,
                // ErpSafeDepositCode keeps whatever value the account already held, and Status is
                // decided from that.
                SlipSettings slipSetting = _firmSettings.SlipSettings.Where(f => f.TransactionVoucherType == (int)TransactionVoucherType.SafeDeposit).FirstOrDefault();
                if (slipSetting != null)
                {
                    account.ErpSafeDepositCode = slipSetting.SafeDepositCard;
                }

                if (string.IsNullOrEmpty(account.ErpSafeDepositCode))
                {
                    gridView.SetRowCellValue(indexNumbers[index], "Status", EnumHelper.GetDescription(DataStatus.MissingData));
                }
                else
                {
                    gridView.SetRowCellValue(indexNumbers[index], "Status", EnumHelper.GetDescription(DataStatus.ReadyToRegister));
                }

                gridView.SetRowCellValue(indexNumbers[index], "VoucherType", account.VoucherType);
                gridView.SetRowCellValue(indexNumbers[index], "ErpBankCode", account.ErpBankCode);
                gridView.SetRowCellValue(indexNumbers[index], "ErpSafeDepositCode", account.ErpSafeDepositCode);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCustomerCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCreditCardNo", string.Empty);
                // DekontNo is cleared for SafeDeposit, like Check and Bill.
                gridView.SetRowCellValue(indexNumbers[index], "DekontNo", string.Empty);
                gridView.RefreshRow(indexNumbers[index]);
                index++;
            }
        }
        /// <summary>
        /// Runs only when the dialog returns Yes; voucherType is the type the dialog opens with. It
        /// gathers rows, applies the per-type method, fills codes from SlipSettings, restores the
        /// filter and closes the loading screen with a result message.
        /// </summary>
        private async Task ChangeSlipType(TransactionVoucherType voucherType = TransactionVoucherType.HavaleEft)
        {
            var changeSlipTypeVM = ChangeSlipTypeForm.Show(voucherType);
            if (changeSlipTypeVM.DialogResult == DialogResult.Yes)
            {
                // The filter is cleared before row handles are collected, so the handles are read
                // and written against one unfiltered row order. It is put back after all edits.
                var gridColumnFilter = gridView.ActiveFilterString;
                gridView.ClearColumnsFilter();
                ProcessHelper.LoadingScreen.ShowScreen();
                var accountSummaryData = new List<NetsisAccountSummaryData>();
                var accountSumIndexNumbers = new List<int>();
                foreach (var selectedIndex in gridView.GetSelectedRows())
                {
                    // Rows with a non-empty ErpFicheNo are left out of both lists and are not
                    // changed.
                    if (!string.IsNullOrEmpty(gridView.GetRowCellValue(selectedIndex, "ErpFicheNo").ToString()))
                        continue;

                    // Both lists grow together, so accountSumIndexNumbers[i] is the grid handle of
                    // accountSummaryData[i].
                    accountSummaryData.Add((NetsisAccountSummaryData)gridView.GetRow(selectedIndex));
                    accountSumIndexNumbers.Add(selectedIndex);
                }

                // A type without a case leaves every row's HasVoucherTypeChanged as it was.
                switch (changeSlipTypeVM.SlipType)
                {
                    case TransactionVoucherType.HavaleEft:
                        await ChangeSlipTypeToRemittalOrEft(accountSummaryData, accountSumIndexNumbers);
                        break;
                    case TransactionVoucherType.Transfer:
                        await ChangeSlipTypeToVirement(accountSummaryData, accountSumIndexNumbers);
                        break;
                    case TransactionVoucherType.Other:
                        ChangeSlipTypeToBank(accountSummaryData, accountSumIndexNumbers);
                        break;
                    case TransactionVoucherType.Check:
                        ChangeSlipTypeToCheckBill(accountSummaryData, accountSumIndexNumbers, TransactionVoucherType.Check);
                        break;
                    case TransactionVoucherType.Bill:
                        ChangeSlipTypeToCheckBill(accountSummaryData, accountSumIndexNumbers, TransactionVoucherType.Bill);
                        break;
                    case TransactionVoucherType.CreditCard:
                        ChangeSlipTypeToCreditCard(accountSummaryData, accountSumIndexNumbers, TransactionVoucherType.CreditCard);
                        break;
                    case TransactionVoucherType.SafeDeposit:
                        await ChangeSlipTypeToSafeDeposit(accountSummaryData, accountSumIndexNumbers, TransactionVoucherType.SafeDeposit);
                        break;
                    default:
                        break;
                }

                // Second pass over the same parallel lists. Rows whose voucher type was not
                // changed are skipped, but index still advances to keep the indexes aligned.
                int index = 0;
                foreach (var account in accountSummaryData)
                {
                    // A row whose flag is false is skipped. After CreditCard, this includes the
                    // "A" rows that were not already flagged.
                    if (!account.HasVoucherTypeChanged) { index++; continue; }

                    string plasiyerCode = string.Empty;
                    string projectCode = string.Empty;
                    string muhRefCode = string.Empty;
                    string accountingCode = string.Empty;
                    string dekontSeriNo = string.Empty;
                    string creditCardNo = string.Empty;
                    string erpSafeDepositCode = string.Empty;

                    // The first SlipSettings entry for the chosen type supplies the codes. Without
                    // one, all seven values below are written as empty strings. This also empties
                    // the ErpSafeDepositCode that ChangeSlipTypeToSafeDeposit set.
                    SlipSettings slipSetting = _firmSettings.SlipSettings.Where(f => f.TransactionVoucherType == (int)changeSlipTypeVM.SlipType).FirstOrDefault();
                    if (slipSetting != null)
                    {
                        // The salesperson code comes from the current account only when the
                        // setting asks for it and the row has a customer code. Transfer and Other
                        // have just emptied ErpCustomerCode, so those rows take the setting's
                        // PlasiyerCode.
                        if (slipSetting.IsPlasiyerCodeFromCurrentAccount && !string.IsNullOrEmpty(account.ErpCustomerCode))
                        {
                            plasiyerCode = ProcessHelper.GetPlasiyerCodeFromCurrentAccount(account.ErpCustomerCode);
                        }
                        else
                        {
                            plasiyerCode = slipSetting.PlasiyerCode;
                        }

                        projectCode = slipSetting.ProjectCode;
                        muhRefCode = slipSetting.AccountingReferenceCode;
                        accountingCode = slipSetting.AccountingCode;
                        dekontSeriNo = slipSetting.ReceiptSerialNo;
                        creditCardNo = slipSetting.CreditCardNo;
                        erpSafeDepositCode = slipSetting.SafeDepositCard;
                    }

                    gridView.SetRowCellValue(accountSumIndexNumbers[index], "PlasiyerCode", plasiyerCode);
                    gridView.SetRowCellValue(accountSumIndexNumbers[index], "MuhRefCode", muhRefCode);
                    gridView.SetRowCellValue(accountSumIndexNumbers[index], "ProjectCode", projectCode);
                    ((NetsisAccountSummaryData)gridView.GetRow(accountSumIndexNumbers[index])).DekontSeriNo = dekontSeriNo;
                    gridView.SetRowCellValue(accountSumIndexNumbers[index], "AccountingCode", accountingCode);
                    gridView.SetRowCellValue(accountSumIndexNumbers[index], "ErpCreditCardNo", creditCardNo);
                    gridView.SetRowCellValue(accountSumIndexNumbers[index], "ErpSafeDepositCode", erpSafeDepositCode);

                    // Only the cells written above are redrawn, not the whole row.
                    gridView.RefreshRowCell(accountSumIndexNumbers[index], gridView.Columns["PlasiyerCode"]);
                    gridView.RefreshRowCell(accountSumIndexNumbers[index], gridView.Columns["MuhRefCode"]);
                    gridView.RefreshRowCell(accountSumIndexNumbers[index], gridView.Columns["ProjectCode"]);
                    gridView.RefreshRowCell(accountSumIndexNumbers[index], gridView.Columns["AccountingCode"]);
                    gridView.RefreshRowCell(accountSumIndexNumbers[index], gridView.Columns["ErpCreditCardNo"]);
                    gridView.RefreshRowCell(accountSumIndexNumbers[index], gridView.Columns["ErpSafeDepositCode"]);

                    index++;
                }

                // Both flags are false for every type except CreditCard when the list is
                // non-empty. With an empty list both are true, since 0 == 0.
                bool isAllCredit = accountSummaryData.FindAll(x => changeSlipTypeVM.SlipType == TransactionVoucherType.CreditCard && x.DebitOrCredit == "B").Count == accountSummaryData.Count;
                bool isAllDebit = accountSummaryData.FindAll(x => changeSlipTypeVM.SlipType == TransactionVoucherType.CreditCard && x.DebitOrCredit == "A").Count == accountSummaryData.Count;

                string message = string.Empty;
                // With CreditCard and all rows "B", the full success message is shown; with all
                // rows "A", no message is shown; with a mix, the message naming the "Borç" rows is
                // shown. Any other type always gets the full success message.
                if (changeSlipTypeVM.SlipType != TransactionVoucherType.CreditCard || isAllCredit)
                    message = "Seçilen kayıtların fiş türü başarıyla değiştirilmiştir.";
                else if (isAllDebit)
                    message = string.Empty;
                else
                    message = "\"Borç\" durumunda olan kayıtların fiş türü başarıyla değiştirilmiştir.";

                gridView.ActiveFilterString = gridColumnFilter;
                // An empty message is passed as null.
                ProcessHelper.LoadingScreen.HideScreen(string.IsNullOrEmpty(message) ? null : message);
            }
        }

        /// <summary>
        /// One IsNotBlank rule object, with Critical error type, is shared by both the start and
        /// end date editors.
        /// </summary>
        private void SetInitialDateValidation()
        {
            ConditionValidationRule conditionValidationRule1 = new ConditionValidationRule();
            conditionValidationRule1.ConditionOperator = ConditionOperator.IsNotBlank;
            conditionValidationRule1.ErrorText = "Başlangıç ve bitiş tarihi girişi zorunludur.";
            conditionValidationRule1.ErrorType = ErrorType.Critical;
            requiredDateValidationProvider.SetValidationRule(dtStart, conditionValidationRule1);
            requiredDateValidationProvider.SetValidationRule(dtEnd, conditionValidationRule1);
        }
        /// <summary>
        /// Replaces the range rule on dtEnd on every call, using the editors' current values as
        /// Value1 and Value2. Both branches set the same bounds and differ only in ErrorText. The
        /// difference includes time of day, so start and end 181 days apart give TotalDays 181,
        /// which is over 180.
        /// </summary>
        private void SetDateRangeValidationRule()
        {
            TimeSpan difference = dtEnd.DateTime - dtStart.DateTime;
            DateRangeValidationRule dateRangeValidationRule = new DateRangeValidationRule();
            if (difference.TotalDays > 180)
            {
                dateRangeValidationRule.ErrorText = "Başlangıç - bitiş tarih aralığı 6 aydan fazla seçilemez";
                dateRangeValidationRule.Value1 = dtStart.DateTime;
                dateRangeValidationRule.Value2 = dtEnd.DateTime;
                dateRangeValidationProvider.SetValidationRule(dtEnd, dateRangeValidationRule);
            }
            else
            {
                dateRangeValidationRule.ErrorText = "";
                dateRangeValidationRule.Value1 = dtStart.DateTime;
                dateRangeValidationRule.Value2 = dtEnd.DateTime;
                dateRangeValidationProvider.SetValidationRule(dtEnd, dateRangeValidationRule);
            }
        }

        private bool ValidateDateRangeRule()
        {
            // && stops at the first provider that fails, so later providers are not validated on
            // that call.
            if (requiredDateValidationProvider.Validate() && dateOrderValidationProvider.Validate() && dateRangeValidationProvider.Validate())
                return true;

            return false;
        }

        /// <summary>
        /// Returns a query fragment that begins with "AND", for appending to an existing condition.
        /// HavaleEft gives TRCODE 3 for "A" and 4 for any other value. Transfer gives 2 and Other
        /// gives 1. Every other type gives an empty string, which adds no condition.
        /// </summary>
        private static string GetWhereCondition(int voucherType, string debitOrCredit)
        {
            switch ((TransactionVoucherType)voucherType)
            {
                case TransactionVoucherType.HavaleEft:
                    if (debitOrCredit == "A") return "AND TRCODE = 3";
                    return "AND TRCODE = 4";
                case TransactionVoucherType.Transfer:
                    return "AND TRCODE = 2";
                case TransactionVoucherType.Other:
                    return "AND TRCODE = 1";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Adds every data row whose Status is ReadyToRegister to the selection. Rows that are
        /// already selected stay selected; a null Status never matches.
        /// </summary>
        private void SelectRegistrableData()
        {
            for (int i = 0; i < gridView.DataRowCount; i++)
            {
                if (gridView.GetRowCellValue(i, "Status")?.ToString() == EnumHelper.GetDescription(DataStatus.ReadyToRegister))
                {
                    gridView.SelectRow(i);
                }
            }
        }

        /// <summary>
        /// Enables Save when at least one selected row is ReadyToRegister. With no selection, Save
        /// is disabled.
        /// </summary>
        private void EnableSaveButton()
        {
            bool isEnable = false;
            foreach (int selectedInd in gridView.GetSelectedRows())
            {
                if (gridView.GetRowCellValue(selectedInd, "Status").ToString() == EnumHelper.GetDescription(DataStatus.ReadyToRegister))
                {
                    isEnable = true;
                    break;
                }
            }

            saveButton.Enabled = isEnable;
        }
        /// <summary>
        /// Enables the change-slip-type button whenever at least one row is selected.
        /// </summary>
        private void EnableButtonIfSomethingSelected()
        {
            bool isEnable = false;
            if (gridView.SelectedRowsCount > 0) isEnable = true;
            changeSlipTypeButton.Enabled = isEnable;
        }
        /// <summary>
        /// Recomputes Status and MissingField when any of the nine code columns changes, then
        /// re-evaluates the Save button. Negative row handles are ignored. Writing Status and
        /// MissingField does not re-enter this branch, because neither field is in the list.
        /// </summary>
        private void GridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.RowHandle < 0) return;

            if (e.Column.FieldName == "ErpBankCode" || e.Column.FieldName == "ErpCustomerCode"
                || e.Column.FieldName == "ErpCheckBillNo" || e.Column.FieldName == "AccountingCode" || e.Column.FieldName == "ErpCreditCardNo"
                || e.Column.FieldName == "ErpSafeDepositCode" || e.Column.FieldName == "ProjectCode" || e.Column.FieldName == "PlasiyerCode"
                || e.Column.FieldName == "MuhRefCode")
            {
                // A null VoucherType cell converts to 0.
                int voucherType = Convert.ToInt32(gridView.GetRowCellValue(e.RowHandle, "VoucherType"));
                string erpBankCode = gridView.GetRowCellValue(e.RowHandle, "ErpBankCode")?.ToString();
                string erpCustomerCode = gridView.GetRowCellValue(e.RowHandle, "ErpCustomerCode")?.ToString();
                string erpCheckBillNo = gridView.GetRowCellValue(e.RowHandle, "ErpCheckBillNo")?.ToString();
                string erpAccountingCode = gridView.GetRowCellValue(e.RowHandle, "AccountingCode")?.ToString();
                string erpCreditCardNo = gridView.GetRowCellValue(e.RowHandle, "ErpCreditCardNo")?.ToString();
                string erpSafeDepositCode = gridView.GetRowCellValue(e.RowHandle, "ErpSafeDepositCode")?.ToString();
                string erpProjectCode = gridView.GetRowCellValue(e.RowHandle, "ProjectCode")?.ToString();
                string erpPlasiyerCode = gridView.GetRowCellValue(e.RowHandle, "PlasiyerCode")?.ToString();
                string erpMuhRefCode = gridView.GetRowCellValue(e.RowHandle, "MuhRefCode")?.ToString();
                string missingField = "";

                // GetSummaryStatusText returns the status text and reports the missing field
                // through missingField, which is written to its own column next.
                gridView.SetRowCellValue(e.RowHandle, "Status", GetSummaryStatusText(voucherType, erpBankCode, erpCustomerCode, erpCheckBillNo, erpAccountingCode,
                    erpCreditCardNo, erpSafeDepositCode, erpProjectCode, erpPlasiyerCode, erpMuhRefCode, out missingField));
                gridView.SetRowCellValue(e.RowHandle, "MissingField", missingField);
                EnableSaveButton();
            }
        }
        /// <summary>
        /// IsHeaderClicked is set from the view's state at click time: it is true whenever the view
        /// is not in its default state.
        /// </summary>
        private void GridView_Click(object sender, EventArgs e)
        {
            if (!gridView.IsDefaultState
                )
                IsHeaderClicked = true;
            else
                IsHeaderClicked = false;
        }
    }
}
