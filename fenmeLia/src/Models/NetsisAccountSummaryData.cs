using System;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;

namespace fenmeLia.Models
{
    /// <summary>
    /// One row of the statement grid: the bank movement, the ERP codes matched or chosen for it,
    /// and the result of posting it.
    /// </summary>
    public class NetsisAccountSummaryData
    {
        public string UniqueId { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// The bank's side of the movement: "Credit" or "Alacak" is money into the account.
        /// </summary>
        public string Type { get; set; }
        public string Description { get; set; }
        public string DebtorIban { get; set; }
        public string TransactionCode { get; set; }
        public string ProcessType { get; set; }
        public string Currency { get; set; }
        public double Amount { get; set; }
        public double Balance { get; set; }
        public int VoucherType { get; set; }
        public string ReceiverBankBranchCode { get; set; }
        public string ReceiverAccountIban { get; set; }
        public string ReceiverAccountNo { get; set; }
        public string ReceiverIban { get; set; }
        public string ReceiverBankCode { get; set; }
        public string ReceiverBranchCode { get; set; }
        public string ErpFicheNo { get; set; }
        public string ErpBankCode { get; set; }
        public string ErpCustomerCode { get; set; }
        public string ErpCheckBillNo { get; set; }
        public string ErpCreditCardNo { get; set; }
        public string ErpSafeDepositCode { get; set; }
        public string AccountingCode { get; set; }
        public string ProjectCode { get; set; }
        public string PlasiyerCode { get; set; }
        public string MuhRefCode { get; set; }
        public string DekontSeriNo { get; set; }
        public string DekontNo { get; set; }
        public string BankDekontNo { get; set; }
        public string GeneralExplanation { get; set; }
        public string Status { get; set; }
        public string MissingField { get; set; }
        public string TransactionResult { get; set; }
        public bool CustomerCodeManual { get; set; }
        public bool BankCodeManual { get; set; }
        public bool HasVoucherTypeChanged { get; set; }
        public int SelectedIndex { get; set; }

        /// <summary>
        /// "A" for money into the bank account, "B" for money out.
        /// </summary>
        public string DebitOrCredit => Type == "Credit" || Type == "Alacak" ? "A" : "B";

        public string FicheType => ((TransactionVoucherType)VoucherType).GetDescription();

        public string StringAmount => Amount.ToString("N2");

        public string StringBalance => Balance.ToString("N2");
    }
}
