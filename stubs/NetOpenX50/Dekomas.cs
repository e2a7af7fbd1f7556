// Stands in for the ERP's NetOpenX50 library: Dekomas (a dekont being built) and Dekont (one of its
// lines). Tamamla writes the lines to TBLDEKOTRA and a TBLBNKHESTRA movement for each bank line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetOpenX50
{
    public class Dekomas
    {
        /// <summary>HARTURU of a bank movement written by a dekont (this stand-in's number).</summary>
        internal const int DekontHarTuru = 2;

        private readonly Sirket sirket;
        private readonly List<Dekont> lines = new List<Dekont>();
        private string seri;
        private int number;

        internal Dekomas(Sirket sirket)
        {
            this.sirket = sirket;
        }

        /// <summary>Takes the series' next dekont number and starts an empty dekont.</summary>
        public void YeniNumaraAl(string seri)
        {
            if (string.IsNullOrEmpty(seri)) throw new ArgumentException("Dekont seri numarası boş.");
            using (var conn = Db.Open(sirket))
                number = Convert.ToInt32(Db.Scalar(conn, "SELECT MAX(DEKONT_NO) FROM TBLDEKOTRA WHERE SERI_NO=@seri", ("seri", seri)) ?? 0) + 1;
            this.seri = seri;
            lines.Clear();
        }

        public Dekont KalemEkle(TDekontTip tip)
        {
            if (seri == null) throw new InvalidOperationException("Önce dekont numarası alınmalı.");
            var line = new Dekont { Seri_No = seri, Dekont_No = number, C_M = tip == TDekontTip.dekBanka ? "B" : "M" };
            lines.Add(line);
            return line;
        }

        /// <summary>Writes a balanced dekont; an unbalanced one is refused and nothing is written.</summary>
        public void Tamamla()
        {
            if (lines.Count == 0) throw new InvalidOperationException("Dekontta kalem yok.");
            if (lines.Any(l => l.B_A != "B" && l.B_A != "A")) throw new InvalidOperationException("Kalemin borç/alacak bilgisi B ya da A olmalı.");
            var balance = lines.Sum(l => l.B_A == "B" ? l.Tutar : -l.Tutar);
            if (Math.Abs(balance) >= 0.005) throw new InvalidOperationException("Dekont borç ve alacak toplamları eşit değil.");

            var fisNo = seri + number;
            using (var conn = Db.Open(sirket))
            {
                foreach (var line in lines.Where(l => l.C_M == "B"))
                    Db.MustExist(conn, "TBLBNKHESSABIT", "NETHESKODU", line.Kod, "Banka hesabı");

                var siraNo = 0;
                foreach (var line in lines)
                {
                    var key = Db.NewKey();
                    Db.Insert(conn, "TBLDEKOTRA",
                        ("SERI_NO", seri), ("DEKONT_NO", number), ("SIRA_NO", ++siraNo), ("FISNO", fisNo),
                        ("ENTEGREFKEY", key), ("C_M", line.C_M), ("KOD", line.Kod), ("B_A", line.B_A),
                        ("TARIH", line.Tarih), ("VALOR_GUN", line.ValorGun), ("VALOR_TRH", line.ValorTrh),
                        ("TUTAR", line.Tutar), ("DOVTIP", line.DOVTIP), ("DOVTUT", line.DOVTUT), ("DOVTL", line.DovTL),
                        ("PLASIYER", line.Plasiyer), ("PROJE_KODU", line.Proje_Kodu), ("REFERANS", line.Referans),
                        ("ACIKLAMA1", line.Aciklama1), ("ACIKLAMA2", line.Aciklama2));

                    if (line.C_M == "B")
                        Db.Insert(conn, "TBLBNKHESTRA",
                            ("NETHESKODU", line.Kod), ("TARIH", line.Tarih), ("BA", line.B_A), ("TUTAR", line.Tutar),
                            ("DOVIZTIPI", line.DOVTIP), ("DOVIZTUTAR", line.DOVTUT), ("ACIKLAMA", line.Aciklama1),
                            ("BELGENO", fisNo), ("HARTURU", DekontHarTuru), ("ENTEGREFKEY", key),
                            ("PLASIYERKODU", line.Plasiyer), ("PROJEKODU", line.Proje_Kodu), ("MUHREFKOD", line.Referans),
                            ("SUBE_KODU", sirket.Branch));
                }
            }
        }
    }

    /// <summary>One dekont line; C_M "B" is a bank line, "M" an accounting line.</summary>
    public class Dekont
    {
        public string Seri_No { get; internal set; }
        public int Dekont_No { get; internal set; }
        public string Kod { get; set; }
        public string C_M { get; set; }
        public string B_A { get; set; }
        public int ValorGun { get; set; }
        public DateTime ValorTrh { get; set; }
        public DateTime Tarih { get; set; }
        public double Tutar { get; set; }
        public string Plasiyer { get; set; }
        public string Proje_Kodu { get; set; }
        public string Referans { get; set; }
        public string Aciklama1 { get; set; }
        public string Aciklama2 { get; set; }
        public int DOVTIP { get; set; }
        public double DOVTUT { get; set; }
        public string DovTL { get; set; }
    }
}
