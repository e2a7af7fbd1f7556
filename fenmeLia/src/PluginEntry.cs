using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using fenmeLia.LogoApp;
using fenmeLia.Process;
using fenmeLia.Settings;
using welriDor.Common;
using welriDor.Common.ExternalTables;
using welriDor.Common.Models;

namespace fenmeLia
{
    /// <summary>
    /// The class the ERP host starts: it reads the settings, prepares ProcessHelper and opens
    /// the statement of the first account from the first of this month to today.
    /// </summary>
    public static class PluginEntry
    {
        public static Form Run(string netsisTrustedUpkey)
        {
            var settings = AppSettings.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(PluginEntry).Assembly.CodeBase).LocalPath), "fenmeLia.settings.json"));
            ProcessHelper.AppSettings = settings;
            ProcessHelper.Log = new Log(Path.Combine(Path.GetTempPath(), "welriDor", "fenmeLia.log"));
            ProcessHelper.VoucherTypeTable = new VoucherType(settings.DbInfo.Connection);
            ProcessHelper.EhoSettingsTable = new EhoSettings(settings.DbInfo.Connection);
            AppHelper.Instance().NetsisTrustedUpkey = netsisTrustedUpkey;

            var account = settings.Accounts.First();
            var request = new BankAccountTransactionRequest
            {
                StartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).ToString("yyyy-MM-dd"),
                EndDate = DateTime.Today.ToString("yyyy-MM-dd"),
                Iban = account.Iban,
                AccountId = account.AccountId,
                BankId = account.BankId,
                IdmToken = account.IdmToken,
                TenantId = account.TenantId
            };

            // The loading screen is the first window, so WinForms belongs to the host's thread;
            // the service calls run away from it.
            ProcessHelper.LoadingScreen.ShowScreen();
            var response = Task.Run(() => ProcessHelper.GetBankAccountTransactionsAsync(request)).GetAwaiter().GetResult();

            return new AccountSummary(request, response, account, settings.Accounts);
        }
    }
}
