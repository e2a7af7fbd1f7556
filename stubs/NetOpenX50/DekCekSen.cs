// Stands in for the ERP's NetOpenX50 library: DekCekSen, the dekont that closes a cheque or bill
// through the bank. It writes a TBLCEKSENDEK row and takes the paper out of the open ones.
using System;

namespace NetOpenX50
{
    public class DekCekSen
    {
        private readonly Sirket sirket;
        private readonly TDekCSTip tip;

        internal DekCekSen(Sirket sirket, TDekCSTip tip)
        {
            this.sirket = sirket;
            this.tip = tip;
        }

        public string Fisno { get; set; }
        public string SC_NO { get; set; }
        public string Seri { get; set; }
        public DateTime Dekont_Tarihi { get; set; }
        public DateTime Islem_Tarihi { get; set; }
        public double Tutar { get; set; }
        public short DovizTipi { get; set; }
        public double DovizKuru { get; set; }
        public string Banka_Kodu { get; set; }
        public string VirmanHesapKodu { get; set; }
        public string C_M { get; set; }
        public string Proje_Kodu { get; set; }
        public string Plasiyer_Kodu { get; set; }
        public string ReferansKodu { get; set; }
        public string Aciklama { get; set; }

        /// <summary>A customer cheque or bill (csMCEK, csMSEN) collected into the transfer account.</summary>
        public void CSDOdeme(TCekSenType type)
        {
            if (type != TCekSenType.csMCEK && type != TCekSenType.csMSEN)
                throw new InvalidOperationException("Müşteri çeki ya da senedi değil: " + type);
            Post(type, VirmanHesapKodu);
        }

        /// <summary>An own cheque or bill (csBCEK, csBSEN) paid from the bank account Banka_Kodu.</summary>
        public void BCSDOdeme(TCekSenType type)
        {
            if (type != TCekSenType.csBCEK && type != TCekSenType.csBSEN)
                throw new InvalidOperationException("Borç çeki ya da senedi değil: " + type);
            Post(type, Banka_Kodu);
        }

        private void Post(TCekSenType type, string bankAccount)
        {
            var isCheque = type == TCekSenType.csMCEK || type == TCekSenType.csBCEK;
            if (isCheque != (tip == TDekCSTip.csCek))
                throw new InvalidOperationException("Dekont tipi ile çek/senet tipi uyuşmuyor.");

            // The table is the type's name without its prefix: csMCEK is TBLMCEK.
            var table = "TBL" + type.ToString().Substring(2);
            var own = type == TCekSenType.csBCEK || type == TCekSenType.csBSEN;
            using (var conn = Db.Open(sirket))
            {
                var paper = Db.Row(conn, $"SELECT * FROM {table} WHERE SC_NO=@no", ("no", SC_NO));
                if (paper == null) throw new InvalidOperationException($"Çek/senet bulunamadı: {SC_NO}");
                // Open papers are the ones GetCheckBills lists: SC_SONDUR 'B', in the portfolio
                // ('T') or, for own ones, at the customer ('C').
                if (Convert.ToString(paper["SC_SONDUR"]) != "B" || Convert.ToString(paper["SC_YERI"]) != (own ? "C" : "T"))
                    throw new InvalidOperationException($"Çek/senet açık değil: {SC_NO}");
                Db.MustExist(conn, "TBLBNKHESSABIT", "NETHESKODU", bankAccount, "Banka hesabı");

                paper.TryGetValue("SC_VERILENK", out var verilenValue);
                paper.TryGetValue("SC_VERENK", out var verenValue);
                var verilen = Convert.ToString(verilenValue);
                // CEKSENTIP numbers the four kinds 1 csMCEK, 2 csBCEK, 3 csMSEN, 4 csBSEN.
                var cekSenTip = type == TCekSenType.csMCEK ? 1 : type == TCekSenType.csBCEK ? 2 : type == TCekSenType.csMSEN ? 3 : 4;
                Db.Insert(conn, "TBLCEKSENDEK",
                    ("FISNO", Fisno), ("SC_NO", SC_NO), ("CEKSENTIP", cekSenTip), ("SERI", Seri),
                    ("DEKONT_TARIHI", Dekont_Tarihi), ("ISLEM_TARIHI", Islem_Tarihi), ("TUTAR", Tutar),
                    ("DOVIZTIPI", DovizTipi), ("DOVIZKURU", DovizKuru), ("BANKAKODU", Banka_Kodu),
                    ("SC_VERILENK", verilen), ("VIRMANHES_KOD", own ? "" : VirmanHesapKodu),
                    // The customer: who gave a customer paper, or to whom an own one was given.
                    ("BORCCARI_KODU", own ? verilen : Convert.ToString(verenValue)),
                    ("DEKPLASKODU", Plasiyer_Kodu), ("DEKPROJEKODU", Proje_Kodu), ("DEKREFKODU", ReferansKodu),
                    ("DEKONTACIK", Aciklama), ("C_M", C_M));

                // Closed: collected (customer paper) or paid (own paper), and now at the bank.
                Db.Exec(conn, $"UPDATE {table} SET SC_SONDUR=@sondur, SC_YERI='B' WHERE SC_NO=@no",
                    ("sondur", own ? "O" : "T"), ("no", SC_NO));
            }
        }
    }
}
