using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using fenmeLia.Process;
using fenmeLia.Settings;
using PdfSharp.Pdf.IO;
using welriDor.Common;
using welriDor.Common.Models;
using welriDor.Common.Services.Ubai.Results;
using Xunit;

namespace fenmeLia.Tests
{
    /// <summary>
    /// The plug-in's calls to the cloud banking service, answered by the stand-in started by
    /// BankServer. ProcessHelper keeps its token in static fields, so each test starts from a
    /// fresh login.
    /// </summary>
    [Collection("ProcessHelper")]
    public class BankServiceTests : IClassFixture<BankServer>
    {
        public BankServiceTests(BankServer server)
        {
            // The plug-in's own settings file, pointed at the stand-in's port.
            ProcessHelper.AppSettings = AppSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fenmeLia.settings.json"));
            ProcessHelper.AppSettings.LoginSettings.Connection = server.BaseUrl;
            ProcessHelper.Log = new Log(Path.Combine(Path.GetTempPath(), "fenmeLia.Tests", "bankservice.log"));
            ProcessHelper.IsFirstAttempt = true;
            ProcessHelper.AccessToken = string.Empty;
        }

        private static AccountInformation Account(int i) => ProcessHelper.AppSettings.Accounts[i];

        // Filled as the window's GetDataButton_Click fills it.
        private static BankAccountTransactionRequest Request(DateTime start, DateTime end, AccountInformation account = null)
        {
            account = account ?? Account(0);
            return new BankAccountTransactionRequest
            {
                StartDate = start.ToString("yyyy-MM-dd"), EndDate = end.ToString("yyyy-MM-dd"),
                Iban = account.Iban, AccountId = account.AccountId, BankId = account.BankId,
                IdmToken = account.IdmToken, TenantId = account.TenantId
            };
        }

        [Fact]
        public async Task TokenIsFetchedOnceThenServedFromCache()
        {
            var first = await ProcessHelper.GetTokenAsync();
            Assert.False(string.IsNullOrEmpty(first));
            Assert.False(ProcessHelper.IsFirstAttempt);

            // A wrong secret now would get no token, so an equal answer comes from the cache.
            ProcessHelper.AppSettings.LoginSettings.LogoCcClientSecret = "wrong";
            Assert.Equal(first, await ProcessHelper.GetTokenAsync());
        }

        [Fact]
        public async Task WrongSecretGetsNoTokenAndTheNextCallTriesAgain()
        {
            ProcessHelper.AppSettings.LoginSettings.LogoCcClientSecret = "wrong";
            Assert.Equal(string.Empty, await ProcessHelper.GetTokenAsync());
            Assert.True(ProcessHelper.IsFirstAttempt);

            ProcessHelper.AppSettings.LoginSettings.LogoCcClientSecret = "demo-secret";
            Assert.NotEmpty(await ProcessHelper.GetTokenAsync());
        }

        [Fact]
        public async Task UserMatchAcceptsOnlyAnIssuedToken()
        {
            var ok = await ProcessHelper.VerifyUserAsync(await ProcessHelper.GetTokenAsync());
            Assert.True(ok.Success);

            var refused = await ProcessHelper.VerifyUserAsync("not-issued");
            Assert.False(refused.Success);
            Assert.False(string.IsNullOrEmpty(refused.Message));
        }

        [Fact]
        public async Task TransactionsOfARangeAreJustThatRangesRowsWithRunningBalances()
        {
            var today = DateTime.Today;
            var monthStart = new DateTime(today.Year, today.Month, 1);
            var month = await ProcessHelper.GetBankAccountTransactionsAsync(Request(monthStart, today));
            var all = await ProcessHelper.GetBankAccountTransactionsAsync(Request(today.AddMonths(-4), today));

            Assert.NotEmpty(month.Data);
            Assert.All(month.Data, x => Assert.InRange(x.Time.Date, monthStart, today));
            Assert.Equal(all.Data.Count(x => x.Time.Date >= monthStart), month.Data.Count);
            Assert.Contains(all.Data, x => x.Time < monthStart);

            // Money in is Credit and positive, money out Debit and negative; each balance is the
            // previous one plus the row's amount.
            Assert.All(all.Data, x => Assert.Equal(x.Amount < 0 ? "Debit" : "Credit", x.Type));
            for (var i = 1; i < all.Data.Count; i++)
                Assert.Equal(all.Data[i - 1].NetBalance + all.Data[i].Amount, all.Data[i].NetBalance, 2);

            var oneDay = await ProcessHelper.GetBankAccountTransactionsAsync(Request(today, today));
            Assert.All(oneDay.Data, x => Assert.Equal(today, x.Time.Date));
        }

        [Fact]
        public async Task TransactionsCoverEveryVoucherTypeOnBothSidesInTlAndUsd()
        {
            var rows = new List<BankAccountTransaction>();
            foreach (var account in ProcessHelper.AppSettings.Accounts)
                rows.AddRange((await ProcessHelper.GetBankAccountTransactionsAsync(Request(DateTime.Today.AddMonths(-4), DateTime.Today, account))).Data);
            Assert.Contains(rows, x => x.CurrencyCode == "TRY");
            Assert.Contains(rows, x => x.CurrencyCode == "USD");
            for (var type = 1; type <= 8; type++)
                foreach (var side in new[] { "Credit", "Debit" })
                    Assert.Contains(rows, x => (int)x.TransactionVoucherType == type && x.Type == side);
        }

