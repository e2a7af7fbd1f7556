using System;
using System.Collections.Generic;
using welriDor.Common.Models.Enums;

namespace welriDor.Common.Models
{
    /// <summary>
    /// The request for one bank account's transactions between two days (yyyy-MM-dd).
    /// </summary>
    public class BankAccountTransactionRequest
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Iban { get; set; }
        public string AccountId { get; set; }
        public string BankId { get; set; }
        public string IdmToken { get; set; }
        public string TenantId { get; set; }
    }

    public class BankAccountTransactionResponse
    {
        public List<BankAccountTransaction> Data { get; set; }
        public bool IsError { get; set; }
        public string ExceptionMessage { get; set; }
    }

    /// <summary>
    /// One movement of the account. Type is "Credit"/"Alacak" for money in, anything else for
    /// money out; NetBalance is the balance after the movement.
    /// </summary>
    public class BankAccountTransaction
    {
        public string Id { get; set; }
        public DateTime Time { get; set; }
        public string Type { get; set; }
        public TransactionVoucherType TransactionVoucherType { get; set; }
        public string TransactionType { get; set; }
        public string Description { get; set; }
        public double Amount { get; set; }
        public string CurrencyCode { get; set; }
        public double NetBalance { get; set; }
        public string OppositeIban { get; set; }
        public string OppositeAccountNumber { get; set; }
        public string OppositeBankCode { get; set; }
        public string OppositeBranchCode { get; set; }
        public string ChequePnoteNumber { get; set; }
        public string DocumetNumber { get; set; }
    }
}
