/*
 * Handles the AccountSummary form's UI events: loading the form, exporting the grid, drawing and
 * selecting rows, and editing the focused row through lookup buttons. On load it sets the Turkish
 * culture and fetches firm settings. It then fills the bank and IBAN selectors and binds the
 * transaction response to the grid before hiding the loading screen. The PDF and Excel exports
 * briefly swap the print header's date tokens for the chosen dates and set which columns print,
 * then restore the header template. The button handlers check the focused row's VoucherType, and
 * sometimes its ErpFicheNo, before opening a ProcessHelper lookup and writing the result back into
 * the row. The _firmSettings field loaded on form load is later read for plasiyer defaults and
 * cheque amount checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using welriDor.Common.Models;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;
using fenmeLia.Models;
using fenmeLia.Process;
using NAF.Plugin.UI;
using Newtonsoft.Json.Linq;


namespace fenmeLia
{
    /// <summary>
    /// AccountSummary form.
    /// </summary>
    /// <seealso cref="LogoBaseForm" />
    public partial class AccountSummary : LogoBaseForm
    {
        private async void SafeDepositSlipMenuItem_Click(object sender, EventArgs e)
        {
            // Switches the slip type to SafeDeposit.
            await ChangeSlipType(TransactionVoucherType.SafeDeposit);
        }

        private void SaveAsPdfButton_Click(object sender, EventArgs e)
        {
            // DefaultExt makes the dialog append .pdf when the user types a name without an
            // extension.
            var dialog = new SaveFileDialog { DefaultExt = "pdf", Filter = "Pdf files (*.pdf)|*.pdf" };
            var result = dialog.ShowDialog();
            // Cancelling, or leaving a blank name, exits without logging or touching the grid.
            if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.FileName))
            {
                ProcessHelper.Log.Write("Exporting as pdf...", LogStatus.Information, nameof(SaveAsPdfButton_Click));

                // Keeps the row-selection checkbox column out of the exported document.
                gridView.OptionsSelection.ShowCheckBoxSelectorInPrintExport = DefaultBoolean.False;

                // The dates fill the header for this export only; the template comes back after it.
                var rtfPageHeader = gridView.OptionsPrint.RtfPageHeader;
                // Every occurrence of the literal tokens dtStart and dtEnd in the RTF header is
                // replaced with the text shown in the matching date editor.
                gridView.OptionsPrint.RtfPageHeader = rtfPageHeader.Replace("dtStart", dtStart.Text).Replace("dtEnd", dtEnd.Text);
                gridView.OptionsPrint.EnableAppearanceOddRow = true;
                // The PDF leaves out the IBAN, ERP bank code, ERP customer code, fiche type and
                // status columns. These Printable flags stay set after the export until the Excel
                // export turns them back on.
                gridView.Columns["ReceiverAccountIban"].OptionsColumn.Printable = DefaultBoolean.False;
                gridView.Columns["ErpBankCode"].OptionsColumn.Printable = DefaultBoolean.False;
                gridView.Columns["ErpCustomerCode"].OptionsColumn.Printable = DefaultBoolean.False;
                gridView.Columns["FicheType"].OptionsColumn.Printable = DefaultBoolean.False;
                gridView.Columns["Status"].OptionsColumn.Printable = DefaultBoolean.False;


                // Only the export call is guarded: a failure is logged rather than shown to the
                // user, and the header restore below runs on both paths.
                try
                {
                    gridView.ExportToPdf(dialog.FileName);
                    ProcessHelper.Log.Write("Export as pdf has completed.", LogStatus.Success, nameof(SaveAsPdfButton_Click));
                }
                catch (Exception exception)
                {
                    ProcessHelper.Log.Write($"Exception: {exception.Message}", LogStatus.Error, nameof(SaveAsPdfButton_Click));
                }
                // Restoring the template keeps the dtStart and dtEnd tokens for the next export;
                // left replaced, later exports would keep printing the first dates.
                gridView.OptionsPrint.RtfPageHeader = rtfPageHeader;
            }
        }

        private void SaveAsExcel_Click(object sender, EventArgs e)
        {
            // Unlike the PDF handler, this one logs its entry before the dialog opens.
            ProcessHelper.Log.Write("Method çağrıldı.", LogStatus.Information, nameof(SaveAsExcel_Click));

            var dialog = new SaveFileDialog { DefaultExt = "xlsx", Filter = "Xlsx files (*.xlsx)|*.xlsx" };
            var result = dialog.ShowDialog();
            if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.FileName))
            {
                ProcessHelper.Log.Write("Exporting as excel...", LogStatus.Information, nameof(SaveAsExcel_Click));

                gridView.OptionsSelection.ShowCheckBoxSelectorInPrintExport = DefaultBoolean.False;

                var rtfPageHeader = gridView.OptionsPrint.RtfPageHeader;
                // Same token substitution as the PDF export, which is undone after the export
                // finishes.
                gridView.OptionsPrint.RtfPageHeader = rtfPageHeader.Replace("dtStart", dtStart.Text).Replace("dtEnd", dtEnd.Text);
                gridView.OptionsPrint.EnableAppearanceOddRow = true;
                // The Excel file includes the five columns the PDF hides, so their Printable flags
                // are set back to True here.
                gridView.Columns["ReceiverAccountIban"].OptionsColumn.Printable = DefaultBoolean.True;
                gridView.Columns["ErpBankCode"].OptionsColumn.Printable = DefaultBoolean.True;
                gridView.Columns["ErpCustomerCode"].OptionsColumn.Printable = DefaultBoolean.True;
                gridView.Columns["FicheType"].OptionsColumn.Printable = DefaultBoolean.True;
                gridView.Columns["Status"].OptionsColumn.Printable = DefaultBoolean.True;
                try
                {
                    gridView.ExportToXlsx(dialog.FileName);
                    ProcessHelper.Log.Write("Export as excel has completed.", LogStatus.Success, nameof(SaveAsExcel_Click));
                }
                catch (Exception exception)
                {
                    ProcessHelper.Log.Write($"Exception: {exception.Message}", LogStatus.Error, nameof(SaveAsExcel_Click));
                }
                // Puts the token template back so the next export can substitute fresh dates.
                gridView.OptionsPrint.RtfPageHeader = rtfPageHeader;
            }
        }

        private void AccountSummary_KeyUp(object sender, KeyEventArgs e)
        {
            // F9 acts only when a data row is focused; a negative handle means no data row has
            // focus.
            if (e.KeyCode == Keys.F9 && gridView.FocusedRowHandle >= 0)
            {
                // The view info cast to GridViewInfo gives access to the on-screen geometry of
                // individual cells.
                var info = (GridViewInfo)gridView.GetViewInfo();
                var cellInfo = info.GetGridCellInfo(gridView.FocusedRowHandle, gridView.FocusedColumn);
                // When no cell info is found for the focused cell, no menu is shown.
                if (cellInfo != null)
                {
                    // The context menu opens at the bottom-right corner of the focused cell. The
                    // cell bounds are relative to the grid, so the menu is shown relative to it.
                    var position = new Point(cellInfo.Bounds.Right, cellInfo.Bounds.Bottom);
                    grdAccountSummary.ContextMenuStrip.Show(grdAccountSummary, position);
                }
            }
        }

        private void GridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsHeaderClicked and count act as a toggle for header checkbox clicks. With count at
            // 0, the first click keeps the new selection and sets count to 1. The next click sets
            // count back to 0 and clears the whole selection. Both branches reset IsHeaderClicked
            // so that ordinary selection changes do not toggle.
            if (IsHeaderClicked)
            {
                if (count == 0)
                {
                    count++;
                    IsHeaderClicked = false;
                }
                else
                {
                    count--;
                    IsHeaderClicked = false;
                    gridView.ClearSelection();
                }
            }

            // Runs on every selection change, including those from the header toggle above, so the
            // buttons follow the current selection.
            EnableButtonIfSomethingSelected();
            EnableSaveButton();
        }

        /// <summary>
        /// Bankadan gelen and daha önce Logo'ya aktarılmış hareketlerin checkbox'larını kaldırır. Rowun rengini grileştirir.
        /// Bankadan gelenlerde eksik alan varsa, bu hücrelerin border'larını kırmızı çizer.
        /// </summary>
        private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Negative handles are not data rows and are left with default drawing.
            if (e.RowHandle < 0) return;

            // Status holds the enum's description text, so it is compared with EnumHelper
            // descriptions rather than enum values; ?. keeps a null cell from throwing.
            var statusCellValue = gridView.GetRowCellValue(e.RowHandle, "Status")?.ToString();
            if (statusCellValue == EnumHelper.GetDescription(DataStatus.Saved))
            {
                // Saved rows are taken out of the selection each time one of their cells is
                // painted.
                gridView.UnselectRow(e.RowHandle);
                e.Appearance.ForeColor = Color.Gray;
                e.Appearance.Font = new Font(grdAccountSummary.Font, FontStyle.Italic);
            }
            else if (statusCellValue == EnumHelper.GetDescription(DataStatus.MissingData))
            {
                e.Appearance.ForeColor = Color.Red;
                // MissingField is a comma-separated list of field names. For example,
                // "ErpCustomerCode,ProjectCode" outlines just those two cells. There is no
                // trimming, so each name must match FieldName exactly, with no spaces.
                var missingField = gridView.GetRowCellValue(e.RowHandle, "MissingField").ToString();
                var missingFieldList = missingField.Split(',');
                if (missingFieldList.Contains(e.Column.FieldName))
                {
                    // The using disposes the pen after each outline is drawn.
                    using (var pen = new Pen(Brushes.Red))
                    e.Cache.DrawRectangle(pen, e.Bounds);
                }
            }
        }

        private void GridView_PrintInitialize(object sender, PrintInitializeEventArgs e)
        {
            var printingSystem = e.PrintingSystem as PrintingSystemBase;
            // Printing from this view uses A4 paper in landscape orientation.
            printingSystem.PageSettings.Landscape = true;
            printingSystem.PageSettings.PaperKind = PaperKind.A4;
        }

        private async void AccountSummary_Load(object sender, EventArgs e)
        {
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture("tr-TR");
            // Sets Turkish as the default thread culture, which governs date and number
            // formatting.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;

            // Firm settings are awaited before anything else. They are kept in the form field for
            // the row handlers and in ProcessHelper.FirmSettings for shared helper code.
            _firmSettings = await ProcessHelper.GetFirmSettingsFromLogoCcAsync();
            ProcessHelper.FirmSettings = _firmSettings;

            dtStart.DateTime = Convert.ToDateTime(_bankAccountTransactionRequest.StartDate);
            dtEnd.DateTime = Convert.ToDateTime(_bankAccountTransactionRequest.EndDate);

            // The bank selector lists each bank name once, while the account selector lists only
            // the IBANs of the current account's bank.
            bankSelectorComboBox.DataSource = _accountInformationList.Select(y => y.BankName).Distinct().ToList();
            accountSelectorComboBox.DataSource = _accountInformationList.Where(x => x.BankName == _accountInfo.BankName).Select(y => y.Iban).ToList();

            // Setting Text after the data sources are assigned selects the current bank and IBAN
            // in the two selectors.
            bankSelectorComboBox.Text = _accountInfo.BankName;
            accountSelectorComboBox.Text = _accountInfo.Iban;

            // These ProcessHelper setup calls run before the grid is bound.
            ProcessHelper.SetBnkHesSabits();
            ProcessHelper.SetCariSabits();
            ProcessHelper.SetCheckBills();
            // The grid is filled from the transaction response passed to the form.
            await BindDataToTableAsync(_bankAccountTransactionResponse);

            SetInitialDateValidation();

            // The loading screen is hidden last, once the grid is bound and date validation is
            // set.
            ProcessHelper.LoadingScreen.HideScreen(null);
        }

        private void AccountSummary_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Screen settings are saved before the form is disposed.
            SaveTransactionsScreenSettings();
            Dispose();
        }

        private void GetErpCustomerCodeRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Convert.ToInt32 turns a null cell into 0, which matches no voucher type checked
            // below.
            var slipType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));

            // Customer codes can be set only on HavaleEft rows, and rows that already have an
            // ErpFicheNo are locked.
            if (slipType != (int)TransactionVoucherType.HavaleEft) return;

            if (!string.IsNullOrEmpty(gridView.GetFocusedRowCellValue("ErpFicheNo").ToString()))
                return;

            // The Delete button clears the code, and any other button opens the customer lookup.
            if (e.Button.Kind == ButtonPredefines.Delete)
                gridView.SetFocusedRowCellValue("ErpCustomerCode", string.Empty);
            else
            {
                var customerCode = ProcessHelper.GetErpCustomerCodeFromLookUp();
                // An empty lookup result leaves the row unchanged; only the editor is closed.
                if (!string.IsNullOrEmpty(customerCode))
                {
                    gridView.SetFocusedRowCellValue("ErpCustomerCode", customerCode);
                    // Setting a customer code clears ErpBankCode and flags the entry as manual.
                    // The bank handler does the same in reverse, so a row holds one of the two
                    // codes.
                    gridView.SetFocusedRowCellValue("CustomerCodeManual", true);
                    gridView.SetFocusedRowCellValue("ErpBankCode", "");
                    // A plasiyer is filled in only when its column is visible, the row has no
                    // plasiyer yet, and firm settings with slip settings are loaded.
                    if (colPlasiyerCode.Visible && string.IsNullOrEmpty(gridView.GetFocusedRowCellValue("PlasiyerCode").ToString()) && _firmSettings != null && _firmSettings.SlipSettings != null)
                    {
                        // The slip setting for this voucher type, here always HavaleEft, decides
                        // the source: the chosen customer account's plasiyer or a fixed code from
                        // settings. Without a setting nothing is filled in.
                        var slipSetting = _firmSettings.SlipSettings.Where(f => f.TransactionVoucherType == slipType).FirstOrDefault();
                        if (slipSetting != null)
                        {
                            if (slipSetting.IsPlasiyerCodeFromCurrentAccount)
                            {
                                gridView.SetFocusedRowCellValue("PlasiyerCode", ProcessHelper.GetPlasiyerCodeFromCurrentAccount(customerCode));
                            }
                            else
                            {
                                gridView.SetFocusedRowCellValue("PlasiyerCode", slipSetting.PlasiyerCode);
                            }

                        }
                    }
                }
                // Commits the in-place editor on the lookup path; the Delete path above does not
                // call it.
                gridView.CloseEditor();
            }
        }

        private void GetErpBankCodeRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var slipType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));

            // Rows that already have a fiche number, and SafeDeposit rows, never take a bank code.
            if (!string.IsNullOrEmpty(gridView.GetFocusedRowCellValue("ErpFicheNo").ToString()) || slipType == (int)TransactionVoucherType.SafeDeposit)
                return;

            if (e.Button.Kind == ButtonPredefines.Delete)
                gridView.SetFocusedRowCellValue("ErpBankCode", string.Empty);
            else
            {
                // Delete still clears the bank code on Other, Check, Bill and CreditCard rows, but
                // the lookup is refused for them.
                if (new[] { (int)TransactionVoucherType.Other, (int)TransactionVoucherType.Check, (int)TransactionVoucherType.Bill, (int)TransactionVoucherType.CreditCard }.Contains(slipType)) return;

                // The lookup is given _netHesCode and the row's voucher type.
                var bankCode = ProcessHelper.GetErpBankCodeFromLookUp(_netHesCode, slipType);
                if (!string.IsNullOrEmpty(bankCode))
                {
                    // Mirrors the customer handler: the bank code is marked manual and the
                    // customer code is cleared.
                    gridView.SetFocusedRowCellValue("ErpBankCode", bankCode);
                    gridView.SetFocusedRowCellValue("BankCodeManual", true);
                    gridView.SetFocusedRowCellValue("ErpCustomerCode", "");
                }
                gridView.CloseEditor();

            }
        }

        private void GetProjectCodeRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var slipType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));
            // Project, MuhRef and plasiyer codes cannot be edited on Check and Bill rows, because
            // the cheque handler fills them from the selected cheques.
            if (slipType == (int)TransactionVoucherType.Check ||
                slipType == (int)TransactionVoucherType.Bill) return;
            if (e.Button.Kind == ButtonPredefines.Delete)
                gridView.SetFocusedRowCellValue("ProjectCode", string.Empty);
            else
            {
                // An empty result from the lookup keeps the current project code.
                var projectCode = ProcessHelper.GetProjectCodeFromLookUp();
                if (!string.IsNullOrEmpty(projectCode))
                {
                    gridView.SetFocusedRowCellValue("ProjectCode", projectCode);
                }


                gridView.CloseEditor();

            }
        }

        private void GetMuhRefCodeRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var slipType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));
            if (slipType == (int)TransactionVoucherType.Check ||
                slipType == (int)TransactionVoucherType.Bill) return;
            if (e.Button.Kind == ButtonPredefines.Delete)
                gridView.SetFocusedRowCellValue("MuhRefCode", string.Empty);
            else
            {
                // An empty result from the lookup keeps the current MuhRef code.
                var muhRefCode = ProcessHelper.GetMuhRefCodeFromLookUp();
                if (!string.IsNullOrEmpty(muhRefCode))
                {
                    gridView.SetFocusedRowCellValue("MuhRefCode", muhRefCode);

                }


                gridView.CloseEditor();

            }
        }

        private void GetPlasiyerCodeRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var slipType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));
            if (slipType == (int)TransactionVoucherType.Check ||
                slipType == (int)TransactionVoucherType.Bill) return;
            if (e.Button.Kind == ButtonPredefines.Delete)
                gridView.SetFocusedRowCellValue("PlasiyerCode", string.Empty);
            else
            {
                // An empty result from the lookup keeps the current plasiyer code.
                var plasiyerCode = ProcessHelper.GetPlasiyerCodeFromLookUp();
                if (!string.IsNullOrEmpty(plasiyerCode))
                {
                    gridView.SetFocusedRowCellValue("PlasiyerCode", plasiyerCode);
                }
                
                gridView.CloseEditor();


            }
        }
        /// <summary>
        /// Açık bir çek veya Kapanmış bir çeki sil icinde kulanılan butonu kapsar
        /// </summary>
        private void GetErpCheckBillNoRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // The focused row object is cast to NetsisAccountSummaryData to read its Type,
            // VoucherType and Amount directly.
            var accountSummaryItem = (NetsisAccountSummaryData)gridView.GetRow(gridView.FocusedRowHandle);
            if (accountSummaryItem.VoucherType != (int)TransactionVoucherType.Check &&
                accountSummaryItem.VoucherType != (int)TransactionVoucherType.Bill) return;

            if (e.Button.Kind == ButtonPredefines.Delete)
            {
                gridView.SetFocusedRowCellValue("ErpCheckBillNo", string.Empty);
                // Clearing the cheque numbers also puts the row back to MissingData.
                gridView.SetFocusedRowCellValue("Status", EnumHelper.GetDescription(DataStatus.MissingData));
            }
            else
            {
                // The account currency is read before the dialog and normalized below, after the
                // cheques.
                var accountCurrency = _accountInfo.Currency;
                // The dialog is filtered by the row's Type and voucher type. Its choices are read
                // from selectedCheckBills after it closes.
                var form = new CheckBillForm(accountSummaryItem.Type, (TransactionVoucherType)accountSummaryItem.VoucherType);
                form.ShowDialog();

                foreach (var cb in form.selectedCheckBills)
                {
                    // TRY and YTL are both mapped to TL on each cheque's Currency and DovCinsi and
                    // on the account currency. As a result, a TRY account matches a YTL cheque.
                    cb.Currency = cb.Currency == "TRY" || cb.Currency == "YTL" ? "TL" : cb.Currency;
                    cb.DovCinsi = cb.DovCinsi == "TRY" || cb.DovCinsi == "YTL" ? "TL" : cb.DovCinsi;
                }
                accountCurrency = accountCurrency == "TRY" || accountCurrency == "YTL" ? "TL" : accountCurrency;
                // A cheque is rejected only when neither its Currency nor its DovCinsi equals the
                // account currency; one failing cheque cancels the whole selection.
                if (form.selectedCheckBills.Exists(x => x.Currency != accountCurrency && x.DovCinsi != accountCurrency))
                {
                    InfoMessage.Show("Hareket para birimi ile Çek/Senet para birimi uyuşmamaktadır.");
                    form.Dispose();
                    return;
                }

                // The amount check runs only when this voucher type's slip setting enables it; no
                // setting means no check.
                if (_firmSettings.SlipSettings.FirstOrDefault(x => x.TransactionVoucherType == accountSummaryItem.VoucherType)?.IsCheckBillControlEnable ?? false)
                {
                    // Each cheque adds its Amount when its currency matches the account, and
                    // otherwise its DovTutar. For example, cheques of 100 TL and 50 TL total 150,
                    // which matches a row amount of -150 through Math.Abs.
                    var totalCheckBillAmount = form.selectedCheckBills.Select(x => accountCurrency == x.Currency ? x.Amount : x.DovTutar).Sum();
                    // An empty selection skips the mismatch message.
                    if (totalCheckBillAmount != Math.Abs(accountSummaryItem.Amount) && form.selectedCheckBills.Count > 0)
                    {
                        InfoMessage.Show("Hareket tutarı ile Çek/Senet tutarı uyuşmamaktadır.");
                        form.Dispose();
                        return;
                    }
                }

                // With nothing selected, the row keeps its current cheque numbers and codes.
                if (form.selectedCheckBills.Count > 0)
                {
                    // Cheque numbers are joined with ';' in selection order. The project, plasiyer
                    // and MuhRef codes are deduplicated first, so two cheques sharing project P1
                    // give just "P1".
                    var selectedCheckBills = string.Join(";", form.selectedCheckBills.Select(s => s.CheckBillNo));

                    var selectedProjectCode = string.Join(";", form.selectedCheckBills.Select(s => s.ProjectCode).Distinct().ToList());
                    var selectedPlasiyerCode = string.Join(";", form.selectedCheckBills.Select(s => s.PlasiyerCode).Distinct().ToList());
                    var selectedMuhRefCode = string.Join(";", form.selectedCheckBills.Select(s => s.MuhRefCode).Distinct().ToList());

                    gridView.SetFocusedRowCellValue("ErpCheckBillNo", selectedCheckBills);
                    gridView.SetFocusedRowCellValue("ProjectCode", selectedProjectCode);
                    gridView.SetFocusedRowCellValue("PlasiyerCode", selectedPlasiyerCode);
                    gridView.SetFocusedRowCellValue("MuhRefCode", selectedMuhRefCode);
                }

                // The dialog is disposed on every exit of this branch, including the two early
                // returns above.
                form.Dispose();
                gridView.CloseEditor();
            }
        }

        private void gridContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Changing the slip type needs at least one selected row. Inspecting or changing a
            // fiche needs a focused row with a fiche number that is not a SafeDeposit.
            changeSlipTypeMenuItem.Enabled = gridView.SelectedRowsCount != 0;
            var enableMenu = !string.IsNullOrEmpty(gridView.GetFocusedRowCellValue("ErpFicheNo")?.ToString())
                             && Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType")) !=
                             (int)TransactionVoucherType.SafeDeposit;
            fisInceleToolStripMenuItem.Enabled = enableMenu;
            fisDegistirToolStripMenuItem.Enabled = enableMenu;
            // The dekont PDF item is visible only when the account's BankId equals one of two
            // fixed ids.
            viewDekontPdfMenuItem.Visible = _accountInfo.BankId == "5e7e1c398ef7ecee7c84ca85" || _accountInfo.BankId == "60ec4a633971fe92405ac5bd";
        }

        private void GetErpAccountingCodeRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var slipType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));

            // Ledger account codes apply only to Other and CreditCard rows.
            if (slipType != (int)TransactionVoucherType.Other && slipType != (int)TransactionVoucherType.CreditCard) return;
            // The Delete button clears the accounting code, and any other button opens the ledger
            // account lookup.
            if (e.Button.Kind == ButtonPredefines.Delete)
                gridView.SetFocusedRowCellValue("AccountingCode", string.Empty);
            else
            {
                // An empty result from the lookup keeps the current accounting code.
                var accountingCode = ProcessHelper.GetErpAccountingCodeFromLookUp();
                if (!string.IsNullOrEmpty(accountingCode))
                {
                    gridView.SetFocusedRowCellValue("AccountingCode", accountingCode);
                }


                gridView.CloseEditor();

            }
        }

        private void getErpCreditCardNoRepoItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // The voucher type is read up front but is used only on the lookup path below.
            var slipType = Convert.ToInt32(gridView.GetFocusedRowCellValue("VoucherType"));

            if (e.Button.Kind == ButtonPredefines.Delete)
                gridView.SetFocusedRowCellValue("ErpCreditCardNo", string.Empty);
            else
            {
                // Delete clears the card number on any row, but the lookup runs only for CreditCard
                // rows.
                if (slipType == (int)TransactionVoucherType.CreditCard)
                {
                    // An empty result from the lookup leaves the card number unchanged.
                    var creditCardNo = ProcessHelper.GetCreditCardNoFromLookUp();

                    if (!string.IsNullOrEmpty(creditCardNo)) gridView.SetFocusedRowCellValue("ErpCreditCardNo", creditCardNo);
                    
                }
            }

        }
    }
}
