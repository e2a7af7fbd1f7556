/*
 * Carries a debt, a credit balance and a bank title, each as text.
 */
namespace welriDor.Common.Models
{
    public class ApproximateData
    {
        public string Debt { get; set; }
        public string CreditBalance { get; set; }
        public string BankTitle { get; set; }
    }
}