        [Fact]
        public async Task UnknownAccountOrUnissuedTokenGivesNull()
        {
            var unknown = Request(DateTime.Today.AddDays(-7), DateTime.Today);
            unknown.Iban = "TR000000000000000000000000";
            Assert.Null(await ProcessHelper.GetBankAccountTransactionsAsync(unknown));
            // The account exists, but under another bank id.
            var otherBank = Request(DateTime.Today.AddDays(-7), DateTime.Today);
            otherBank.BankId = Account(1).BankId;
            Assert.Null(await ProcessHelper.GetBankAccountTransactionsAsync(otherBank));

            ProcessHelper.IsFirstAttempt = false;
            ProcessHelper.AccessToken = "not-issued";
            Assert.Null(await ProcessHelper.GetBankAccountTransactionsAsync(Request(DateTime.Today.AddDays(-7), DateTime.Today)));
        }

        [Fact]
        public async Task FirmSettingsHaveASlipSettingPerVoucherTypeForAnIssuedTokenOnly()
        {
            ProcessHelper.AccessToken = "not-issued";
            Assert.Empty((await ProcessHelper.GetFirmSettingsFromLogoCcAsync()).SlipSettings);

            ProcessHelper.AccessToken = string.Empty;
            await ProcessHelper.GetTokenAsync();
            var settings = await ProcessHelper.GetFirmSettingsFromLogoCcAsync();

            Assert.Equal(Enumerable.Range(1, 8), settings.SlipSettings.Select(s => s.TransactionVoucherType).OrderBy(t => t));
            Assert.Equal("780.01.001", settings.SlipSettings.Single(s => s.TransactionVoucherType == 3).AccountingCode);
            Assert.Equal("KK01", settings.SlipSettings.Single(s => s.TransactionVoucherType == 6).CreditCardNo);
            Assert.Equal("01", settings.SlipSettings.Single(s => s.TransactionVoucherType == 8).SafeDepositCard);
            Assert.All(settings.SlipSettings, s => Assert.False(string.IsNullOrEmpty(s.ReceiptSerialNo)));
        }

        [Fact]
        public async Task LicenceServerRefuses()
        {
            await ProcessHelper.GetTokenAsync();
            Assert.Null(await ProcessHelper.GetLicenseEndDateFromLogoCcAsync());
        }

        [Fact]
        public void ExchangeRateOfADayWithoutRatesIsTheLatestEarlierOne()
        {
            var rate = ProcessHelper.GetExchangeRateFromTCMB("USD", DateTime.Now);
            Assert.InRange(rate, 1, 1000);
            Assert.NotEqual(rate, ProcessHelper.GetExchangeRateFromTCMB("EUR", DateTime.Now));

            // TCMB publishes nothing at weekends: Saturday and Sunday take Friday's rate.
            var saturday = DateTime.Today.AddDays(-7);
            while (saturday.DayOfWeek != DayOfWeek.Saturday) saturday = saturday.AddDays(1);
            var friday = ProcessHelper.GetExchangeRateFromTCMB("EUR", saturday.AddDays(-1));
            Assert.Equal(friday, ProcessHelper.GetExchangeRateFromTCMB("EUR", saturday));
            Assert.Equal(friday, ProcessHelper.GetExchangeRateFromTCMB("EUR", saturday.AddDays(1).AddHours(23)));
        }

        [Fact]
        public void ExchangeRateThrowsForACurrencyOrDayWithoutRates()
        {
            Assert.ThrowsAny<Exception>(() => ProcessHelper.GetExchangeRateFromTCMB("XYZ", DateTime.Now));
            Assert.ThrowsAny<Exception>(() => ProcessHelper.GetExchangeRateFromTCMB("USD", DateTime.Today.AddYears(-5)));
        }

        [Fact]
        public async Task ReceiptPdfsShowTheTransaction()
        {
            var rows = (await ProcessHelper.GetBankAccountTransactionsAsync(Request(DateTime.Today.AddMonths(-4), DateTime.Today))).Data;
            var plain = rows.First(x => string.IsNullOrEmpty(x.ChequePnoteNumber) && x.Description.All(c => c < 128));
            var cheque = rows.First(x => !string.IsNullOrEmpty(x.ChequePnoteNumber));

            var receipt = ProcessHelper.GetTransactionDocumentPdf(PdfRequest(plain.Id));
            Assert.Null(receipt.Message);
            var pdf = Assert.Single(receipt.Data.ByteData);
            Assert.Equal(1, PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import).PageCount);
            var text = Encoding.ASCII.GetString(pdf);
            Assert.Contains(plain.Time.ToString("dd.MM.yyyy"), text);
            Assert.Contains(plain.Description, text);
            Assert.Contains(plain.Amount.ToString("N2", CultureInfo.GetCultureInfo("tr-TR")), text);

            // A cheque or bill row comes with the receipt of the paper as a second PDF.
            var pdfs = ProcessHelper.GetTransactionDocumentPdf(PdfRequest(cheque.Id)).Data.ByteData;
            Assert.Equal(2, pdfs.Length);
            Assert.Contains(cheque.ChequePnoteNumber, Encoding.ASCII.GetString(pdfs[1]));

            Assert.NotNull(ProcessHelper.GetTransactionDocumentPdf(PdfRequest("NO-SUCH-ID")).Message);
        }

        private static TransactionDocumentPdfRequest PdfRequest(string documentNumber) =>
            new TransactionDocumentPdfRequest { AccountId = Account(0).AccountId, BankId = Account(0).BankId, DocumentNumber = documentNumber };
    }
}
