/*
 * Groups a firm's slip defaults, one SlipSettings entry per voucher type number, under one
 * settings object.
 */
using System.Collections.Generic;

namespace welriDor.Common.Models
{
    public class FirmSettings
    {
        /// <summary>
        /// Starts as an empty list, so a new instance can be looped over or added to without a null
        /// check.
        /// </summary>
        public List<SlipSettings> SlipSettings { get; set; } = new List<SlipSettings>();
    }

    /// <summary>
    /// The firm's defaults for one voucher type (TransactionVoucherType's number).
    /// </summary>
    public class SlipSettings
    {
        /// <summary>
        /// Holds the voucher type as a plain number rather than the enum.
        /// </summary>
        public int TransactionVoucherType { get; set; }
        public string ReceiptSerialNo { get; set; }
        public string AccountingCode { get; set; }
        public string SafeDepositCard { get; set; }
        public string CreditCardNo { get; set; }
        public string ProjectCode { get; set; }
        public string AccountingReferenceCode { get; set; }
        public string PlasiyerCode { get; set; }
        public bool IsPlasiyerCodeFromCurrentAccount { get; set; }
        public bool IsCheckBillControlEnable { get; set; }
        public bool IsPassDescriptionFromBank { get; set; }
    }
}
