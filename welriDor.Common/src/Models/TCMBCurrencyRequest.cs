/*
 * Request fields for an exchange rate: buying or selling, the two currencies, the rate date and
 * the response type.
 */
using System;

namespace welriDor.Common.Models
{
    public class TCMBCurrencyRequest
    {
        public string BuyingOrSelling { get; set; }
        public string PresentCurrency { get; set; }
        public DateTime DateOfExchangeRate { get; set; }
        public string TargetCurrency { get; set; }
        public string ResponseType { get; set; }
    }
}
