// Stands in for the maker's cloud banking service: the accounts, transactions, TCMB rates and firm
// slip settings it serves, read from Data/*.json. Dates in the files are days before the start day,
// so the data always covers this month and the months before it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BankService
{
    public class Account
    {
        public string AccountId { get; set; }
        public string BankId { get; set; }
        public string BankName { get; set; }
        public string Iban { get; set; }
        public string AccountNumber { get; set; }
        public string Currency { get; set; }
        public decimal OpeningBalance { get; set; }
        public List<Txn> Transactions { get; set; } = new List<Txn>();
    }

    public class Txn
    {
        public string Id { get; set; }
        public int DaysAgo { get; set; }
        public string At { get; set; }
        public string TransactionType { get; set; }
        public int VoucherType { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public string OppositeIban { get; set; }
        public string OppositeAccountNumber { get; set; }
        public string OppositeBankCode { get; set; }
        public string OppositeBranchCode { get; set; }
        public string ChequePnoteNumber { get; set; }
        public string DocumentNumber { get; set; }

        public DateTime Time;
        public decimal Balance;

        // Money into the account is positive ("Credit"), money out negative ("Debit").
        public string Type => Amount < 0 ? "Debit" : "Credit";

        public object ToJson(Account account) => new
        {
            Id,
            Time,
            Type,
            TransactionType,
            TransactionVoucherType = VoucherType,
            Description,
            Amount,
            NetBalance = Balance,
            CurrencyCode = account.Currency,
            DocumetNumber = DocumentNumber,
            OppositeIban,
            OppositeAccountNumber,
            OppositeBankCode,
            OppositeBranchCode,
            ChequePnoteNumber
        };
    }

    public class BankData
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public List<Account> Accounts;
        public string FirmSettingsJson;
        // Rates by currency code, each list ordered by day.
        Dictionary<string, List<(DateTime Day, decimal Rate)>> rates = new Dictionary<string, List<(DateTime, decimal)>>();

        public static BankData Load(string dir, DateTime today)
        {
            today = DateTime.SpecifyKind(today.Date, DateTimeKind.Unspecified);
            var data = new BankData();
            var accounts = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "accounts.json")))["Accounts"];
            data.Accounts = accounts.Deserialize<List<Account>>(Options);
            foreach (var a in data.Accounts)
            {
                foreach (var t in a.Transactions)
                    t.Time = today.AddDays(-t.DaysAgo).Add(TimeSpan.Parse(t.At ?? "12:00"));
                // The balance after each row runs from the opening balance in time order.
                a.Transactions = a.Transactions.OrderBy(t => t.Time).ToList();
                var balance = a.OpeningBalance;
                foreach (var t in a.Transactions)
                    t.Balance = balance += t.Amount;
            }

            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "firm-settings.json"))).AsObject();
            settings.Remove("_comment");
            data.FirmSettingsJson = settings.ToJsonString();

            foreach (JsonObject row in JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "rates.json")))["Rates"].AsArray())
            {
                var day = today.AddDays(-(int)row["DaysAgo"]);
                // TCMB publishes no rates at weekends; those days take Friday's rate.
                if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday) continue;
                foreach (var p in row.Where(p => p.Key != "DaysAgo"))
                {
                    if (!data.rates.TryGetValue(p.Key, out var list)) data.rates[p.Key] = list = new List<(DateTime, decimal)>();
                    list.Add((day, (decimal)p.Value));
                }
            }
            foreach (var list in data.rates.Values) list.Sort((x, y) => x.Day.CompareTo(y.Day));
            return data;
        }

        static bool Same(string a, string b) =>
            string.Equals(a?.Replace(" ", ""), b?.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);

        // Every part the request names must fit; at least the IBAN or the account id must be named.
        public Account FindAccount(string iban, string accountId, string bankId)
        {
            if (iban == null && accountId == null) return null;
            return Accounts.FirstOrDefault(a =>
                (iban == null || Same(a.Iban, iban)) &&
                (accountId == null || a.AccountId == accountId) &&
                (bankId == null || a.BankId == bankId));
        }

        public (Account, Txn) FindTransaction(string id, string accountId)
        {
            foreach (var a in Accounts.Where(a => accountId == null || a.AccountId == accountId))
            {
                var t = a.Transactions.FirstOrDefault(x => x.Id == id);
                if (t != null) return (a, t);
            }
            return (null, null);
        }

        // The rate of the day, or of the latest earlier day that has one; null when none.
        public decimal? Rate(string currency, DateTime day)
        {
            if (currency == null || !rates.TryGetValue(currency.ToUpperInvariant(), out var list)) return null;
            var found = list.LastOrDefault(r => r.Day <= day.Date);
            return found.Day == default ? (decimal?)null : found.Rate;
        }
    }
}
