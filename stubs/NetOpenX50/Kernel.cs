// Stands in for the ERP's NetOpenX50 library (Kernel, Sirket and the enums the plug-in names):
// it opens the company on the ERP database found through env NETOPENX50_CONNECTION.
using System;

namespace NetOpenX50
{
    public enum TVTTipi { vtMSSQL }

    public enum TDekontTip { dekBanka, dekMuhasebe }

    public enum TDekCSTip { csCek, csSenet }

    public enum TKasaIslem { tkBankaHareket }

    public enum TBankaHavaleEftTip { tbCariHvl, tbBankaHvl, tbVirman }

    /// <summary>Values tie to the tables: csMCEK is TBLMCEK, csBSEN is TBLBSEN.</summary>
    public enum TCekSenType { csMCEK = 0, csMSEN = 1, csBCEK = 2, csBSEN = 3 }

    /// <summary>An open company: where its database is and the branch worked in.</summary>
    public class Sirket
    {
        internal readonly string Connection;
        internal readonly int Branch;

        internal Sirket(string connection, int branch)
        {
            Connection = connection;
            Branch = branch;
        }
    }

    public class Kernel
    {
        private bool freed;

        /// <summary>The host's trusted key; the plug-in sets it before opening the company.</summary>
        public string HashCode { get; set; }

        public Sirket yeniSirketWithToken(TVTTipi vtTipi, string dbName, string dbUser, string dbPassword,
            string netsisUser, string netsisPassword, string token, int branch, bool option)
        {
            CheckOpen();
            var connection = Environment.GetEnvironmentVariable("NETOPENX50_CONNECTION");
            if (string.IsNullOrEmpty(connection))
                throw new InvalidOperationException("NETOPENX50_CONNECTION tanımlı değil: ERP veritabanı bulunamadı.");

            var sirket = new Sirket(connection, branch);
            // Opening the company fails here, not at the first posting, when the database is away.
            using (Db.Open(sirket)) { }
            return sirket;
        }

        public NetRS yeniNetRS(Sirket sirket) => new NetRS(Check(sirket));

        public Dekomas yeniDekomas(Sirket sirket) => new Dekomas(Check(sirket));

        public DekCekSen yeniCSDekont(Sirket sirket, TDekCSTip tip) => new DekCekSen(Check(sirket), tip);

        public Kasa yeniKasa(Sirket sirket) => new Kasa(Check(sirket));

        public BankaHavaleEftVirman yeniBankaHavaleEftVirman(Sirket sirket, TBankaHavaleEftTip tip, int borcAlacak, string netHesKodu)
            => new BankaHavaleEftVirman(Check(sirket), tip, borcAlacak, netHesKodu);

        public void FreeNetsisLibrary() => freed = true;

        private Sirket Check(Sirket sirket)
        {
            CheckOpen();
            return sirket ?? throw new InvalidOperationException("Şirket açılmadı.");
        }

        private void CheckOpen()
        {
            if (freed) throw new InvalidOperationException("NetOpenX kütüphanesi serbest bırakıldı.");
        }
    }
}
