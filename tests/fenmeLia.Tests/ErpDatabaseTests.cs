using System;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using fenmeLia.Process;
using fenmeLia.Settings;
using NetOpenX50;
using Newtonsoft.Json;
using welriDor.Common;
using welriDor.Common.Models;
using welriDor.Common.Models.Enums;
using Xunit;

namespace fenmeLia.Tests
{
    /// <summary>
    /// The plug-in's own ERP reads (ProcessHelper and the own table classes) against the ERP
    /// database stand-in and its demo firm (stubs/ErpDatabase/README-data.md).
    /// </summary>
    [Collection("ProcessHelper")]
    public class ErpDatabaseTests : IClassFixture<ErpServer>
    {
        /// <summary>
        /// Two account numbers used below end these IBANs: 87654321 ends Iban02 and 55555555 ends
        /// Iban03Usd.
        /// </summary>
        private const string Iban01 = "TR330006200000000012345678", Iban02 = "TR560004600000000087654321",
                             Iban03Usd = "TR980006200000000055555555", Iban04 = "TR040006200000000044443333";
        private readonly string _connection;

        public ErpDatabaseTests(ErpServer erp)
        {
            _connection = erp.ConnectionString;
            // A new AppSettings replaces whatever an earlier test class left; only the database
            // and firm fields are filled in.
            ProcessHelper.AppSettings = new AppSettings
            {
                DbInfo = new DbInfo { Connection = _connection, DatabaseName = "NETSISDEMO", Username = "sa", Password = "netsis" },
                FirmInfo = new FirmInfo { Username = "demo", Branch = 0 }
            };
            ProcessHelper.Log = new Log(Path.Combine(Path.GetTempPath(), "fenmeLia.Tests", "erpdatabase.log"));
        }

