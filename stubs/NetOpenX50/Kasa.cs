// Stands in for the ERP's NetOpenX50 library: Kasa, a till document. Islem(tkBankaHareket) writes
// the till row in TBLKASA and its bank movement in TBLBNKHESTRA.
using System;

namespace NetOpenX50
{
    public class Kasa
    {
        /// <summary>HARTURU of the bank movement a till document writes.</summary>
        internal const int KasaHarTuru = 4;

        private readonly Sirket sirket;

        internal Kasa(Sirket sirket)
        {
            this.sirket = sirket;
        }

        public string KsMas_Kod { get; set; }
        public string Fisno { get; set; }
        public DateTime Tarih { get; set; }
        /// <summary>"G" money into the till, "C" money out of it.</summary>
        public string IO { get; set; }
        /// <summary>"B": the other side is a bank account (Kod).</summary>
        public string Tip { get; set; }
        public string Kod { get; set; }
        public double Tutar { get; set; }
        public short DovizTipi { get; set; }
        public double DovizTut { get; set; }
        public double Kur { get; set; }
        public string Plasiyer_Kodu { get; set; }
        public string Proje_Kodu { get; set; }
        public string ReferansKodu { get; set; }
        public string Aciklama { get; set; }
        public string BankaAciklama { get; set; }

        public void Islem(TKasaIslem islem)
        {
            if (islem != TKasaIslem.tkBankaHareket || Tip != "B")
                throw new InvalidOperationException("Yalnızca bankayla kasa işlemi yapılabilir.");
            if (IO != "G" && IO != "C") throw new InvalidOperationException("Kasa giriş/çıkış bilgisi G ya da C olmalı.");
            if (string.IsNullOrEmpty(Fisno)) throw new InvalidOperationException("Kasa fiş numarası boş.");

            using (var conn = Db.Open(sirket))
            {
                Db.MustExist(conn, "TBLKASAMAS", "KSMAS_KOD", KsMas_Kod, "Kasa");
                Db.MustExist(conn, "TBLBNKHESSABIT", "NETHESKODU", Kod, "Banka hesabı");

                Db.Insert(conn, "TBLKASA",
                    ("KSMAS_KOD", KsMas_Kod), ("FISNO", Fisno), ("TARIH", Tarih), ("IO", IO), ("TIP", Tip), ("KOD", Kod),
                    ("TUTAR", Tutar), ("DOVIZTIPI", DovizTipi), ("DOVIZTUT", DovizTut), ("KUR", Kur),
                    ("PLASIYER_KODU", Plasiyer_Kodu), ("PROJE_KODU", Proje_Kodu), ("REFKOD", ReferansKodu),
                    ("ACIKLAMA", Aciklama), ("BANKA_ACIKLAMA", BankaAciklama));

                // The bank takes the other side: money into the till ("G") leaves the bank (BA "A").
                Db.Insert(conn, "TBLBNKHESTRA",
                    ("NETHESKODU", Kod), ("TARIH", Tarih), ("BA", IO == "G" ? "A" : "B"), ("TUTAR", Tutar),
                    ("DOVIZTIPI", (int)DovizTipi), ("DOVIZTUTAR", DovizTut), ("ACIKLAMA", BankaAciklama),
                    ("BELGENO", Fisno), ("HARTURU", KasaHarTuru), ("ENTEGREFKEY", Db.NewKey()), ("KARSIHESKOD", KsMas_Kod),
                    ("PLASIYERKODU", Plasiyer_Kodu), ("PROJEKODU", Proje_Kodu), ("MUHREFKOD", ReferansKodu),
                    ("SUBE_KODU", sirket.Branch));
            }
        }
    }
}
