using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using fenmeLia.Process;
using fenmeLia.Settings;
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
            // Only the service address is changed; the accounts and every other login value come
            // from the loaded file.
            ProcessHelper.AppSettings.LoginSettings.Connection = server.BaseUrl;
            ProcessHelper.Log = new Log(Path.Combine(Path.GetTempPath(), "fenmeLia.Tests", "bankservice.log"));
            // Raising IsFirstAttempt and emptying the token make the first GetTokenAsync in a test
            // go to the server, instead of returning a token left by an earlier test.
            ProcessHelper.IsFirstAttempt = true;
            ProcessHelper.AccessToken = string.Empty;
        }

        /// <summary>
        /// Accounts[0] throws when the settings file lists no account; every request and document
        /// below uses this first account.
        /// </summary>
        private static AccountInformation Account => ProcessHelper.AppSettings.Accounts[0];

        // The last week of the first account, filled as the window's GetDataButton_Click fills it.
        private static BankAccountTransactionRequest Request() => new BankAccountTransactionRequest
        {
            StartDate = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"), EndDate = DateTime.Today.ToString("yyyy-MM-dd"),
            Iban = Account.Iban, AccountId = Account.AccountId, BankId = Account.BankId,
            IdmToken = Account.IdmToken, TenantId = Account.TenantId
        };

        [Fact]
        public async Task TokenIsFetchedOnceThenServedFromCache()
        {
            var first = await ProcessHelper.GetTokenAsync();
            Assert.False(string.IsNullOrEmpty(first));
            // The test expects a successful login to clear IsFirstAttempt, and the cache check
            // below depends on that.
            Assert.False(ProcessHelper.IsFirstAttempt);

            // A wrong secret now would get no token, so an equal answer comes from the cache.
            ProcessHelper.AppSettings.LoginSettings.LogoCcClientSecret = "wrong";
            Assert.Equal(first, await ProcessHelper.GetTokenAsync());
        }

        [Fact]
        public async Task WrongSecretGetsNoTokenAndTheNextCallTriesAgain()
        {
            ProcessHelper.AppSettings.LoginSettings.LogoCcClientSecret = "wrong";
            // A refused login gives an empty string, not null, and leaves IsFirstAttempt set, so
            // the next call logs in again rather than reusing an empty token.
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

            // A string the server never handed out must be refused, and the result must also carry
            // a message, not only a false Success.
            var refused = await ProcessHelper.VerifyUserAsync("not-issued");
            Assert.False(refused.Success);
            Assert.False(string.IsNullOrEmpty(refused.Message));
        }

        [Fact]
        public async Task UnknownAccountOrUnissuedTokenGivesNull()
        {
            var unknown = Request();
            unknown.Iban = "TR000000000000000000000000";
            Assert.Null(await ProcessHelper.GetBankAccountTransactionsAsync(unknown));

            // Clearing IsFirstAttempt and setting a made-up AccessToken makes the request carry a
            // token the server never issued, which also ends in null.
            ProcessHelper.IsFirstAttempt = false;
            ProcessHelper.AccessToken = "not-issued";
            Assert.Null(await ProcessHelper.GetBankAccountTransactionsAsync(Request()));
        }

        [Fact]
        public async Task FirmSettingsHaveASlipSettingPerVoucherTypeForAnIssuedTokenOnly()
        {
            ProcessHelper.AccessToken = "not-issued";
            // With an unissued token the settings still come back, but with an empty SlipSettings
            // list rather than null.
            Assert.Empty((await ProcessHelper.GetFirmSettingsFromLogoCcAsync()).SlipSettings);

            ProcessHelper.AccessToken = string.Empty;
            await ProcessHelper.GetTokenAsync();
            var settings = await ProcessHelper.GetFirmSettingsFromLogoCcAsync();

            // Comparing the sorted types with the range 1 to 8 proves there are exactly eight slip
            // settings, one for each voucher type, with no gap or repeat; that is also why Single
            // can find each type checked below.
            Assert.Equal(Enumerable.Range(1, 8), settings.SlipSettings.Select(s => s.TransactionVoucherType).OrderBy(t => t));
            Assert.Equal("780.01.001", settings.SlipSettings.Single(s => s.TransactionVoucherType == 3).AccountingCode);
            Assert.Equal("KK01", settings.SlipSettings.Single(s => s.TransactionVoucherType == 6).CreditCardNo);
            Assert.Equal("01", settings.SlipSettings.Single(s => s.TransactionVoucherType == 8).SafeDepositCard);
            // Every voucher type, whatever else it carries, must have a receipt serial number.
            Assert.All(settings.SlipSettings, s => Assert.False(string.IsNullOrEmpty(s.ReceiptSerialNo)));
        }

        [Fact]
        public async Task LicenceServerRefuses()
        {
            await ProcessHelper.GetTokenAsync();
            // Even with a valid token in place, the licence call is expected to give null.
            Assert.Null(await ProcessHelper.GetLicenseEndDateFromLogoCcAsync());
        }

        [Fact]
        public void ExchangeRateThrowsForACurrencyWithoutRates()
        {
            // ThrowsAny accepts any exception type, so the test holds whatever
            // GetExchangeRateFromTCMB throws for a code that has no rates.
            Assert.ThrowsAny<Exception>(() => ProcessHelper.GetExchangeRateFromTCMB("XYZ", DateTime.Now));
        }

        [Fact]
        public void ReceiptOfNoSuchDocumentComesWithAMessage()
        {
            var request = new TransactionDocumentPdfRequest { AccountId = Account.AccountId, BankId = Account.BankId, DocumentNumber = "NO-SUCH-ID" };
            // A document number the service does not know gives a result with its Message set, not
            // an exception.
            Assert.NotNull(ProcessHelper.GetTransactionDocumentPdf(request).Message);
        }
    }
}
