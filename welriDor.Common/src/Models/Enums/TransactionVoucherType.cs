using System.ComponentModel;

namespace welriDor.Common.Models.Enums
{
    /// <summary>
    /// Members are numbered from 1, so an unset field or default(TransactionVoucherType) holds 0,
    /// which matches no member. Each Description attribute holds the Turkish display name, separate
    /// from the member name.
    /// </summary>
    public enum TransactionVoucherType
    {
        /// <summary>
        /// 1: Banka EFT/Havale Fişi
        /// </summary>
        [Description("Havale/EFT Fişi")]
        HavaleEft = 1,
        /// <summary>
        /// 2: Banka Virman Fişi
        /// </summary>
        [Description("Virman")]
        Transfer = 2,
        /// <summary>
        /// 3: Diğer İşlemler Fişi
        /// </summary>
        [Description("Banka İşlem Fişi")]
        Other = 3,
        /// <summary>
        /// 4: Çek Tahsil/Ödeme Fişi
        /// </summary>
        [Description("Çek Tahsil/Ödeme Fişi")]
        Check = 4,
        /// <summary>
        /// 5: Senet Tahsil/Ödeme Fişi
        /// </summary>
        [Description("Senet Tahsil/Ödeme Fişi")]
        Bill = 5,
        /// <summary>
        /// 6: Kredi Kartı Fişi
        /// </summary>
        [Description("Kredi Kartı Fişi")]
        CreditCard = 6,
        /// <summary>
        /// 7: Hizmet Faturası Fişi
        /// </summary>
        [Description("Hizmet Faturası")]
        ServiceInvoice = 7,
        /// <summary>
        /// 8: Kasa İşlem Fişi
        /// </summary>
        [Description("Kasa İşlem Fişi")]
        SafeDeposit = 8,
    }
}
