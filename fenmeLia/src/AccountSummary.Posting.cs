/*
 * Loads bank transactions for the account picked in the combos and turns the selected grid rows
 * into ERP vouchers. Each outcome is written back into the row that produced it.
 * GetDataButton_Click sets _accountInfo and _netHesCode, and the save, slip-opening and receipt
 * handlers then read them, so a successful load has to come before saving. SaveButton_Click
 * filters the selected rows and, in grouping mode, posts bank debit/credit rows as one voucher per
 * type and day; every remaining row goes through FisOlustur one at a time. Each row is checked by
 * BeforeSave, and each posted row is finished by AfterSave.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using welriDor.Common.Models;
using welriDor.Common.Models.Enums;
using welriDor.Common.Services.Ubai.Results;
using welriDor.Common.Utility;
using fenmeLia.Models;
using fenmeLia.Process;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace fenmeLia
{
    public partial class AccountSummary : NAF.Plugin.UI.LogoBaseForm
    {
        /// <summary>
        /// Validates the date range, resolves the chosen account, checks that it has an ERP bank
        /// account, then fetches and binds its transactions. Any failure returns early and shows a
        /// message.
        /// </summary>
        private async void GetDataButton_Click(object sender, EventArgs e)
        {
            SetDateRangeValidationRule();
            if (!ValidateDateRangeRule())
                return;
            var accountHolder = _accountInfo;
            // Precondition: the combo texts must match a loaded account, or First throws.
            // _accountInfo is replaced before the ERP checks; a load that stops below puts the
            // listed account back, so save and PDF actions stay on the rows shown.
            _accountInfo = _accountInformationList.First(x => x.Iban == accountSelectorComboBox.Text && x.BankName == bankSelectorComboBox.Text);
            var accountNoResult = await ProcessHelper.ControlAccountNoAsync(_accountInfo.AccountNo, _accountInfo.Currency);
            var ibanResult = await ProcessHelper.ControlIbanAsync(_accountInfo.Iban, _accountInfo.Currency);
            // Stops only when both ERP checks fail. For example, an IBAN check that fails with an
            // account-number check that passes gives false == true, which is false, so loading
            // continues.
            if (ibanResult == accountNoResult && !ibanResult)
            {
                _accountInfo = accountHolder;
                InfoMessage.Show("Seçmiş olduğunuz hesaba ait IBAN veya Hesap Numarası tanımı ERP banka hesapları arasında bulunamamıştır. Banka hesap kartlarını kontrolü sonrasında işleminize devam edebilirsiniz.");
                return;
            }

            // The loading screen is shown only after the ERP checks, so the early return above has
            // nothing to hide. The failure branch below hides it before showing its message.
            ProcessHelper.LoadingScreen.ShowScreen();
            // Only the date part is sent, as a four-digit year, two-digit month and two-digit day
            // joined by hyphens. The time portion of the pickers is dropped.
            _bankAccountTransactionRequest.StartDate = dtStart.DateTime.ToString("yyyy-MM-dd");
            _bankAccountTransactionRequest.EndDate = dtEnd.DateTime.ToString("yyyy-MM-dd");
            _bankAccountTransactionRequest.Iban = _accountInfo.Iban;
            _bankAccountTransactionRequest.AccountId = _accountInfo.AccountId;
            _bankAccountTransactionRequest.BankId = _accountInfo.BankId;

            _bankAccountTransactionResponse = await ProcessHelper.GetBankAccountTransactionsAsync(_bankAccountTransactionRequest);

            // A null response and a response with null Data are both treated as a failed load.
            if (_bankAccountTransactionResponse?.Data == null)
            {
                _accountInfo = accountHolder;
                ProcessHelper.LoadingScreen.HideScreen();
                InfoMessage.Show("İşleminizi gerçekleştiremiyoruz. Lütfen daha sonra tekrar deneyiniz. ");
                return;
            }
            // _netHesCode is refreshed only after a successful fetch. SaveButton_Click refuses to
            // post while it is empty.
            _netHesCode = ProcessHelper.GetMatchedNetHesCodeByIbanOrAccountNo(_accountInfo.Iban, _accountInfo.AccountNo, _accountInfo.Currency);
            // Binding is awaited before the loading screen is hidden, so the screen stays up until
            // the grid is filled.
            await BindDataToTableAsync(_bankAccountTransactionResponse);
            ProcessHelper.LoadingScreen.HideScreen();
        }

        /// <summary>
        /// Needs a selection and a Yes answer before doing anything, and then a non-empty
        /// _netHesCode. Results are reported per row through the TransactionResult cell, and one
        /// summary message follows.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (gridView.SelectedRowsCount == 0)
                return;

            var result = InfoMessage.Show("Sadece Kaydedilebilir durumdaki kayıtlar için işlem yapılacaktır. Onaylıyor musunuz?", MessageBoxButtons.YesNo);
            if (result != DialogResult.Yes)
                return;

            if (string.IsNullOrEmpty(_netHesCode))
            {
                InfoMessage.Show("Banka Hesap Kodu bulunamadı. Banka Hesap Kayıtlarında " + _accountInfo.Iban + " iban nolu hesabı kontrol ediniz.");
                return;
            }
            // count adds up the rows that got a voucher in both the grouped and the per-row paths.
            // Only this total chooses the final message.
            var count = 0;
            var accountSummaryItems = new List<NetsisAccountSummaryData>();
            foreach (var selectedRowHandle in gridView.GetSelectedRows())
            {
                var accountSummaryItem = (NetsisAccountSummaryData)gridView.GetRow(selectedRowHandle);
                // Only rows whose Status text equals the ReadyToRegister description are posted; other
                // selected rows are skipped without a message. SelectedIndex keeps the grid row
                // handle so results can be written back to the right row.
                if (accountSummaryItem.Status == EnumHelper.GetDescription(DataStatus.ReadyToRegister))
                {
                    accountSummaryItem.SelectedIndex = selectedRowHandle;
                    accountSummaryItems.Add(accountSummaryItem);
                }
            }

            if (accountSummaryItems.Count == 0)
            {
                InfoMessage.Show("Kaydedilebilir kayıt bulunamadı, işlemleri kontrol ediniz.");
                return;
            }

            // Bank rows are type Other, or CreditCard with DebitOrCredit "B". They are grouped by
            // voucher type and calendar day, giving one voucher per group. For example, three
            // Other rows on one day and one on the next give two groups and two
            // BankaBorcAlacakFisiOlustur calls.
            if (comboAsGrouping.SelectedIndex == 0) // Toplu İşlem Yap
            {
                var accountSummaryItemsBanka = accountSummaryItems.Where(w=> w.VoucherType == (int)TransactionVoucherType.Other || (w.VoucherType == (int)TransactionVoucherType.CreditCard && w.DebitOrCredit == "B")).GroupBy(g => new { g.VoucherType, g.Date.Date }).Select(s => new { s.Key.VoucherType, Datas = s.ToList() }).ToList();
                var resultMessage = string.Empty;
                foreach (var accountSummaryItemBanka in accountSummaryItemsBanka)
                {
                    // The first row that fails validation ends the checks for its group. That
                    // message is written to every row of the group, and the group is not posted at
                    // all.
                    var beforeSaveResultMessage = string.Empty;
                    foreach (var accountSummaryItem in accountSummaryItemBanka.Datas)
                    {
                        beforeSaveResultMessage = BeforeSave(accountSummaryItem);
                        if (!string.IsNullOrEmpty(beforeSaveResultMessage))
                        {
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(beforeSaveResultMessage))
                    {
                        // An empty result message means the voucher was created. Anything else is
                        // treated as an error text.
                        resultMessage = ProcessHelper.BankaBorcAlacakFisiOlustur(accountSummaryItemBanka.Datas, _netHesCode, _accountInfo.BankName);
                        if (string.IsNullOrEmpty(resultMessage))
                        {
                            // The default general description is the bank name plus the voucher
                            // type's description. It is replaced by the rows' description when at
                            // least one row has one and all rows share the same value. For
                            // example, "x","x" gives "x", while "x" and null form two groups and
                            // keep the default.
                            var genelAciklama = _accountInfo.BankName + " / " +
                                                EnumHelper.GetDescription(
                                                    (TransactionVoucherType)accountSummaryItemBanka.Datas
                                                        .FirstOrDefault().VoucherType);
                            if (accountSummaryItemBanka.Datas.Any(a => !string.IsNullOrEmpty(a.Description)) &&
                                accountSummaryItemBanka.Datas.GroupBy(g => g.Description).Count() == 1)
                                genelAciklama = accountSummaryItemBanka.Datas.FirstOrDefault().Description;
                            foreach (var accountSummaryItem in accountSummaryItemBanka.Datas)
                            {
                                // AfterSave writes the fiche number, status and explanation into
                                // each row's grid cells and receives the group-wide description.
                                AfterSave(accountSummaryItem, genelAciklama);
                                ++count;
                            }
                        }
                        else
                        {
                            // When the voucher call fails, its error text goes into every row of
                            // the group.
                            foreach (var accountSummaryItem in accountSummaryItemBanka.Datas)
                            {
                                gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.TransactionResult), resultMessage);
                            }
                        }
                    }
                    else
                    {
                        foreach (var accountSummaryItem in accountSummaryItemBanka.Datas)
                        {
                            gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.TransactionResult), beforeSaveResultMessage);
                        }
                    }
                }

                // Bank rows are removed whether or not their group posted, so FisOlustur does not
                // post them a second time. It handles the remaining types one row at a time.
                accountSummaryItems.RemoveAll(w => w.VoucherType == (int)TransactionVoucherType.Other || (w.VoucherType == (int)TransactionVoucherType.CreditCard && w.DebitOrCredit == "B"));
                count += FisOlustur(accountSummaryItems);
            }
            else
            {
                // Without grouping, every filtered row, bank rows included, is posted separately.
                count += FisOlustur(accountSummaryItems);
            }
            
            // A single successful row is enough for the completion message, even if other rows
            // failed. Those rows keep their error text in the grid.
            if (count > 0)
                InfoMessage.Show("Hesap ekstresi kayıtlarına ait fiş oluşturma süreci tamamlandı. Oluşturulan fişlere Hesap Ekstresi ekranından Sağ click - Fiş incele işlemiyle ulaşabilirsiniz.");
            else
                InfoMessage.Show("Hesap ekstresi kayıtlarına ait fiş oluşturulamadı. Lütfen hataları kontrol ediniz.");
        }

        /// <summary>
        /// For each row, runs BeforeSave, then calls the ProcessHelper voucher builder that matches
        /// its VoucherType. An empty result counts as success, and the method returns the number of
        /// successful rows. Failures are written to the row's TransactionResult cell instead of
        /// stopping the loop.
        /// </summary>
        private int FisOlustur(List<NetsisAccountSummaryData> accountSummaryItems)
        {
            var resultMessage = string.Empty;
            var count = 0;
            foreach (var accountSummaryItem in accountSummaryItems)
            {
                var result = BeforeSave(accountSummaryItem);
                if (string.IsNullOrEmpty(result))
                {
                    // For HavaleEft and Transfer rows, manually entered customer or bank codes are
                    // written to the ERP customer or bank cards first. The voucher is created
                    // after that.
                    if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.HavaleEft || accountSummaryItem.VoucherType == (int)TransactionVoucherType.Transfer)
                    {
                        if (accountSummaryItem.CustomerCodeManual)
                            ProcessHelper.UpdateCustomerCard(accountSummaryItem);
                        if (accountSummaryItem.BankCodeManual)
                            ProcessHelper.UpdateBankCard(accountSummaryItem);

                        resultMessage = ProcessHelper.HavaleEftVirmanFisiOlustur(accountSummaryItem, _netHesCode);
                    }
                    else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Other || accountSummaryItem.VoucherType == (int)TransactionVoucherType.CreditCard)
                        resultMessage = ProcessHelper.BankaBorcAlacakFisiOlustur(new List<NetsisAccountSummaryData>() { accountSummaryItem }, _netHesCode, _accountInfo.BankName);
                    else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Check || accountSummaryItem.VoucherType == (int)TransactionVoucherType.Bill)
                        resultMessage = ProcessHelper.CekSenetFisiOlustur(accountSummaryItem, _netHesCode);
                    else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.SafeDeposit)
                        resultMessage = ProcessHelper.KasaFisiOlustur(accountSummaryItem);

                    if (string.IsNullOrEmpty(resultMessage))
                    {
                        // Passing null lets AfterSave choose the row's own GeneralExplanation, or
                        // failing that its Description.
                        AfterSave(accountSummaryItem, null);
                        ++count;
                    }
                    else
                        gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.TransactionResult), resultMessage);
                }
                else
                {
                    gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.TransactionResult), result);
                }
            }
            return count;
        }

        /// <summary>
        /// Persists a changed voucher type, looks up the created fiche number by UniqueId, and
        /// fills check/bill code columns. It then marks the grid row as saved.
        /// </summary>
        private async void AfterSave(NetsisAccountSummaryData accountSummaryItem, string genelAciklama)
        {
            // A voucher type changed by the user is stored against the row's UniqueId.
            if (accountSummaryItem.HasVoucherTypeChanged)
                await ProcessHelper.VoucherTypeTable.InsertTableAsync(accountSummaryItem.UniqueId, accountSummaryItem.VoucherType);
                
            // The fiche number is found again from UniqueId, type and direction, since the builder
            // calls return only an error text.
            accountSummaryItem.ErpFicheNo = await ProcessHelper.GetFicheNoByUniqueIdAsync(accountSummaryItem.UniqueId, (TransactionVoucherType)accountSummaryItem.VoucherType, accountSummaryItem.DebitOrCredit);

            // Check and bill rows get their code columns refilled from the stored check/bill
            // records, which replaces what the grid showed before.
            if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Check || accountSummaryItem.VoucherType == (int)TransactionVoucherType.Bill)
            {
                SetCheckBillColumns(accountSummaryItem.UniqueId, accountSummaryItem.SelectedIndex, accountSummaryItem.DebitOrCredit, accountSummaryItem.VoucherType);
            }

            gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.ErpFicheNo), accountSummaryItem.ErpFicheNo);
            gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.TransactionResult), "Aktarım Yapıldı");
            // Status is set to the Saved description, which no longer matches ReadyToRegister, so
            // a later save skips this row.
            gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.Status), EnumHelper.GetDescription(DataStatus.Saved));

            // Precedence is the row's GeneralExplanation, then the description passed in, then the
            // row's Description. For example, an empty GeneralExplanation with a null argument
            // falls back to Description.
            if (!string.IsNullOrEmpty(accountSummaryItem.GeneralExplanation))
                genelAciklama = accountSummaryItem.GeneralExplanation;
            else if (string.IsNullOrEmpty(genelAciklama))
                genelAciklama = accountSummaryItem.Description;

            gridView.SetRowCellValue(accountSummaryItem.SelectedIndex, nameof(accountSummaryItem.GeneralExplanation),
                genelAciklama);
        }

        /// <summary>
        /// Returns the first rule the row breaks as a message, or an empty string when it passes
        /// all of them. The order of the checks decides which message the user sees.
        /// </summary>
        private string BeforeSave(NetsisAccountSummaryData accountSummaryItem)
        {
            // slipSettings is the first settings entry for the row's voucher type and can be null.
            // The ?. reads in the CreditCard block then count as "not required".
            var slipSettings = _firmSettings.SlipSettings
                .Where(f => f.TransactionVoucherType == accountSummaryItem.VoucherType).FirstOrDefault();

            // For types other than check and bill, a visible project, accounting reference or
            // Plasiyer column makes that field mandatory.
            if (accountSummaryItem.VoucherType != (int)TransactionVoucherType.Check && accountSummaryItem.VoucherType != (int)TransactionVoucherType.Bill)
            {
                if (colProjectCode.Visible && string.IsNullOrEmpty(accountSummaryItem.ProjectCode))
                {
                    return "Proje uygulaması açık olduğundan, her kayıt için proje kodu seçimi zorunludur!";
                }

                if (colMuhRefCode.Visible && string.IsNullOrEmpty(accountSummaryItem.MuhRefCode))
                {
                    return "Muhasebe uygulaması açık olduğundan, her kayıt için muhasebe referans kodu seçimi zorunludur!";
                }

                if (colPlasiyerCode.Visible && string.IsNullOrEmpty(accountSummaryItem.PlasiyerCode))
                {
                    return "Plasiyer uygulaması açık olduğundan, her kayıt için plasiyer kodu seçimi zorunludur!";
                }
            }

            // A HavaleEft row passes with either an ERP customer code or an ERP bank code; it does
            // not need both.
            if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.HavaleEft && string.IsNullOrEmpty(accountSummaryItem.ErpCustomerCode) && string.IsNullOrEmpty(accountSummaryItem.ErpBankCode))
            {
                return "ERP Cari Hesap bilgisi veya ERP Banka Kodu bilgisi zorunludur.";
            }

            if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Transfer && string.IsNullOrEmpty(accountSummaryItem.ErpBankCode))
            {
                return "ERP Banka Kodu bilgisi zorunludur.";
            }

            if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Other && string.IsNullOrEmpty(accountSummaryItem.AccountingCode))
            {
                return "ERP Muhasebe Kodu bilgisi zorunludur.";
            }

            // The receipt serial number is required for Other, Check, Bill and CreditCard rows,
            // and it comes from the slip settings screen.
            if ((accountSummaryItem.VoucherType == (int)TransactionVoucherType.Other || accountSummaryItem.VoucherType == (int)TransactionVoucherType.Check || accountSummaryItem.VoucherType == (int)TransactionVoucherType.Bill || accountSummaryItem.VoucherType == (int)TransactionVoucherType.CreditCard) && string.IsNullOrEmpty(accountSummaryItem.DekontSeriNo))
            {
                return "Dekont Seri No bilgisi zorunludur. Lütfen Online Hesap Özeti Uygulaması -> Ayarlar -> Fiş Ayarları ekranından doldurunuz.";
            }

            if ((accountSummaryItem.VoucherType == (int)TransactionVoucherType.Check || accountSummaryItem.VoucherType == (int)TransactionVoucherType.Bill) && string.IsNullOrEmpty(accountSummaryItem.ErpCheckBillNo))
            {
                return "ERP Çek/Senet No bilgisi zorunludur.";
            }

            // Credit card rows are also checked against the codes configured in slip settings,
            // whether or not the grid columns are visible.
            if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.CreditCard)
            {
                if (!string.IsNullOrEmpty(slipSettings?.AccountingReferenceCode) && string.IsNullOrEmpty(accountSummaryItem.MuhRefCode))
                    return "Muhasebe uygulaması açık olduğundan, her kayıt için muhasebe referans kodu seçimi zorunludur!";

                if (!string.IsNullOrEmpty(slipSettings?.PlasiyerCode) && string.IsNullOrEmpty(accountSummaryItem.PlasiyerCode))
                    return "Plasiyer uygulaması açık olduğundan, her kayıt için plasiyer kodu seçimi zorunludur!.";

                if (!string.IsNullOrEmpty(slipSettings?.ProjectCode) && string.IsNullOrEmpty(accountSummaryItem.ProjectCode))
                    return "Proje uygulaması açık olduğundan, her kayıt için proje kodu seçimi zorunludur!";
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps voucher type and direction to a check/bill operation code: check credit is 1, check
        /// debit 2, bill credit 3, bill debit 4. "Credit", "Alacak" and "A" count as credit. It
        /// then fills five grid cells from the stored records for that code.
        /// </summary>
        private void SetCheckBillColumns(string uniqueId, int selectedIndex, string debitOrCredit, int voucherType)
        {
            // Stays 1 for any type other than Check or Bill.
            var ceksenetIslem = 1;
            if (voucherType == (int)TransactionVoucherType.Check)
            {
                ceksenetIslem = (debitOrCredit == "Credit" || debitOrCredit == "Alacak" || debitOrCredit == "A") ? 1 : 2;
            }
            if (voucherType == (int)TransactionVoucherType.Bill)
            {
                ceksenetIslem = (debitOrCredit == "Credit" || debitOrCredit == "Alacak" || debitOrCredit == "A") ? 3 : 4;
            }

            var checkBill = ProcessHelper.GetCheckBillDekontFromTable(uniqueId, ceksenetIslem);

            // Codes 1 and 3 use VirmanHesapKodu and codes 2 and 4 use BankaKodu. Distinct values
            // are joined with semicolons: "B1","B1" gives "B1", "B1","B2" gives "B1;B2", and no
            // records give an empty string.
            gridView.SetRowCellValue(selectedIndex, "ErpBankCode",
                                  (ceksenetIslem == 1 || ceksenetIslem == 3) ? string.Join(";", checkBill.Select(s => s.VirmanHesapKodu).Distinct().ToList()) : string.Join(";", checkBill.Select(s => s.BankaKodu).Distinct().ToList()));

            // Credit codes use BorcCariKodu and debit codes use ScVerilenK, joined the same way.
            gridView.SetRowCellValue(selectedIndex, "ErpCustomerCode",
                (ceksenetIslem == 1 || ceksenetIslem == 3) ? string.Join(";", checkBill.Select(s => s.BorcCariKodu).Distinct().ToList()) : string.Join(";", checkBill.Select(s => s.ScVerilenK).Distinct().ToList()));

            // The Plasiyer, project and accounting reference cells are joined from the same
            // records whatever the operation code.
            gridView.SetRowCellValue(selectedIndex, "PlasiyerCode",
                string.Join(";", checkBill.Select(s => s.PlasiyerCode).Distinct().ToList()));

            gridView.SetRowCellValue(selectedIndex, "ProjectCode",
                string.Join(";", checkBill.Select(s => s.ProjectCode).Distinct().ToList()));

            gridView.SetRowCellValue(selectedIndex, "MuhRefCode",
                string.Join(";", checkBill.Select(s => s.MuhRefCode).Distinct().ToList()));
        }

        /// <summary>
        /// Opens the ERP slip of the focused row, but only once the row has a fiche number. This
        /// handler and the next differ only in the final true/false argument.
        /// </summary>
        private void fisInceleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var accountSummaryItem = (NetsisAccountSummaryData)gridView.GetRow(gridView.FocusedRowHandle);
            if (!string.IsNullOrEmpty(accountSummaryItem.ErpFicheNo))
            {
                ProcessHelper.OpenErpSlip(accountSummaryItem, _netHesCode, false);
            }
        }

        private void fisDegistirToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var accountSummaryItem = (NetsisAccountSummaryData)gridView.GetRow(gridView.FocusedRowHandle);
            if (!string.IsNullOrEmpty(accountSummaryItem.ErpFicheNo))
            {
                ProcessHelper.OpenErpSlip(accountSummaryItem, _netHesCode, true);
            }
        }

        /// <summary>
        /// For two accepted bank ids, requests the receipt PDFs for the focused row and merges
        /// their pages into one file in a temp folder. The file is then opened with the shell. Any
        /// exception is logged and not shown to the user.
        /// </summary>
        private void ViewDekontPdfMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var accountSummaryItem = (NetsisAccountSummaryData)gridView.GetRow(gridView.FocusedRowHandle);

                if (_accountInfo.BankId != "5e7e1c398ef7ecee7c84ca85" && _accountInfo.BankId != "60ec4a633971fe92405ac5bd")
                {
                    InfoMessage.Show("Seçtiğiniz banka pdf olarak dekont vermemektedir.");
                    return;
                }
                var documentNumber = string.Empty;
                // Every branch sets the document number to the row's UniqueId.
                switch (_accountInfo.BankId)
                {
                    case ("60ec4a633971fe92405ac5bd"):
                    case ("5e7e1c398ef7ecee7c84ca85"):
                        documentNumber = accountSummaryItem.UniqueId;
                        break;
                    default:
                        documentNumber = accountSummaryItem.UniqueId;
                        break;
                }

                var transactionDocumentPdfRequest = new TransactionDocumentPdfRequest
                {
                    AccountId = _accountInfo.AccountId,
                    DocumentNumber = documentNumber,
                    IdmToken = _accountInfo.IdmToken,
                    TenantId = _accountInfo.TenantId,
                    BankId = _accountInfo.BankId
                };

                var transactionDocumentPdfResponse = ProcessHelper.GetTransactionDocumentPdf(transactionDocumentPdfRequest);

                // A non-null Message counts as a bank-side error even if data came back. It is
                // logged, and the user gets a generic message.
                if (transactionDocumentPdfResponse?.Message != null)
                {
                    ProcessHelper.Log.Write($"Banka Dekont Hatası: {transactionDocumentPdfResponse.Message}", LogStatus.Error, nameof(ViewDekontPdfMenuItem_Click));
                    InfoMessage.Show("Dekont görüntüleme sağlanamamaktadır, lütfen sonrasında tekrar deneyiniz.");
                    return;
                }

                if (transactionDocumentPdfResponse?.Data == null || transactionDocumentPdfResponse?.Data?.ByteData?.Length == 0)
                {
                    InfoMessage.Show("Dekont görüntüleme sağlanamamaktadır, lütfen sonrasında tekrar deneyiniz.");
                    return;
                }

                // GetTempPath ends with a directory separator, so the folder name is appended
                // directly.
                var filePathDekont = Path.GetTempPath() + "welriDor";

                if (!Directory.Exists(filePathDekont))
                    Directory.CreateDirectory(filePathDekont);

                // Every time a receipt is viewed, files in the folder created more than ten days
                // ago are deleted.
                var files = Directory.GetFiles(filePathDekont);
                foreach (var item in files)
                {
                    var f = new FileInfo(item);
                    if (f.CreationTime < DateTime.Now.AddDays(-10))
                        f.Delete();
                }

                // Dots and spaces in UniqueId become hyphens; for example, "A.1 2" gives
                // "Dekont-A-1-2.pdf". Viewing the same row again overwrites that file.
                var path = filePathDekont + "/Dekont-" + accountSummaryItem.UniqueId.Replace(".", "-").Replace(" ", "-") + ".pdf";

                var mergedPdf = new PdfDocument();

                // Each byte array is a separate PDF, and their pages are appended in response
                // order. Import mode is required by PdfSharp to copy pages into another document.
                for (int i = 0; i < transactionDocumentPdfResponse.Data.ByteData.Length; i++)
                {
                    using (var ms = new MemoryStream(transactionDocumentPdfResponse.Data.ByteData[i]))
                    {
                        PdfDocument input = PdfReader.Open(ms, PdfDocumentOpenMode.Import);

                        foreach (PdfPage page in input.Pages)
                        {
                            mergedPdf.AddPage(page);
                        }
                    }
                }
                mergedPdf.Save(path);

                ProcessStartInfo processStartInfo = new ProcessStartInfo();

                processStartInfo.FileName = path;
                processStartInfo.UseShellExecute = true;
                // UseShellExecute lets the operating system open the PDF with its default viewer.
                System.Diagnostics.Process.Start(processStartInfo);

            }
            catch (Exception exception)
            {
                ProcessHelper.Log.Write(exception.Message, LogStatus.Error, nameof(ViewDekontPdfMenuItem_Click));
            }
        }

        private async void ChangeSlipTypeButton_Click(object sender, EventArgs e)
        {
            // This button and RemittalOrEftSlipMenuItem both switch to HavaleEft.
            await ChangeSlipType(TransactionVoucherType.HavaleEft);
        }

        /// <summary>
        /// Each slip menu handler only picks the target type, and ChangeSlipType does the work.
        /// </summary>
        private async void VirementSlipMenuItem_Click(object sender, EventArgs e)
        {
            await ChangeSlipType(TransactionVoucherType.Transfer);
        }

        private async void creditCardSlipMenuItem_Click(object sender, EventArgs e)
        {
            await ChangeSlipType(TransactionVoucherType.CreditCard);
        }

        private async void RemittalOrEftSlipMenuItem_Click(object sender, EventArgs e)
        {
            await ChangeSlipType(TransactionVoucherType.HavaleEft);
        }

        private async void BankSlipMenuItem_Click(object sender, EventArgs e)
        {
            await ChangeSlipType(TransactionVoucherType.Other);
        }

        private async void CheckSlipMenuItem_Click(object sender, EventArgs e)
        {
            await ChangeSlipType(TransactionVoucherType.Check);
        }

        private async void BillSlipMenuItem_Click(object sender, EventArgs e)
        {
            await ChangeSlipType(TransactionVoucherType.Bill);
        }
        
    }
}
