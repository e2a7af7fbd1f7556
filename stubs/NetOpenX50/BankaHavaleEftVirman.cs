// Stands in for the ERP's NetOpenX50 library: BankaHavaleEftVirman (a bank transfer document) and
// BankaLogTra (its fields). EvrakKaydet writes the TBLBNKLOGTRA row and its TBLBNKHESTRA movement.
using System;

namespace NetOpenX50
{
    public class BankaHavaleEftVirman
    {
        /// <summary>HARTURU of a movement written by a transfer document (this stand-in's number).</summary>
        internal const int HavaleHarTuru = 1;

        private readonly Sirket sirket;
        private readonly TBankaHavaleEftTip tip;
        private readonly string ba;
        private readonly string netHesKodu;
        private BankaLogTra evrak;

        internal BankaHavaleEftVirman(Sirket sirket, TBankaHavaleEftTip tip, int borcAlacak, string netHesKodu)
        {
            this.sirket = sirket;
            this.tip = tip;
            // The document's side is the counter account's: 1 debit ("B", money out of the bank),
            // 0 credit ("A", money in). The bank movement takes the other side.
            ba = borcAlacak == 1 ? "B" : "A";
            this.netHesKodu = netHesKodu;
        }

        public BankaLogTra EvrakYeni()
        {
            evrak = new BankaLogTra { NetHesKodu = netHesKodu, Entegrefkey = Db.NewKey() };
            return evrak;
        }

        public void EvrakKaydet()
        {
            if (evrak == null) throw new InvalidOperationException("Önce yeni evrak açılmalı.");
            var e = evrak;
            if (e.Tutar <= 0) throw new InvalidOperationException("Tutar sıfırdan büyük olmalı.");

            using (var conn = Db.Open(sirket))
            {
                Db.MustExist(conn, "TBLBNKHESSABIT", "NETHESKODU", e.NetHesKodu, "Banka hesabı");
                if (tip == TBankaHavaleEftTip.tbCariHvl)
                    Db.MustExist(conn, "TBLCASABIT", "CARI_KOD", e.KarsiHesKod, "Cari hesap");
                else
                    Db.MustExist(conn, "TBLBNKHESSABIT", "NETHESKODU", e.KarsiHesKod, "Karşı banka hesabı");

                // Reference numbers run on from the highest one in use.
                var last = Db.Scalar(conn, "SELECT MAX(CAST(REFERANSNO AS INT)) FROM TBLBNKLOGTRA");
                e.ReferansNo = ((last == null ? 0 : Convert.ToInt64(last)) + 1).ToString();

                // ISLEMTIPI: 0 customer transfer, 1 bank transfer, 2 virman.
                var islemTipi = tip == TBankaHavaleEftTip.tbCariHvl ? 0 : tip == TBankaHavaleEftTip.tbBankaHvl ? 1 : 2;
                Db.Insert(conn, "TBLBNKLOGTRA",
                    ("REFERANSNO", e.ReferansNo), ("ISLEMTIPI", islemTipi), ("BA", ba), ("NETHESKODU", e.NetHesKodu),
                    ("KARSIHESKOD", e.KarsiHesKod), ("TUTAR", e.Tutar), ("DOVIZTIPI", e.DovizTipi), ("DOVIZTUTAR", e.DovizTutar),
                    ("KARSIDOVIZTIPI", e.KarsiDovizTipi), ("KARSIDOVIZTUTAR", e.KarsiDovizTutar),
                    ("ACIKLAMA", e.Aciklama), ("YEVACIKLAMA", e.YevAciklama), ("PROJEKODU", e.ProjeKodu),
                    ("MUHREFKOD", e.MuhRefKod), ("PLASIYERKODU", e.PlasiyerKodu), ("DEKONTNO", e.DekontNo),
                    ("EFFEKTIFTARIH", e.EffektifTarih), ("BNKOPTARIH", e.BnkOpTarih),
                    ("KARSISUBEKODU", e.KarsiSubeKodu), ("KARSIBANKAKODU", e.KarsiBankaKodu),
                    ("KARSIBANKAHESNO", e.KarsiBankaHesNo), ("ENTEGREFKEY", e.Entegrefkey), ("TARIH", e.BnkOpTarih));

                Db.Insert(conn, "TBLBNKHESTRA",
                    ("NETHESKODU", e.NetHesKodu), ("TARIH", e.BnkOpTarih), ("BA", ba == "B" ? "A" : "B"), ("TUTAR", e.Tutar),
                    ("DOVIZTIPI", e.DovizTipi), ("DOVIZTUTAR", e.DovizTutar), ("ACIKLAMA", e.Aciklama),
                    ("BELGENO", e.ReferansNo), ("HARTURU", HavaleHarTuru), ("ENTEGREFKEY", e.Entegrefkey), ("KARSIHESKOD", e.KarsiHesKod),
                    ("PLASIYERKODU", e.PlasiyerKodu), ("PROJEKODU", e.ProjeKodu), ("MUHREFKOD", e.MuhRefKod),
                    ("SUBE_KODU", sirket.Branch));
            }

            evrak = null;
        }
    }

    /// <summary>The fields of one bank transfer document.</summary>
    public class BankaLogTra
    {
        public string Entegrefkey { get; internal set; }
        internal string ReferansNo { get; set; }
        public DateTime EffektifTarih { get; set; }
        public DateTime BnkOpTarih { get; set; }
        public string NetHesKodu { get; set; }
        public string KarsiHesKod { get; set; }
        public double Tutar { get; set; }
        public string Aciklama { get; set; }
        public string YevAciklama { get; set; }
        public string ProjeKodu { get; set; }
        public string MuhRefKod { get; set; }
        public string PlasiyerKodu { get; set; }
        public string DekontNo { get; set; }
        public string KarsiSubeKodu { get; set; }
        public string KarsiBankaKodu { get; set; }
        public string KarsiBankaHesNo { get; set; }
        public int DovizTipi { get; set; }
        public double DovizTutar { get; set; }
        public int KarsiDovizTipi { get; set; }
        public double KarsiDovizTutar { get; set; }
    }
}
