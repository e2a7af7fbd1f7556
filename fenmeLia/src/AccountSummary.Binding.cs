/*
 * Builds the grid rows for a bank account's transactions, turning each one into a summary row. The
 * ERP codes for a row are read back from the ERP records when the transaction already has a fiche
 * number. Otherwise they are matched from the slip settings and the ProcessHelper lookups. Each
 * unsaved row then gets a ready or missing-data status from GetSummaryStatusText. The grid's
 * active filter is saved and cleared before rebinding and put back afterwards.
 * ChangeSlipTypeToRemittalOrEft later re-matches chosen rows as HavaleEft and writes the new
 * values straight into the grid cells.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using NAF.Plugin.UI;
using NetOpenX50;
using Newtonsoft.Json;
using welriDor.Common.Models;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using fenmeLia.Models;
using fenmeLia.Process;

namespace fenmeLia
{
    public partial class AccountSummary : LogoBaseForm
    {
        /// <summary>
        /// Handles the transactions strictly one after another, awaiting each lookup in turn before
        /// the next transaction starts. It reads the form fields _firmSettings, _accountInfo,
        /// _bankAccountTransactionRequest and _netHesCode.
        /// </summary>
        private async Task BindDataToTableAsync(BankAccountTransactionResponse bankAccountTransactionResponse)
        {
            List<NetsisAccountSummaryData> dataList = new List<NetsisAccountSummaryData>();

            // The user's filter is captured before clearing so it can be reapplied once the new
            // data source is set; without this the rebind would either lose it or filter the new
            // rows mid-build.
            string gridColumnFilter = gridView.ActiveFilterString;

            gridView.ClearColumnsFilter();
            // A null response or null Data list gives an empty grid rather than an exception here.
            foreach (var x in bankAccountTransactionResponse?.Data ?? new List<BankAccountTransaction>())
            {
                // A non-empty fiche number marks the transaction as already recorded in the ERP,
                // and it decides between the read-back branch and the matching branch below.
                string erpFicheNo = await ProcessHelper.GetFicheNoByUniqueIdAsync(x.Id, x.TransactionVoucherType, x.Type);

                // For saved rows the voucher type stored in the table wins, falling back to the
                // bank's type when the table holds none. For example, the bank says Other but the
                // row was saved as CreditCard, so the row shows CreditCard.
                int voucherType = string.IsNullOrWhiteSpace(erpFicheNo) ? (int)x.TransactionVoucherType : ((await ProcessHelper.VoucherTypeTable.GetVoucherTypeAsync(x.Id)) ?? (int)x.TransactionVoucherType);

                string description = await ProcessHelper.GetDescriptionByUniqueIdAsync(x.Id, x.TransactionVoucherType, x.Type);

                // All codes start empty so any field no branch sets stays empty. Later branches
                // may still overwrite them with null through the ?. lookups.
                string erpBankCode = string.Empty;
                string erpCustomerCode = string.Empty;
                string plasiyerKod = string.Empty;
                string muhRefKod = string.Empty;
                string projeKod = string.Empty;
                string muhasebeKod = string.Empty;
                string dekontSeriNo = string.Empty;
                string erpCheckBillNo = string.Empty;
                string creditCardNo = string.Empty;
                string dekontNo = string.Empty;
                string erpSafeDepositCode = string.Empty;
                string missingField = string.Empty;

                // The slip setting is chosen by the resolved voucher type, taking the first match;
                // with no match, every default below stays empty.
                SlipSettings slipSetting = _firmSettings.SlipSettings.Where(f => f.TransactionVoucherType == voucherType).FirstOrDefault();
                if (slipSetting != null)
                {
                    erpCustomerCode = await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(x.OppositeIban, x.OppositeAccountNumber, x.Description, (TransactionVoucherType)voucherType);

                    // The plasiyer code is taken from the customer account only when the setting
                    // asks for it and a customer was matched. If that yields nothing, the
                    // setting's own code is the fallback.
                    if (slipSetting.IsPlasiyerCodeFromCurrentAccount && !string.IsNullOrEmpty(erpCustomerCode))
                    {
                        plasiyerKod = ProcessHelper.GetPlasiyerCodeFromCurrentAccount(erpCustomerCode);
                    }

                    if (string.IsNullOrEmpty(plasiyerKod))
                    {
                        plasiyerKod = slipSetting.PlasiyerCode;
                    }

                    muhRefKod = slipSetting.AccountingReferenceCode;
                    projeKod = slipSetting.ProjectCode;
                    dekontSeriNo = slipSetting.ReceiptSerialNo;
                    muhasebeKod = slipSetting.AccountingCode;
                    creditCardNo = slipSetting.CreditCardNo;
                    erpSafeDepositCode = slipSetting.SafeDepositCard;
                }

                // Saved rows overwrite the slip-setting defaults with what the ERP record actually
                // holds, so the grid shows the stored values.
                if (!string.IsNullOrWhiteSpace(erpFicheNo))
                {
                    if (voucherType == (int)TransactionVoucherType.Transfer || voucherType == (int)TransactionVoucherType.HavaleEft)
                    {
                        BankLogTraDetail bankLogTra = ProcessHelper.GetBankaLogTra(erpFicheNo);
                        // IslemTipi 1 or 2 puts the counter account code into the bank code, and 0
                        // puts it into the customer code. Any other value leaves both as they
                        // were.
                        if (bankLogTra.IslemTipi == 1 || bankLogTra.IslemTipi == 2)
                        {
                            erpBankCode = bankLogTra.KarsiHesKod;
                        }
                        if (bankLogTra.IslemTipi == 0)
                        {
                            erpCustomerCode = bankLogTra.KarsiHesKod;
                        }

                        plasiyerKod = bankLogTra.PlasiyerKodu;
                        muhRefKod = bankLogTra.MuhRefKod;
                        projeKod = bankLogTra.ProjeKodu;
                        dekontNo = bankLogTra.DekontNo;
                    }
                    if (voucherType == (int)TransactionVoucherType.CreditCard || voucherType == (int)TransactionVoucherType.Other)
                    {
                        List<DekoTraDetail> dekoTraDetails = ProcessHelper.GetDekoTra(erpFicheNo);

                        // Detail lines with CM "B" give the bank code and lines with "M" give the
                        // accounting code. The remaining fields come from the first line, so an
                        // empty list sets them all to null.
                        erpBankCode = dekoTraDetails.FirstOrDefault(w => w.CM == "B")?.Kod;
                        muhasebeKod = dekoTraDetails.FirstOrDefault(w => w.CM == "M")?.Kod;
                        projeKod = dekoTraDetails.FirstOrDefault()?.ProjeKodu;
                        plasiyerKod = dekoTraDetails.FirstOrDefault()?.PlasiyerKodu;
                        muhRefKod = dekoTraDetails.FirstOrDefault()?.MuhRefKodu;
                        dekontNo = dekoTraDetails.FirstOrDefault()?.FisNo.ToString();
                        if (voucherType == (int)TransactionVoucherType.CreditCard) creditCardNo = dekoTraDetails.FirstOrDefault()?.ACIKLAMA2;
                    }
                    if (voucherType == (int)TransactionVoucherType.Check || voucherType == (int)TransactionVoucherType.Bill)
                    {
                        // Detail codes: Check credit 1, debit 2; Bill credit 3, debit 4. Both
                        // "Credit" and "Alacak" count as the credit side.
                        int voucherTypeDetail = 1;
                        if (voucherType == (int)TransactionVoucherType.Check)
                            voucherTypeDetail = x.Type == "Credit" || x.Type == "Alacak" ? 1 : 2;
                        if (voucherType == (int)TransactionVoucherType.Bill)
                            voucherTypeDetail = x.Type == "Credit" || x.Type == "Alacak" ? 3 : 4;

                        List<CheckBillModel> checkBillModels = ProcessHelper.GetCheckBillDekontFromTable(x.Id, voucherTypeDetail);

                        // Credit-side details (1 or 3) take the bank code from VirmanHesapKodu and
                        // the customer from BorcCariKodu. Debit-side details use BankaKodu and
                        // ScVerilenK. Codes are de-duplicated before the ";" join, but check
                        // numbers are not. For example, checks A and B at bank X give "A;B" and
                        // "X".
                        erpCheckBillNo = string.Join(";", checkBillModels.Select(s => s.CheckBillNo).ToList());
                        erpBankCode = voucherTypeDetail == 1 || voucherTypeDetail == 3 ? string.Join(";", checkBillModels.Select(s => s.VirmanHesapKodu).Distinct().ToList()) : string.Join(";", checkBillModels.Select(s => s.BankaKodu).Distinct().ToList());
                        erpCustomerCode = voucherTypeDetail == 1 || voucherTypeDetail == 3 ? string.Join(";", checkBillModels.Select(s => s.BorcCariKodu).Distinct().ToList()) : string.Join(";", checkBillModels.Select(s => s.ScVerilenK).Distinct().ToList());
                        plasiyerKod = string.Join(";", checkBillModels.Select(s => s.PlasiyerCode).Distinct().ToList());
                        projeKod = string.Join(";", checkBillModels.Select(s => s.ProjectCode).Distinct().ToList());
                        muhRefKod = string.Join(";", checkBillModels.Select(s => s.MuhRefCode).Distinct().ToList());
                    }
                    if (voucherType == (int)TransactionVoucherType.SafeDeposit)
                    {
                        // The saved array is read by position: 0 safe deposit code, 1 bank code, 2
                        // plasiyer, 3 project, 4 accounting reference. It therefore needs at least
                        // five entries.
                        string[] safeDepositFicheParams = ProcessHelper.GetSavedSafeDepositColumnsById(x.Id);
                        erpSafeDepositCode = safeDepositFicheParams[0];
                        erpBankCode = safeDepositFicheParams[1];
                        plasiyerKod = safeDepositFicheParams[2];
                        projeKod = safeDepositFicheParams[3];
                        muhRefKod = safeDepositFicheParams[4];
                    }
                }
                else
                {
                    if (voucherType == (int)TransactionVoucherType.HavaleEft || voucherType == (int)TransactionVoucherType.Transfer)
                    {
                        erpBankCode = await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(x.OppositeIban, x.OppositeAccountNumber, x.CurrencyCode, x.Description, (TransactionVoucherType)voucherType, _netHesCode);
                        // Transfer rows drop any customer code matched from the slip setting, because
                        // a Transfer is completed by its bank code alone.
                        erpCustomerCode = string.Empty;
                    }
                    // HavaleEft rows then match a customer code as well. When both codes are
                    // found, the bank code is cleared below, so a bank code "B1" with customer
                    // "C1" keeps only "C1".
                    if (voucherType == (int)TransactionVoucherType.HavaleEft)
                    {
                        erpCustomerCode = await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(x.OppositeIban, x.OppositeAccountNumber, x.Description, TransactionVoucherType.HavaleEft);
                    }

                    if (voucherType == (int)TransactionVoucherType.HavaleEft && !string.IsNullOrEmpty(erpBankCode) && !string.IsNullOrEmpty(erpCustomerCode))
                    {
                        erpBankCode = string.Empty;
                    }

                    if (voucherType == (int)TransactionVoucherType.Check || voucherType == (int)TransactionVoucherType.Bill)
                    {
                        // Credit or Alacak selects csMCEK for checks and csMSEN for bills; any
                        // other Type selects csBCEK or csBSEN.
                        TCekSenType tCekSenType = TCekSenType.csMCEK;
                        if (voucherType == (int)TransactionVoucherType.Check)
                            tCekSenType = x.Type == "Credit" || x.Type == "Alacak" ? TCekSenType.csMCEK : TCekSenType.csBCEK;
                        if (voucherType == (int)TransactionVoucherType.Bill)
                            tCekSenType = x.Type == "Credit" || x.Type == "Alacak" ? TCekSenType.csMSEN : TCekSenType.csBSEN;
                        // TRY and YTL are both turned into "TL" so the account currency can be
                        // compared with the currency fields on the ERP check records.
                        string accountCurrency = _accountInfo.Currency == "TRY" || _accountInfo.Currency == "YTL" ? "TL" : _accountInfo.Currency;
                        var checkBillModels = new List<CheckBillModel>();
                        // The lookup is by cheque number first and by description only when there
                        // is no number. With neither, the list stays empty and the row is left
                        // without a check number.
                        if (!string.IsNullOrEmpty(x.ChequePnoteNumber))
                        {
                            checkBillModels = ProcessHelper.GetCheckBills(tCekSenType, x.ChequePnoteNumber);
                        }
                        else if (!string.IsNullOrEmpty(x.Description))
                        {
                            checkBillModels = ProcessHelper.GetErpChecksByDescription(x.Description, tCekSenType);
                        }
                        // If any candidate matches the account currency in neither Currency nor
                        // DovCinsi, the whole match is dropped, not only that item.
                        if (checkBillModels.Exists(a => a.Currency != accountCurrency && a.DovCinsi != accountCurrency))
                        {
                            checkBillModels = null;
                        }

                        if (checkBillModels != null && checkBillModels.Count > 0)
                        {
                            // The amount check runs only when the slip setting for the bank's
                            // original voucher type, not the resolved one, enables it. Each item
                            // counts Amount when its Currency equals the account currency and
                            // DovTutar otherwise, compared against the absolute transaction
                            // amount. Checks of 300 and 200 pass against -500, while against -450
                            // the match is dropped.
                            if (_firmSettings.SlipSettings.FirstOrDefault(a => a.TransactionVoucherType == (int)x.TransactionVoucherType)?.IsCheckBillControlEnable ?? false)
                            {
                                if (checkBillModels.Select(a => accountCurrency == a.Currency ? a.Amount : a.DovTutar).Sum() != Math.Abs(x.Amount))
                                {
                                    checkBillModels = null;
                                }
                            }
                        }

                        // Only check numbers and the project, plasiyer and accounting reference
                        // codes are filled here. The bank and customer codes from the slip setting
                        // are left as they are.
                        if (checkBillModels != null && checkBillModels.Count > 0)
                        {
                            erpCheckBillNo = string.Join(";", checkBillModels.Select(s => s.CheckBillNo).ToList());
                            projeKod = string.Join(";", checkBillModels.Select(s => s.ProjectCode).Distinct().ToList());
                            plasiyerKod = string.Join(";", checkBillModels.Select(s => s.PlasiyerCode).Distinct().ToList());
                            muhRefKod = string.Join(";", checkBillModels.Select(s => s.MuhRefCode).Distinct().ToList());
                        }
                    }
                    if (voucherType == (int)TransactionVoucherType.SafeDeposit)
                    {
                        // Safe deposit rows match by this account's own IBAN and number, not by
                        // the counterparty's.
                        erpBankCode = await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(_accountInfo.Iban, _accountInfo.AccountNo, _accountInfo.Currency, x.Description, TransactionVoucherType.SafeDeposit, _netHesCode);
                    }

                    // Only types other than Bill, Check and SafeDeposit get a document number,
                    // taken from the bank's number and cut to 15 characters.
                    if (voucherType != (int)TransactionVoucherType.Bill && voucherType != (int)TransactionVoucherType.Check && voucherType != (int)TransactionVoucherType.SafeDeposit)
                        dekontNo = CutDekontNo(x.DocumetNumber);
                }

                // Rows with a fiche number are shown as Saved; the others get their status and
                // missingField from GetSummaryStatusText. Currency maps only "TRY" to "TL" here.
                dataList.Add(new NetsisAccountSummaryData()
                {
                    DebtorIban = _bankAccountTransactionRequest.Iban,
                    UniqueId = x.Id,
                    Date = x.Time,
                    Type = x.Type,
                    Description = x.Description,
                    TransactionCode = x.TransactionType,
                    ProcessType = x.TransactionType,
                    Currency = x.CurrencyCode == "TRY" ? "TL" : x.CurrencyCode,
                    Amount = x.Amount,
                    ErpFicheNo = erpFicheNo,
                    VoucherType = voucherType,
                    ReceiverBankBranchCode = ProcessHelper.GetReceiverBankBranchCode(x.OppositeBankCode, x.OppositeBranchCode),
                    ReceiverAccountIban = ProcessHelper.GetReceiverAccountIban(x.OppositeIban, x.OppositeAccountNumber),
                    ReceiverAccountNo = x.OppositeAccountNumber,
                    ReceiverIban = x.OppositeIban,
                    ReceiverBankCode = x.OppositeBankCode,
                    ReceiverBranchCode = x.OppositeBranchCode,
                    ErpBankCode = erpBankCode,
                    ErpCustomerCode = erpCustomerCode,
                    PlasiyerCode = plasiyerKod,
                    ProjectCode = projeKod,
                    ErpCreditCardNo = creditCardNo,
                    MuhRefCode = muhRefKod,
                    AccountingCode = muhasebeKod,
                    DekontSeriNo = dekontSeriNo,
                    ErpCheckBillNo = erpCheckBillNo,
                    Status = !string.IsNullOrEmpty(erpFicheNo) ? DataStatus.Saved.GetDescription() : GetSummaryStatusText(voucherType, erpBankCode, erpCustomerCode, erpCheckBillNo, muhasebeKod, creditCardNo, erpSafeDepositCode, projeKod, plasiyerKod, muhRefKod, out missingField),
                    MissingField = missingField,
                    GeneralExplanation = description,
                    DekontNo = dekontNo,
                    ErpSafeDepositCode = erpSafeDepositCode,
                    Balance = x.NetBalance,
                    BankDekontNo = x.DocumetNumber
                });
            }

            // When the box is checked, rows that already have a fiche number are removed, leaving
            // only unsaved transactions.
            if (chcShowErpRecords.Checked)
                dataList = dataList.Where(p => string.IsNullOrEmpty(p.ErpFicheNo)).ToList();

            // Newest transactions come first, and rows with equal dates are ordered by UniqueId so
            // the order stays stable between rebinds.
            grdAccountSummary.DataSource = dataList.OrderByDescending(x => x.Date).ThenBy(t => t.UniqueId).ToList();

            if (dataList.Count > 0)
                gridView.ActiveFilterString = gridColumnFilter;

            // Runs after the data source is set, so it sees the final, filtered rows.
            SelectRegistrableData();
        }
        /// <summary>
        /// Returns the ReadyToRegister or MissingData description and reports the failing fields as
        /// a comma-joined string, which may begin with a comma. For example, a Transfer with a bank
        /// code but an empty project code in a visible column gives MissingData and ",ProjectCode".
        /// A voucher type with no case keeps hasDataComplete false and always gets MissingData.
        /// </summary>
        public string GetSummaryStatusText(int voucherType, string erpBankCode, string erpCustomerCode, string erpCheckBillNo, string accountingCode, string creditCardNo, string erpSafeDepositCode, string projeKod, string plasiyerCode, string muhRefKod, out string missingField)
        {
            bool hasDataComplete = false;
            missingField = "";
            switch ((TransactionVoucherType)voucherType)
            {
                case TransactionVoucherType.Transfer:
                    hasDataComplete = !string.IsNullOrEmpty(erpBankCode);
                    if (string.IsNullOrEmpty(erpBankCode))
                        missingField = "ErpBankCode";
                    break;
                case TransactionVoucherType.HavaleEft:
                    // Either code completes a HavaleEft row; with neither, missingField becomes
                    // "ErpCustomerCode,ErpBankCode".
                    hasDataComplete = !string.IsNullOrEmpty(erpCustomerCode) || !string.IsNullOrEmpty(erpBankCode);
                    if (!hasDataComplete)
                    {
                        if (string.IsNullOrEmpty(erpCustomerCode))
                            missingField = "ErpCustomerCode";
                        if (string.IsNullOrEmpty(erpBankCode))
                            missingField += ",ErpBankCode";
                    }
                    break;
                case TransactionVoucherType.Bill:
                case TransactionVoucherType.Check:
                    hasDataComplete = !string.IsNullOrEmpty(erpCheckBillNo);
                    if (string.IsNullOrEmpty(erpCheckBillNo))
                        missingField = "ErpCheckBillNo";
                    break;
                case TransactionVoucherType.CreditCard:
                case TransactionVoucherType.Other:
                    hasDataComplete = !string.IsNullOrEmpty(accountingCode);
                    if (string.IsNullOrEmpty(accountingCode))
                        missingField = "AccountingCode";
                    break;
                case TransactionVoucherType.SafeDeposit:
                    hasDataComplete = !string.IsNullOrEmpty(erpSafeDepositCode);
                    if (string.IsNullOrEmpty(erpSafeDepositCode))
                        missingField = "ErpSafeDepositCode";
                    break;
            }

            // Check and Bill rows skip these checks. For other types, each visible column left
            // empty fails the row, so showing or hiding a column can change the status of the same
            // data on the next bind.
            if (voucherType != (int)TransactionVoucherType.Check && voucherType != (int)TransactionVoucherType.Bill)
            {
                if (colProjectCode.Visible && string.IsNullOrEmpty(projeKod))
                {
                    hasDataComplete = false;
                    missingField += ",ProjectCode";
                }
                if (colPlasiyerCode.Visible && string.IsNullOrEmpty(plasiyerCode))
                {
                    hasDataComplete = false;
                    missingField += ",PlasiyerCode";
                }
                if (colMuhRefCode.Visible && string.IsNullOrEmpty(muhRefKod))
                {
                    hasDataComplete = false;
                    missingField += ",MuhRefCode";
                }
            }

            return hasDataComplete ? DataStatus.ReadyToRegister.GetDescription() : DataStatus.MissingData.GetDescription();
        }

        /// <summary>
        /// The ERP's document number holds at most 15 characters, so a longer bank document
        /// number keeps its first 15.
        /// </summary>
        private static string CutDekontNo(string bankDekontNo)
        {
            // Null passes through as null, and values of 15 characters or fewer are returned
            // unchanged.
            return bankDekontNo?.Length > 15 ? bankDekontNo.Substring(0, 15) : bankDekontNo;
        }

        /// <summary>
        /// Item n of accountSummaries is written to grid row handle indexNumbers[n], so the list
        /// must run parallel to the items and hold at least as many entries. Both the model objects
        /// and the grid cells are updated.
        /// </summary>
        private async Task ChangeSlipTypeToRemittalOrEft(IEnumerable<NetsisAccountSummaryData> accountSummaries, List<int> indexNumbers)
        {
            int index = 0;
            foreach (var account in accountSummaries)
            {
                // Both codes are cleared first, so a failed match leaves the row with no stale
                // codes from its old voucher type.
                account.HasVoucherTypeChanged = true;
                account.VoucherType = (int)TransactionVoucherType.HavaleEft;
                account.ErpBankCode = string.Empty;
                account.ErpCustomerCode = string.Empty;
                // An existing ERP document number is kept. Otherwise the bank's document number is
                // used, cut to 15 characters as in binding.
                account.DekontNo = string.IsNullOrEmpty(account.DekontNo) ? CutDekontNo(account.BankDekontNo) : account.DekontNo;
                var erpCustomerCode = await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(account.ReceiverIban, account.ReceiverAccountNo, account.Description, TransactionVoucherType.HavaleEft);
                var erpBankCode = await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(account.ReceiverIban, account.ReceiverAccountNo, account.Currency, account.Description, TransactionVoucherType.HavaleEft, _netHesCode);
                // Unlike GetSummaryStatusText, the status set here looks only at the two matched
                // codes and ignores the project, plasiyer and accounting reference columns. When
                // both codes are found, the bank code is cleared, just as in binding.
                if (string.IsNullOrEmpty(erpCustomerCode) && string.IsNullOrEmpty(erpBankCode))
                {
                    gridView.SetRowCellValue(indexNumbers[index], "Status", DataStatus.MissingData.GetDescription());
                }
                else
                {
                    if (!string.IsNullOrEmpty(erpBankCode) && !string.IsNullOrEmpty(erpCustomerCode))
                    {
                        erpBankCode = string.Empty;
                    }

                    account.ErpCustomerCode = erpCustomerCode;
                    account.ErpBankCode = erpBankCode;
                    gridView.SetRowCellValue(indexNumbers[index], "Status", DataStatus.ReadyToRegister.GetDescription());
                }
                gridView.SetRowCellValue(indexNumbers[index], "VoucherType", account.VoucherType);
                gridView.SetRowCellValue(indexNumbers[index], "ErpBankCode", account.ErpBankCode);
                gridView.SetRowCellValue(indexNumbers[index], "ErpCustomerCode", account.ErpCustomerCode);
                // The credit card and safe deposit cells are blanked in the grid; the matching
                // fields on the model object are not changed here.
                gridView.SetRowCellValue(indexNumbers[index], "ErpCreditCardNo", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "ErpSafeDepositCode", string.Empty);
                gridView.SetRowCellValue(indexNumbers[index], "DekontNo", account.DekontNo);
                // Redraws the row so the values written cell by cell above appear together.
                gridView.RefreshRow(indexNumbers[index]);
                index++;
            }
        }
    }
}
