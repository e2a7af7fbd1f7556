namespace fenmeLia.Models
{
    /// <summary>
    /// A TBLBNKLOGTRA transfer as ProcessHelper.GetBankaLogTra reads it.
    /// </summary>
    public class BankLogTraDetail
    {
        public int IslemTipi { get; set; }
        public string KarsiHesKod { get; set; }
        public string BA { get; set; }
        public string PlasiyerKodu { get; set; }
        public string MuhRefKod { get; set; }
        public string ProjeKodu { get; set; }
        public double Tutar { get; set; }
        public int DovizTipi { get; set; }
        public string DekontNo { get; set; }
    }

    /// <summary>
    /// A TBLDEKOTRA line as ProcessHelper.GetDekoTra reads it.
    /// </summary>
    public class DekoTraDetail
    {
        public string SeriNo { get; set; }
        public int DekontNo { get; set; }
        public int SiraNo { get; set; }
        public string FisNo { get; set; }
        public string EntegrefKey { get; set; }
        public string CM { get; set; }
        public string Kod { get; set; }
        public string ProjeKodu { get; set; }
        public string PlasiyerKodu { get; set; }
        public string MuhRefKodu { get; set; }
        public string ACIKLAMA1 { get; set; }
        public string ACIKLAMA2 { get; set; }
    }

    /// <summary>
    /// An ERP bank account (TBLBNKHESSABIT).
    /// </summary>
    public class BnkHesSabitDetail
    {
        public string NetHesKodu { get; set; }
        public string IbanNo { get; set; }
        public string BankaHesNo { get; set; }
        public string TcmbBankaKodu { get; set; }
        public int DovizTipi { get; set; }
    }

    /// <summary>
    /// An ERP customer with its tax and identity numbers and one of its bank accounts.
    /// </summary>
    public class CariSabitDetail
    {
        public string CariKod { get; set; }
        public string VergiNumarasi { get; set; }
        public string CariIsim { get; set; }
        public string TcKimlikNo { get; set; }
        public string IbanNo { get; set; }
        public string BankaHesNo { get; set; }
        public string DovizliMi { get; set; }
        public int DovizTipi { get; set; }
    }

    /// <summary>
    /// A row of WELRIDOR_VOUCHERNUMBERMAP: a bank movement posted as a cheque or bill.
    /// VoucherTypeDetail is 1 csMCEK, 2 csBCEK, 3 csMSEN, 4 csBSEN.
    /// </summary>
    public class VoucherNumberMapModel
    {
        public string BankMWUniqueId { get; set; }
        public string ErpUniqueId { get; set; }
        public int VoucherType { get; set; }
        public int VoucherTypeDetail { get; set; }
    }
}