        /// <summary>
        /// Runs one SQL batch, which may hold several statements separated by semicolons, on a
        /// connection of its own that is closed before the method returns.
        /// </summary>
        private void Execute(string sql)
        {
            using (var conn = new SqlConnection(_connection))
            using (var comm = new SqlCommand(sql, conn))
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ProjectReferenceAndSalespersonFlagsFollowTheParameters()
        {
            // The demo firm starts with all three flags on.
            Assert.True(ProcessHelper.IsOpenProjectApp());
            Assert.True(ProcessHelper.IsOpenMuhRefApp());
            Assert.True(ProcessHelper.IsOpenPlasiyerApp());
            try
            {
                // The three flags are turned off together, so this test does not tie any one flag
                // to a single column; 'H' turns a flag off and 'E' turns it back on.
                Execute("UPDATE TBLPARAM SET YEDEK11='H', PLASIYER_VAR='H'; UPDATE TBLMUHAPRM SET REF='H'");
                Assert.False(ProcessHelper.IsOpenProjectApp());
                Assert.False(ProcessHelper.IsOpenMuhRefApp());
                Assert.False(ProcessHelper.IsOpenPlasiyerApp());
            }
            finally
            {
                // Restoring 'E' matters because the tests that follow share this database.
                Execute("UPDATE TBLPARAM SET YEDEK11='E', PLASIYER_VAR='E'; UPDATE TBLMUHAPRM SET REF='E'");
            }
        }

        [Fact]
        public async Task OwnAccountsAreFoundByIbanOrAccountNumberInTheirCurrency()
        {
            // An IBAN matches only in its account's own currency: the USD account fails for TL,
            // and the lira account fails for USD.
            Assert.True(await ProcessHelper.ControlIbanAsync(Iban01, "TL"));
            Assert.True(await ProcessHelper.ControlIbanAsync(Iban03Usd, "USD"));
            Assert.False(await ProcessHelper.ControlIbanAsync(Iban03Usd, "TL"));
            Assert.False(await ProcessHelper.ControlIbanAsync(Iban01, "USD"));
            Assert.False(await ProcessHelper.ControlIbanAsync("TR000000000000000000000001", "TL"));
            Assert.False(await ProcessHelper.ControlIbanAsync("TR680004600000000011110000", "TL")); // locked
            // Lira is written "TRY" here but "TL" in the IBAN checks; the test expects the
            // account-number check to accept "TRY" for the lira account.
            Assert.True(await ProcessHelper.ControlAccountNoAsync("87654321", "TRY"));
            Assert.True(await ProcessHelper.ControlAccountNoAsync("55555555", "USD"));
            Assert.False(await ProcessHelper.ControlAccountNoAsync("55555555", "EUR"));
            Assert.False(await ProcessHelper.ControlAccountNoAsync("00000000", "TL"));
        }

        [Fact]
        public async Task BankCodeMatchPrefersTheIbanAndJoinsTheCurrency()
        {
            // IBAN of BNK01 with the account number of BNK02: the IBAN decides.
            Assert.Equal("BNK01", await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(Iban01, "87654321", "TL", null, TransactionVoucherType.HavaleEft, "BNK02"));
            // With no IBAN, the account number alone decides; the last argument, BNK01, does not
            // change the result.
            Assert.Equal("BNK02", await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(null, "87654321", "TL", null, TransactionVoucherType.HavaleEft, "BNK01"));
            Assert.Equal("BNK03", await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(Iban03Usd, null, "USD", null, TransactionVoucherType.Other, "BNK01"));
            // A currency other than the account's gives null, even when the IBAN matches.
            Assert.Null(await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(Iban03Usd, null, "EUR", null, TransactionVoucherType.Other, "BNK01"));

            // An IBAN that matches no account falls back to the account number, which here gives
            // BNK02.
            Assert.Equal("BNK02", ProcessHelper.GetMatchedNetHesCodeByIbanOrAccountNo("TR000000000000000000000001", "87654321", "TL"));
            Assert.Equal("BNK03", ProcessHelper.GetMatchedNetHesCodeByIbanOrAccountNo(null, "55555555", "USD"));
            // The USD account number asked for in TL finds nothing.
            Assert.Null(ProcessHelper.GetMatchedNetHesCodeByIbanOrAccountNo(null, "55555555", "TL"));
        }

        [Fact]
        public async Task BankCodeFromTheDescriptionForEftAndTransfer()
        {
            ProcessHelper.SetBnkHesSabits();
            // EFT: an account at another bank (BNK02, 0046) seen from BNK01 (0062), IBAN with spaces.
            Assert.Equal("BNK02", await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(null, null, "TL",
                "EFT TR56 0004 6000 0000 0087 6543 21 HESABINA", TransactionVoucherType.HavaleEft, "BNK01"));
            // Transfer: another account at the same bank.
            Assert.Equal("BNK04", await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(null, null, "TL",
                "VIRMAN " + Iban04, TransactionVoucherType.Transfer, "BNK01"));
            // The same transfer text under the Check voucher type gives null, so whether the
            // description is searched depends on the voucher type.
            Assert.Null(await ProcessHelper.GetMatchedBankCodeByIbanOrAccountNoAsync(null, null, "TL",
                "VIRMAN " + Iban04, TransactionVoucherType.Check, "BNK01"));
        }

        [Fact]
        public async Task CustomerCodeFromIbanAccountNumberOrDescription()
        {
            ProcessHelper.SetCariSabits();
            // The IBAN and the account number point to different customers here, and the IBAN's
            // customer wins; the account number on its own, in the next line, gives 120.02.001.
            Assert.Equal("120.01.002", await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync("TR840006400000000033334444", "77778888", null, TransactionVoucherType.HavaleEft));
            Assert.Equal("120.02.001", await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(null, "77778888", null, TransactionVoucherType.Other));
            // A number written after VKN, and in the next line one after TCKN, each lead to a
            // customer.
            Assert.Equal("320.01.001", await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(null, null, "FATURA ODEMESI VKN 1112223334", TransactionVoucherType.HavaleEft));
            Assert.Equal("120.01.003", await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(null, null, "TCKN 12345678901 KIRA", TransactionVoucherType.HavaleEft));
            // The sender's name in the text leads to the same customer as the IBAN above.
            Assert.Equal("120.01.002", await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(null, null, "GONDEREN: CELIK INSAAT LTD. STI.", TransactionVoucherType.HavaleEft));
            // Under Transfer, the same VKN text finds no customer.
            Assert.Null(await ProcessHelper.GetMatchedCustomerCodeByIbanOrAccountNoAsync(null, null, "FATURA ODEMESI VKN 1112223334", TransactionVoucherType.Transfer));
        }

        [Fact]
        public void OpenChequesAndBillsAreReadFromTheirTables()
        {
            var customerCheques = ProcessHelper.GetCheckBills(TCekSenType.csMCEK);
            // Exactly MC0001 and MC0002 come back; they are sorted before the comparison so the
            // test does not rely on their order.
            Assert.Equal(new[] { "MC0001", "MC0002" }, customerCheques.Select(c => c.CheckBillNo).OrderBy(x => x));
            var usd = customerCheques.Single(c => c.CheckBillNo == "MC0002");
            Assert.Equal("USD", usd.DovCinsi);
            Assert.Equal(1000, usd.DovTutar);
            // For this foreign-currency cheque, DovTutar (1000) and Amount (35000) differ.
            Assert.Equal(35000, usd.Amount);
            Assert.Equal("TL", customerCheques.Single(c => c.CheckBillNo == "MC0001").DovCinsi);
            // The second argument narrows the bank cheques down to a single one.
            Assert.Equal("BC0001", ProcessHelper.GetCheckBills(TCekSenType.csBCEK, "BRC900100").Single().CheckBillNo);

            var bill = ProcessHelper.GetCheckBillFromTable(TCekSenType.csMSEN, "MS0002");
            Assert.Equal("SNU00300", bill.SeriNo);
            // The demo due date is set relative to today, so the expected value moves with the day
            // the test runs.
            Assert.Equal(DateTime.Today.AddDays(90), bill.DueDate);
            // With a null number, the third argument alone finds the bill.
            Assert.Equal("BS0001", ProcessHelper.GetCheckBillFromTable(TCekSenType.csBSEN, null, "BS300400").CheckBillNo);
            Assert.Equal("120.02.001", ProcessHelper.GetCheckBillFromTable(TCekSenType.csBCEK, "BC0002").ScVerilenK);
        }

        [Fact]
        public void ChequesAreMatchedByNumberOrSeriesInTheDescription()
        {
            ProcessHelper.SetCheckBills();
            // The same description finds MC0001 among customer cheques but nothing among bank
            // cheques, so the search keeps to the table of the type asked for.
            Assert.Equal("MC0001", ProcessHelper.GetErpChecksByDescription("CEK TAHSILATI ABC123456", TCekSenType.csMCEK).Single().CheckBillNo);
            Assert.Empty(ProcessHelper.GetErpChecksByDescription("CEK TAHSILATI ABC123456", TCekSenType.csBCEK));
            Assert.Equal("MS0001", ProcessHelper.GetErpChecksByDescription("SENET MS0001", TCekSenType.csMSEN).Single().CheckBillNo);
            var own = ProcessHelper.GetErpChecksByDescription("SENET ODEMESI BSU300500", TCekSenType.csBSEN).Single();
            Assert.Equal("BS0002", own.CheckBillNo);
            Assert.Equal("USD", own.DovCinsi);
            Assert.Equal("C", own.ScYeri);
        }

        [Fact]
        public void CurrencyNumbersCardsAndNextTillSlipNumbers()
        {
            Assert.Equal(1, ProcessHelper.GetNetsisCurrencyNumber((int)CurrencyType.USD));
            Assert.Equal(2, ProcessHelper.GetNetsisCurrencyNumber((int)CurrencyType.EUR));
            // A number that is not a known currency gives 0.
            Assert.Equal(0, ProcessHelper.GetNetsisCurrencyNumber(9));
            Assert.Equal("SIRKET KREDI KARTI", ProcessHelper.GetCreditCardAck("KK01"));
            // Numeric slip numbers compare as numbers (12 > 7); "A001" is not numeric.
            Assert.Equal("13", ProcessHelper.GenerateFisNoForSafeDeposit(true));
            Assert.Equal("4", ProcessHelper.GenerateFisNoForSafeDeposit(false));
        }

        [Fact]
        public async Task ApproximateBalancesForEachRange()
        {
            // 10 on this week's Monday and 100 on the month's first day, each as a customer debit,
            // a bank credit and a till receipt, on top of the demo firm's movements of today and
            // of 40 days ago.
            var today = DateTime.Today;
            // Steps back to this week's Monday: Sunday (0) gives (0 + 6) % 7 = 6 days back,
            // Wednesday (3) gives 2, and Monday itself gives 0.
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            // Steps back Day − 1 days; on the 15th, for example, it goes back 14 days to the 1st.
            var first = today.AddDays(1 - today.Day);
            var moves = new[] { (Day: monday, Amount: 10), (Day: first, Amount: 100) };
            foreach (var (day, amount) in moves)
                Execute($"INSERT INTO TBLCAHAR (CARI_KOD, TARIH, BORC, ALACAK) VALUES ('120.01.001', '{day:yyyy-MM-dd} 00:00:00', {amount}, 0); " +
                        $"INSERT INTO TBLBNKHESTRA (NETHESKODU, TARIH, BA, TUTAR) VALUES ('BNK01', '{day:yyyy-MM-dd} 00:00:00', 'A', {amount}); " +
                        $"INSERT INTO TBLKASA (KSMAS_KOD, IO, TUTAR, TARIH) VALUES ('01', 'G', {amount}, '{day:yyyy-MM-dd} 00:00:00')");
            // Adds to each baseline the moves whose day passes inRange. If today is both the 1st
            // and a Monday, both moves fall on today, and "toDay" expects 1110/410/1260.
            string Expected(int debt, int credit, int till, Func<DateTime, bool> inRange)
            {
                var sum = moves.Where(m => inRange(m.Day)).Sum(m => m.Amount);
                return $"{debt + sum}/{credit + sum}/{till + sum}";
            }

            // The culture is saved here and put back in finally, so that tr-TR does not leak into
            // later tests on the same thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR"); // day-first short dates, as CONVERT 103 expects
            try
            {
                async Task<string> Get(string range)
                {
                    // The service returns JSON text, which is read into ApproximateData before its
                    // three figures are joined with slashes.
                    var d = JsonConvert.DeserializeObject<ApproximateData>(await ProcessHelper.GetApproximateDataAsync(range));
                    return $"{d.Debt}/{d.CreditBalance}/{d.BankTitle}";
                }
                // The baselines differ only by the demo movements of 40 days ago. These lie before
                // the month's first day (at most 30 days back) and before Monday, so only All
                // counts them: 700 more debt, 500 more credit and 400 more in the till.
                Assert.Equal(Expected(1700, 800, 1550, day => true), await Get("All"));
                Assert.Equal(Expected(1000, 300, 1150, day => day == today), await Get("toDay"));
                Assert.Equal(Expected(1000, 300, 1150, day => day >= first), await Get("toMonth"));
                // The week starts on the Monday of the week that holds today, Sundays included.
                Assert.Equal(Expected(1000, 300, 1150, day => day >= monday), await Get("toWeek"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
