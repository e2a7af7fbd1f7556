namespace welriDor.Common.Models
{
    /// <summary>
    /// One of the firm's bank accounts as the bank service knows it.
    /// </summary>
    public class AccountInformation
    {
        public string BankName { get; set; }
        public string BankId { get; set; }
        public string AccountId { get; set; }
        public string Iban { get; set; }
        public string AccountNo { get; set; }
        public string Currency { get; set; }
        public string IdmToken { get; set; }
        public string TenantId { get; set; }
    }
}
