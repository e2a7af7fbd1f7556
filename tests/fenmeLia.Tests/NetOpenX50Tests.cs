/*
 * Posts bank statement rows through ProcessHelper's slip-building methods and checks what they
 * wrote, using ProcessHelper's own readers and direct SQL on the ERP tables. The class fixtures
 * start one ERP database server, with a fresh temporary database, and one bank service, and every
 * test of the class shares them. The constructor runs again before each test and resets
 * ProcessHelper's static settings to point at those servers. Because that state is static, the
 * tests run one after another. Rows come from Row, which gives each one a new UniqueId, and the
 * posting methods report success by returning an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using fenmeLia.LogoApp;
using fenmeLia.Models;
using fenmeLia.Process;
using fenmeLia.Settings;
using NetOpenX50;
using welriDor.Common;
using welriDor.Common.ExternalTables;
using welriDor.Common.Models;
using welriDor.Common.Models.Enums;
using Xunit;

namespace fenmeLia.Tests
{
    /// <summary>
    /// Posting through the plug-in's own ProcessHelper calls on the NetOpenX50 stand-in, then
    /// reading back with the plug-in's readers. Each class gets a fresh demo database, so every
    /// test uses its own cheques, bills and UniqueIds.
    /// </summary>
    [Collection("ProcessHelper")]
    public class NetOpenX50Tests : IClassFixture<ErpServer>, IClassFixture<BankServer>
    {
        /// <summary>
        /// Bank name passed to BankaBorcAlacakFisiOlustur; it becomes the prefix of the default
        /// slip description when a row has no bank description of its own.
        /// </summary>
        private const string BankName = "DEMO BANKASI 62";
        private readonly string _connection;

        /// <summary>
        /// xUnit builds a new instance for every test and theory case, so this constructor runs
        /// each time, while the two fixtures are created once per class.
        /// </summary>
        public NetOpenX50Tests(ErpServer erp, BankServer bank)
        {
            _connection = erp.ConnectionString;
            // Points NETOPENX50_CONNECTION at the same database that Read queries, so the posting
            // side and the check queries see one set of tables.
            Environment.SetEnvironmentVariable("NETOPENX50_CONNECTION", _connection);
            // Replaces ProcessHelper's static settings with the fixtures' addresses; the database
            // connection comes from ErpServer and the login connection from BankServer's BaseUrl.
            ProcessHelper.AppSettings = new AppSettings
            {
                DbInfo = new DbInfo { Connection = _connection, DatabaseName = "NETSISDEMO", Username = "sa", Password = "netsis" },
                FirmInfo = new FirmInfo { Username = "demo", Branch = 0 },
                LoginSettings = new LoginSettings { Connection = bank.BaseUrl }
            };
            // The log goes to a fixed file under the temp folder, shared by every test.
            ProcessHelper.Log = new Log(Path.Combine(Path.GetTempPath(), "fenmeLia.Tests", "netopenx50.log"));
            ProcessHelper.VoucherTypeTable = new VoucherType(_connection);
            // A fresh FirmSettings per test, so SlipSettings added by one theory case don't leak
            // into the next.
            ProcessHelper.FirmSettings = new FirmSettings();
            AppHelper.Instance().NetsisTrustedUpkey = "test-upkey";
        }

        /// <summary>
        /// UniqueId is "NX-" plus the first 12 hex digits of a new Guid, so rows from different
        /// tests stay apart in the shared database. The fixed description, salesperson, project and
        /// reference codes are the values the tests expect to read back.
        /// </summary>
        private static NetsisAccountSummaryData Row(TransactionVoucherType type, string side, double amount, string currency = "TL") =>
            new NetsisAccountSummaryData
            {
                UniqueId = "NX-" + Guid.NewGuid().ToString("N").Substring(0, 12),
                VoucherType = (int)type, Type = side, Amount = amount, Currency = currency, Date = DateTime.Today,
                Description = "BANKA ACIKLAMASI", DekontSeriNo = "T", PlasiyerCode = "P01", ProjectCode = "PRJ01", MuhRefCode = "R01"
            };

        /// <summary>
        /// Expected local amounts are computed with the same rate method and date as the posting
        /// code, so both sides use one rate.
        /// </summary>
        private static double UsdRate() => ProcessHelper.GetExchangeRateFromTCMB("USD", DateTime.Today);

        // One row of a check query on the ERP tables, column name to value.
        private Dictionary<string, object> Read(string sql, string value)
        {
            // A connection of its own for each check, independent of any connection ProcessHelper
            // holds.
            using (var conn = new SqlConnection(_connection))
            using (var comm = new SqlCommand(sql, conn))
            {
                comm.Parameters.AddWithValue("v", value);
                conn.Open();
                using (var r = comm.ExecuteReader())
                {
                    // Fails the test, naming the searched value, when the query returns nothing.
                    // Only the first row is read.
                    Assert.True(r.Read(), "no row for " + value);
                    // Keys ignore case, so a lookup by column name works whatever case the server
                    // returns.
                    return Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, r.GetValue, StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        private static void Near(double expected, object actual) => Assert.Equal(expected, Convert.ToDouble(actual), 4);

        [Fact]
        public void SalespersonComesFromTheCustomerCard()
        {
            Assert.Equal("P02", ProcessHelper.GetPlasiyerCodeFromCurrentAccount("120.01.002"));
            // An account code missing from the customer cards yields an empty string, not null or
            // an exception.
            Assert.Equal("", ProcessHelper.GetPlasiyerCodeFromCurrentAccount("999.99.999"));
        }

        [Theory]
        [InlineData(TransactionVoucherType.HavaleEft, "120.01.001", null, 0)]
        [InlineData(TransactionVoucherType.HavaleEft, null, "BNK02", 1)]
        [InlineData(TransactionVoucherType.Transfer, null, "BNK04", 2)]
        public async Task TransferIsPostedAndReadBack(TransactionVoucherType type, string customer, string bank, int islemTipi)
        {
            // A negative credit amount: the readback below expects the movement amount as 250,
            // without the sign.
            var row = Row(type, "Credit", -250);
            row.ErpCustomerCode = customer;
            row.ErpBankCode = bank;
            row.DekontNo = "BD1";

            // An empty result means the slip was written; any other string is an error message.
            Assert.Equal("", ProcessHelper.HavaleEftVirmanFisiOlustur(row, "BNK01"));

            // "A" is the side letter the tests use for a credit row and "B" for a debit row.
            var ficheNo = await ProcessHelper.GetFicheNoByUniqueIdAsync(row.UniqueId, type, "A");
            var logTra = ProcessHelper.GetBankaLogTra(ficheNo);
            Assert.Equal(islemTipi, logTra.IslemTipi);
            // The counter account is the customer code when one is set, otherwise the bank code
            // from the row.
            Assert.Equal(customer ?? bank, logTra.KarsiHesKod);
            Assert.Equal(250, logTra.Tutar);
            Assert.Equal(("P01", "PRJ01", "R01", "BD1"), (logTra.PlasiyerKodu, logTra.ProjeKodu, logTra.MuhRefKod, logTra.DekontNo));
            // Without a GeneralExplanation or slip setting, the bank's description is the one
            // stored.
            Assert.Equal("BANKA ACIKLAMASI", await ProcessHelper.GetDescriptionByUniqueIdAsync(row.UniqueId, type, "Credit"));
            // Money into the account: the bank movement is a debit of BNK01.
            var movement = Read("SELECT NETHESKODU, BA, BELGENO FROM TBLBNKHESTRA WHERE YEDEK15=@v", row.UniqueId);
            // The movement is found by the row's UniqueId in YEDEK15, and its document number must
            // equal the fiche number from the lookup above.
            Assert.Equal(("BNK01", "B", ficheNo), ((string)movement["NETHESKODU"], (string)movement["BA"], (string)movement["BELGENO"]));
        }

        [Theory]
        [InlineData("ELLE YAZILAN", false, "ELLE YAZILAN")]
        [InlineData(null, false, "BANKA ACIKLAMASI")]
        [InlineData(null, true, "")]
        [InlineData("0123456789012345678901234567890123456789012345678901234", false, "01234567890123456789012345678901234567890123456789")]
        public async Task TransferDescriptionFollowsItsPrecedence(string generalExplanation, bool passFromBank, string expected)
        {
            // Only this case's setting exists, thanks to the per-test FirmSettings. With
            // IsPassDescriptionFromBank true and no explanation, the expected description is
            // empty.
            ProcessHelper.FirmSettings.SlipSettings.Add(new SlipSettings { TransactionVoucherType = 1, IsPassDescriptionFromBank = passFromBank });
            var row = Row(TransactionVoucherType.HavaleEft, "Debit", 40);
            row.ErpCustomerCode = "120.01.003";
            row.GeneralExplanation = generalExplanation;

            Assert.Equal("", ProcessHelper.HavaleEftVirmanFisiOlustur(row, "BNK01"));

            Assert.Equal(expected, await ProcessHelper.GetDescriptionByUniqueIdAsync(row.UniqueId, TransactionVoucherType.HavaleEft, "Debit"));
        }

        [Fact]
        public async Task TransferRefusesACurrencyTheCustomerDoesNotKeep()
        {
            var row = Row(TransactionVoucherType.HavaleEft, "Credit", 100);
            row.ErpCustomerCode = "120.02.001";

            // The posting is refused with this exact message for customer 120.02.001, and nothing
            // is written.
            Assert.Equal("Banka Hareketlerindeki Döviz Bilgisi ile Cari Döviz Tipi Uyuşmamaktadır", ProcessHelper.HavaleEftVirmanFisiOlustur(row, "BNK01"));
            // A refused posting leaves no fiche, and the lookup returns an empty string rather
            // than throwing.
            Assert.Equal("", await ProcessHelper.GetFicheNoByUniqueIdAsync(row.UniqueId, TransactionVoucherType.HavaleEft, "A"));
        }

        [Theory]
        [InlineData("120.02.001", 1)]
        [InlineData("120.01.001", 0)]
        public async Task UsdTransferKeepsItsCurrencyFields(string customer, int counterCurrency)
        {
            var row = Row(TransactionVoucherType.HavaleEft, "Credit", 100, "USD");
            row.ErpCustomerCode = customer;

            // BNK03 is the account the USD cases post to.
            Assert.Equal("", ProcessHelper.HavaleEftVirmanFisiOlustur(row, "BNK03"));

            var ficheNo = await ProcessHelper.GetFicheNoByUniqueIdAsync(row.UniqueId, TransactionVoucherType.HavaleEft, "A");
            var logTra = ProcessHelper.GetBankaLogTra(ficheNo);
            Assert.Equal(1, logTra.DovizTipi);
            // The stored local amount is 100 times today's USD rate, compared to 4 decimals.
            Assert.Equal(100 * UsdRate(), logTra.Tutar, 4);
            var stored = Read("SELECT DOVIZTUTAR, KARSIDOVIZTIPI FROM TBLBNKLOGTRA WHERE REFERANSNO=@v", ficheNo);
            Near(100, stored["DOVIZTUTAR"]);
            // The counter currency type depends on the customer: 120.02.001, which refused a TL
            // row earlier, gives 1, and 120.01.001 gives 0.
            Assert.Equal(counterCurrency, Convert.ToInt32(stored["KARSIDOVIZTIPI"]));
        }

        [Fact]
        public async Task BankSlipOfOneRowIsABalancedPair()
        {
            var row = Row(TransactionVoucherType.Other, "Credit", -100);
            // An empty description makes the slip fall back to the bank name plus the voucher
            // type's label.
            row.Description = "";
            row.AccountingCode = "642.01.001";
            row.DekontNo = "BD-77";

            Assert.Equal("", ProcessHelper.BankaBorcAlacakFisiOlustur(new List<NetsisAccountSummaryData> { row }, "BNK01", BankName));

            var ficheNo = await ProcessHelper.GetFicheNoByUniqueIdAsync(row.UniqueId, TransactionVoucherType.Other, "A");
            var lines = ProcessHelper.GetDekoTra(ficheNo);
            // Sorted so the order in which GetDekoTra returns the lines doesn't matter: one bank
            // line for BNK01 and one accounting line for the row's AccountingCode.
            Assert.Equal(new[] { "B:BNK01", "M:642.01.001" }, lines.Select(l => l.CM + ":" + l.Kod).OrderBy(l => l).ToArray());
            // DekontNo becomes the slip's FisNo on both lines, next to the row's salesperson,
            // project and reference codes.
            Assert.All(lines, l => Assert.Equal(("BD-77", "P01", "PRJ01", "R01"), (l.FisNo, l.PlasiyerKodu, l.ProjeKodu, l.MuhRefKodu)));
            // Without a bank description the slip says which bank and which voucher type.
            Assert.Equal(BankName + " / Banka İşlem Fişi", await ProcessHelper.GetDescriptionByUniqueIdAsync(row.UniqueId, TransactionVoucherType.Other, "Credit"));
            // Money in: the bank line is the debit, the accounting line the credit, same amount.
            var bank = Read("SELECT B_A, TUTAR, DOVTL FROM TBLDEKOTRA WHERE FISNO=@v AND C_M='B'", "BD-77");
            var accounting = Read("SELECT B_A, TUTAR FROM TBLDEKOTRA WHERE FISNO=@v AND C_M='M'", "BD-77");
            // A TL row is marked "T" in DOVTL; the USD test below expects "D".
            Assert.Equal(("B", "A", "T"), ((string)bank["B_A"], (string)accounting["B_A"], (string)bank["DOVTL"]));
            Near(100, bank["TUTAR"]);
            Near(100, accounting["TUTAR"]);
        }

        [Fact]
        public async Task BankSlipOfAGroupIsOneDekontWithAMovementPerRow()
        {
            var first = Row(TransactionVoucherType.CreditCard, "Debit", 30);
            var second = Row(TransactionVoucherType.CreditCard, "Debit", 45);
            first.Description = "KART ODEMESI 1";
            second.Description = "KART ODEMESI 2";
            // The explanation is longer than 50 characters, so only its first 50 are expected
            // back.
            second.GeneralExplanation = "IKINCI SATIR ICIN ELLE YAZILAN BIR ACIKLAMA, ELLI KARAKTERDEN UZUN";
            foreach (var r in new[] { first, second })
            {
                r.AccountingCode = "780.01.001";
                r.ErpCreditCardNo = "KK01";
            }

            Assert.Equal("", ProcessHelper.BankaBorcAlacakFisiOlustur(new List<NetsisAccountSummaryData> { first, second }, "BNK01", BankName));

            // Both rows of the group must resolve to the same fiche number: one slip for the whole
            // list.
            var ficheNo = await ProcessHelper.GetFicheNoByUniqueIdAsync(first.UniqueId, TransactionVoucherType.CreditCard, "B");
            Assert.Equal(ficheNo, await ProcessHelper.GetFicheNoByUniqueIdAsync(second.UniqueId, TransactionVoucherType.CreditCard, "B"));
            var lines = ProcessHelper.GetDekoTra(ficheNo);
            // Two rows, each with a bank line and an accounting line, give 4 lines with distinct
            // sequence numbers.
            Assert.Equal(4, lines.Select(l => l.SiraNo).Distinct().Count());
            // The credit card number from ErpCreditCardNo starts the second description line of
            // every line.
            Assert.All(lines, l => Assert.Equal("KK01 SIRKET KREDI KARTI", l.ACIKLAMA2));
            // The descriptions differ, so the default applies; a GeneralExplanation wins, cut to 50.
            Assert.Equal(BankName + " / Kredi Kartı Fişi", await ProcessHelper.GetDescriptionByUniqueIdAsync(first.UniqueId, TransactionVoucherType.CreditCard, "Debit"));
            Assert.Equal(second.GeneralExplanation.Substring(0, 50), await ProcessHelper.GetDescriptionByUniqueIdAsync(second.UniqueId, TransactionVoucherType.CreditCard, "Debit"));
        }

        [Fact]
        public async Task UsdBankSlipConvertsBothLinesAtOneRate()
        {
            var row = Row(TransactionVoucherType.Other, "Debit", 100, "USD");
            row.AccountingCode = "780.01.001";

            Assert.Equal("", ProcessHelper.BankaBorcAlacakFisiOlustur(new List<NetsisAccountSummaryData> { row }, "BNK03", BankName));

            var ficheNo = await ProcessHelper.GetFicheNoByUniqueIdAsync(row.UniqueId, TransactionVoucherType.Other, "B");
            // Both the bank line and the accounting line must carry the same local amount (100
            // times the rate), foreign amount and currency type.
            foreach (var side in new[] { "B", "M" })
            {
                var line = Read("SELECT TUTAR, DOVTIP, DOVTUT, DOVTL FROM TBLDEKOTRA WHERE FISNO=@v AND C_M='" + side + "'", ficheNo);
                Near(100 * UsdRate(), line["TUTAR"]);
                Near(100, line["DOVTUT"]);
                Assert.Equal((1, "D"), (Convert.ToInt32(line["DOVTIP"]), (string)line["DOVTL"]));
            }
            // The bank movement keeps the foreign amount, 100, not the converted one.
            Near(100, Read("SELECT DOVIZTUTAR FROM TBLBNKHESTRA WHERE YEDEK15=@v", row.UniqueId)["DOVIZTUTAR"]);
        }

        [Theory]
        [InlineData(TransactionVoucherType.Check, "Credit", "MC0001", 1, TCekSenType.csMCEK, "BNK01", "120.01.001")]
        [InlineData(TransactionVoucherType.Bill, "Credit", "MS0001", 3, TCekSenType.csMSEN, "BNK01", "120.01.002")]
        [InlineData(TransactionVoucherType.Bill, "Debit", "BS0001", 4, TCekSenType.csBSEN, "BNK01", "320.01.001")]
        public async Task ChequeOrBillIsClosedThroughTheBank(TransactionVoucherType type, string side, string number, int detail,
            TCekSenType cekSenType, string bank, string customer)
        {
            var row = Row(type, side, 500);
            row.ErpCheckBillNo = number;

            Assert.Equal("", ProcessHelper.CekSenetFisiOlustur(row, bank));

            // For cheques and bills the fiche number is the paper's own number.
            Assert.Equal(number, await ProcessHelper.GetFicheNoByUniqueIdAsync(row.UniqueId, type, row.DebitOrCredit));
            Assert.Equal("BANKA ACIKLAMASI", await ProcessHelper.GetDescriptionByUniqueIdAsync(row.UniqueId, type, side));
            // Exactly one slip of that kind is expected for the row's UniqueId.
            var slip = Assert.Single(ProcessHelper.GetCheckBillDekontFromTable(row.UniqueId, detail));
            Assert.Equal((number, "P01", "PRJ01", "R01"), (slip.CheckBillNo, slip.PlasiyerCode, slip.ProjectCode, slip.MuhRefCode));
            // Customer papers: bank in VirmanHesapKodu, customer in BorcCariKodu; own ones: BankaKodu, ScVerilenK.
            Assert.Equal((bank, customer), detail == 1 || detail == 3 ? (slip.VirmanHesapKodu, slip.BorcCariKodu) : (slip.BankaKodu, slip.ScVerilenK));
            // After closing, the paper no longer appears among the open papers of its type.
            Assert.DoesNotContain(ProcessHelper.GetCheckBills(cekSenType), c => c.CheckBillNo == number);
            // A closed paper can't be posted again.
            var again = Row(type, side, 500);
            again.ErpCheckBillNo = number;
            // A second row with the same paper number is refused with a non-empty message.
            Assert.NotEqual("", ProcessHelper.CekSenetFisiOlustur(again, bank));
        }

        [Fact]
        public void TwoChequeNumbersPostTwoSlips()
        {
            var row = Row(TransactionVoucherType.Check, "Debit", 900);
            // Numbers separated by ';' post one slip per paper, each with its own counter account
            // from its card.
            row.ErpCheckBillNo = "BC0001;BC0002";

            Assert.Equal("", ProcessHelper.CekSenetFisiOlustur(row, "BNK02"));

            var slips = ProcessHelper.GetCheckBillDekontFromTable(row.UniqueId, 2);
            Assert.Equal(new[] { "BC0001:BNK02:320.01.001", "BC0002:BNK02:120.02.001" },
                slips.Select(s => s.CheckBillNo + ":" + s.BankaKodu + ":" + s.ScVerilenK).OrderBy(s => s).ToArray());
            // Once both papers are closed, the class's database is expected to hold no other open
            // papers of this type.
            Assert.Empty(ProcessHelper.GetCheckBills(TCekSenType.csBCEK));
        }

        [Fact]
        public void UsdChequeKeepsItsAmountAndTakesTheRate()
        {
            var row = Row(TransactionVoucherType.Check, "Credit", 1000, "USD");
            row.ErpCheckBillNo = "MC0002";

            Assert.Equal("", ProcessHelper.CekSenetFisiOlustur(row, "BNK03"));

            // On the cheque slip TUTAR keeps the foreign amount, 1000, unconverted, and the rate
            // goes into DOVIZKURU.
            var stored = Read("SELECT TUTAR, DOVIZTIPI, DOVIZKURU FROM TBLCEKSENDEK WHERE FISNO=@v", "MC0002");
            Near(1000, stored["TUTAR"]);
            Near(UsdRate(), stored["DOVIZKURU"]);
            Assert.Equal(1, Convert.ToInt32(stored["DOVIZTIPI"]));
        }

        [Theory]
        [InlineData("Debit", true, "A")]
        [InlineData("Credit", false, "B")]
        public async Task TillSlipWritesTheTillRowAndTheOppositeBankMovement(string side, bool isDebit, string bankSide)
        {
            var row = Row(TransactionVoucherType.SafeDeposit, side, 75);
            row.ErpSafeDepositCode = "01";
            row.ErpBankCode = "BNK02";
            // The number is asked for before posting, and the assert below expects the posting to
            // use that same number. This holds only if asking for it did not use it up.
            var fisNo = ProcessHelper.GenerateFisNoForSafeDeposit(isDebit);

            Assert.Equal("", ProcessHelper.KasaFisiOlustur(row));

            Assert.Equal(fisNo, await ProcessHelper.GetFicheNoByUniqueIdAsync(row.UniqueId, TransactionVoucherType.SafeDeposit, row.DebitOrCredit));
            // Till code, bank code, salesperson, project and reference code are saved in this
            // order.
            Assert.Equal(new[] { "01", "BNK02", "P01", "PRJ01", "R01" }, ProcessHelper.GetSavedSafeDepositColumnsById(row.UniqueId));
            Assert.Equal("BANKA ACIKLAMASI", await ProcessHelper.GetDescriptionByUniqueIdAsync(row.UniqueId, TransactionVoucherType.SafeDeposit, side));
            var movement = Read("SELECT BA, HARTURU FROM TBLBNKHESTRA WHERE YEDEK15=@v", row.UniqueId);
            // The bank movement takes the side opposite the till row: a Debit till row gives "A"
            // and a Credit row gives "B", with movement type 4 either way.
            Assert.Equal((bankSide, 4), ((string)movement["BA"], Convert.ToInt32(movement["HARTURU"])));
        }

        [Fact]
        public void UsdTillSlipKeepsAmountRateAndLocalTotal()
        {
            var row = Row(TransactionVoucherType.SafeDeposit, "Debit", 10, "USD");
            row.ErpSafeDepositCode = "02";
            row.ErpBankCode = "BNK03";

            Assert.Equal("", ProcessHelper.KasaFisiOlustur(row));

            // The till row is reached through the bank movement: matched on the till FISNO and the
            // movement's BELGENO, with movement type 4, and found by UniqueId.
            var till = Read("SELECT k.TUTAR, k.DOVIZTIPI, k.DOVIZTUT, k.KUR FROM TBLKASA k INNER JOIN TBLBNKHESTRA h ON k.FISNO = h.BELGENO AND h.HARTURU = 4 WHERE h.YEDEK15=@v", row.UniqueId);
            // Unlike the cheque slip, the till row's TUTAR is the local amount: 10 times the rate.
            // The foreign 10 goes in DOVIZTUT.
            Near(10 * UsdRate(), till["TUTAR"]);
            Near(10, till["DOVIZTUT"]);
            Near(UsdRate(), till["KUR"]);
            Assert.Equal(1, Convert.ToInt32(till["DOVIZTIPI"]));
        }

        [Fact]
        public void CustomerCardGetsTheBankRowOnce()
        {
            var row = Row(TransactionVoucherType.HavaleEft, "Credit", 1);
            row.ErpCustomerCode = "120.01.004";
            // Stored as "0064", its last four digits, per the assert below.
            row.ReceiverBankCode = "000064";
            row.ReceiverBranchCode = "0999";
            row.ReceiverAccountNo = "12121212";
            // The trailing space is expected to be trimmed before storing.
            row.ReceiverIban = "TR120006400000000012121212 ";

            ProcessHelper.UpdateCustomerCard(row);
            // The second call with the same row must not add a second bank row for the customer;
            // the count below must stay 1.
            ProcessHelper.UpdateCustomerCard(row);

            var stored = Read("SELECT COUNT(*) AS N, MAX(BANKAKODU) AS BANKAKODU, MAX(IBANNO) AS IBANNO FROM TBLCABNKSABIT WHERE CARIKODU=@v", "120.01.004");
            Assert.Equal((1, "0064", "TR120006400000000012121212"), (Convert.ToInt32(stored["N"]), Convert.ToString(stored["BANKAKODU"]), Convert.ToString(stored["IBANNO"])));
        }

        [Theory]
        [InlineData("TL", "TR100006200000000099998888", "99998888", "TR100006200000000099998888", "99998888")]
        [InlineData("TL", "TR1000062", "99998888", "TR040006200000000044443333", "99998888")]
        [InlineData("TL", "TR100006200000000099998888", "0000", "TR100006200000000099998888", "44443333")]
        [InlineData("USD", "TR100006200000000099998888", "99998888", "TR040006200000000044443333", "44443333")]
        public void BankCardTakesIbanAndAccountNoByItsRules(string currency, string iban, string accountNo, string expectedIban, string expectedNo)
        {
            // The theory cases share the class's database, so BNK04's card is reset to known
            // values before each case.
            using (var conn = new SqlConnection(_connection))
            using (var comm = new SqlCommand("UPDATE TBLBNKHESSABIT SET IBANNO='TR040006200000000044443333', BANKAHESNO='44443333' WHERE NETHESKODU='BNK04'", conn))
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            var row = Row(TransactionVoucherType.Transfer, "Debit", 1, currency);
            row.ErpBankCode = "BNK04";
            row.ReceiverIban = iban;
            row.ReceiverAccountNo = accountNo;

            // The expected results, case by case: a full IBAN and account number replace both; a
            // 9-character IBAN keeps the old IBAN; account number "0000" keeps the old number; a
            // USD row changes neither.
            ProcessHelper.UpdateBankCard(row);

            var card = Read("SELECT IBANNO, BANKAHESNO FROM TBLBNKHESSABIT WHERE NETHESKODU=@v", "BNK04");
            Assert.Equal((expectedIban, expectedNo), ((string)card["IBANNO"], (string)card["BANKAHESNO"]));
        }
    }
}
