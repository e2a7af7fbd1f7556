/*
 * Links a bank-transaction service to an ERP database. It fetches a token and bank movements over
 * HTTP, resolves ERP bank, customer and cheque codes with SqlClient queries, and posts movements
 * as ERP vouchers through NetOpenX COM objects. The posting methods stamp the bank service
 * UniqueId on the created movement in TBLBNKHESTRA.YEDEK15; cheques and bills are recorded in a
 * voucher-number map instead. The ByUniqueId readers later find the posted voucher through that
 * same key. Every NetOpenX operation opens its own Kernel and company session and releases the COM
 * objects in a finally block, while the HTTP client, AccessToken and the description caches are
 * shared static state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using welriDor.Common;
using welriDor.Common.ExternalTables;
using welriDor.Common.Models;
using welriDor.Common.Models.Enums;
using welriDor.Common.Services.Ubai.Results;
using welriDor.Common.Utility;

using fenmeLia.LogoApp;
using fenmeLia.LogoApp.Models;
using fenmeLia.Models;
using fenmeLia.Process;
using fenmeLia.Settings;

using Microsoft.CSharp;
using NAF.Dialog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NetOpenX50;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
namespace fenmeLia.Process
{
    /// <summary>
    /// Static helpers shared by the forms: calls to the banking service, ERP reads through
    /// SqlClient, and voucher posting through NetOpenX. All state is static, and AppSettings, Log,
    /// VoucherTypeTable and FirmSettings must be assigned before the methods that read them.
    /// </summary>
    public class ProcessHelper
    {
        /// <summary>
        /// Supplies every connection detail. DbInfo.Connection opens each SqlConnection, DbInfo and
        /// FirmInfo log the NetOpenX sessions in, LoginSettings.Connection is the base of every
        /// service URL, and FirmInfo.Branch is inlined into the branch filters. No method here
        /// checks it for null, so reading any of these before assignment throws
        /// NullReferenceException.
        /// </summary>
        public static AppSettings AppSettings;
        /// <summary>
        /// Every method writes a call entry and any caught exception through Log.Write. A null Log
        /// therefore makes even the error paths throw from inside their catch blocks.
        /// </summary>
        public static Log Log;
        /// <summary>
        /// Used only by GetFicheNoByUniqueIdAsync and GetDescriptionByUniqueIdAsync. Both await
        /// GetVoucherTypeAsync before their try blocks, so a failure there is not caught by them.
        /// </summary>
        public static welriDor.Common.ExternalTables.VoucherType VoucherTypeTable;
        public static Dashboard Dashboard;
        public static welriDor.Common.ExternalTables.EhoSettings EhoSettingsTable;
        /// <summary>
        /// Filled by SetBnkHesSabits, SetCariSabits and SetCheckBills. The description matchers
        /// read them and find nothing while they are null.
        /// </summary>
        private static List<BnkHesSabitDetail> BnkHesSabits;
        /// <summary>
        /// One entry per customer and bank-row combination, built by SetCariSabits and searched
        /// only by GetErpCustomerCodeFromErpByDescription.
        /// </summary>
        private static List<CariSabitDetail> CariSabits;
        /// <summary>
        /// Cheques and bills from the four tables, each tagged by SetCheckBills with its
        /// TCekSenType and SC_YERI. GetErpChecksByDescription filters on both tags.
        /// </summary>
        private static List<CheckBillModel> CheckBills;
        /// <summary>
        /// Posting methods read SlipSettings without a null check whenever they fall back to the
        /// bank description, so this must be assigned before posting.
        /// GetFirmSettingsFromLogoCcAsync returns a value for it but does not assign it.
        /// </summary>
        public static FirmSettings FirmSettings;
        /// <summary>
        /// Set by GetTokenAsync. GetFirmSettingsFromLogoCcAsync and
        /// GetLicenseEndDateFromLogoCcAsync send it as is without fetching it.
        /// </summary>
        public static string AccessToken = string.Empty;
        /// <summary>
        /// GetTokenAsync sets it to false only after AccessToken holds a new token. No method in
        /// this class sets it back, so the first token obtained is reused by every later call in
        /// the process.
        /// </summary>
        public static bool IsFirstAttempt = true;
        /// <summary>
        /// One HttpClient for the whole process, reused so connections are shared instead of opened
        /// per call.
        /// </summary>
        public static readonly HttpClient client = new HttpClient();
        public static readonly LoadingScreen LoadingScreen = fenmeLia.LoadingScreen.Instance;
        /// <summary>
        /// GetTokenAsync and VerifyUserAsync use this to show the connection error. Other failures
        /// in this class go only to the log.
        /// </summary>
        public static readonly NotificationScreen NotificationScreen = fenmeLia.NotificationScreen.Instance;

        /// <summary>
        /// Posts grant_type=client_credentials with the configured client id and secret in a Basic
        /// header, plus firm identity headers, and returns the token string.
        /// GetBankAccountTransactionsAsync awaits it for each request and GetTransactionDocumentPdf
        /// blocks on it. After the first success both get the cached value with no network call.
        /// </summary>
        public static async Task<string> GetTokenAsync()
        {
            // SecurityProtocol is process-wide, so this also applies to every other connection the
            // process opens afterwards.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Log.Write("Method çağrıldı.", LogStatus.Default);
            // The token is fetched once and then served from AccessToken. A failed attempt leaves
            // IsFirstAttempt true so the next call retries. It returns the current AccessToken,
            // which is empty until the first success.
            if (IsFirstAttempt)
            {
                // The try also covers reading the settings, so missing login settings end in the
                // notification rather than in an exception to the caller.
                try
                {
                    var logoCcClientId = AppSettings.LoginSettings.LogoCcClientId;
                    var logoCcClientSecret = AppSettings.LoginSettings.LogoCcClientSecret;

                    // The grant type is the only form field. The client id and secret travel in
                    // the Basic Authorization header built below, as base64 of the ASCII text
                    // "id:secret".
                    var requestBody = "grant_type=client_credentials";

                    // ErpUserName uses FirmInfo.Username and falls back to UserInfo.Name only when
                    // that is null, not when it is empty. AppVersion is the executing assembly's
                    // file version, read again on every request.
                    var httpRequestMessage = new HttpRequestMessage
                    {
                        Content = new StringContent(requestBody, Encoding.UTF8,
                                                    "application/x-www-form-urlencoded"),
                        RequestUri = new Uri(AppSettings.LoginSettings.Connection + "/Token"),
                        Method = HttpMethod.Post,
                        Headers =
                        {
                            { "ErpIdentityNumber", AppSettings.FirmInfo.VknTckn },
                            { "ErpUserName", AppSettings.FirmInfo.Username ?? AppSettings.UserInfo.Name },
                            { "ErpType", "Netsis?" },
                            { "AppVersion", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion },
                            { HttpRequestHeader.Authorization.ToString(), "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes($"{logoCcClientId}:{logoCcClientSecret}")) },
                            { HttpRequestHeader.Accept.ToString(), "application/json" },
                            { HttpRequestHeader.ContentType.ToString(), "application/x-www-form-urlencoded" }
                        }
                    };

                    // The credential is logged only as "Basic ***".
                    Log.Write(
                        $"Request\n{{\n  \"RequestBody\": \"{requestBody}\",\n  " + $"\"RequestUri\": \"{httpRequestMessage.RequestUri}\",\n  \"Method\": \"{httpRequestMessage.Method.Method}\",\n  " + $"\"ErpIdentityNumber\": \"{AppSettings.FirmInfo.VknTckn}\",\n  \"ErpUserName\": \"{AppSettings.UserInfo.Name}\",\n  \"ErpType\": \"Netsis?\",\n  \"AppVersion\": \"{FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion}\",\n  " + $"\"Authorization\": \"Basic ***\",\n  \"Accept\": \"application/json\",\n  \"ContentType\": \"application/x-www-form-urlencoded\"\n}}",
                        LogStatus.Default);
                    // The HTTP status is not checked. An error response is parsed like any other
                    // body, and it ends in the catch only if it is not a JSON object or lacks
                    // access_token.
                    var response = await client.SendAsync(httpRequestMessage).ConfigureAwait(false);

                    // Untyped deserialization yields a JToken. Only a JSON object passes the
                    // JObject cast below: another shape throws InvalidCastException, and a literal
                    // null gives a null JObject whose indexer then throws.
                    var result = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    // MaskAccessToken hands back a masked copy for the log, so result still holds
                    // the real token for the read below.
                    Log.Write($"Response: {MaskAccessToken(result)}", LogStatus.Default);

                    var responseJson = (JObject)result;
                    // A response without access_token throws here, and the catch keeps
                    // IsFirstAttempt true.
                    AccessToken = responseJson["access_token"].Value<string>();
                    IsFirstAttempt = false;
                }
                catch (Exception ex)
                {
                    // The failure is not rethrown. The caller gets the current AccessToken back
                    // and must handle an empty string itself.
                    NotificationScreen.ShowScreen(
                        "Sunucu bağlantısı gerçekleştirilemedi. Lütfen daha sonra tekrar deneyiniz.",
                        MessageBoxIcon.Error);
                    Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                }
            }

            return AccessToken;
        }

        /// <summary>
        /// Posts the given token with license, version, group and firm details to
        /// api/auth/UserMatch and deserializes the answer into Result. The token goes in both the
        /// body and the Bearer header. Unlike GetTokenAsync, this method neither reads nor changes
        /// AccessToken.
        /// </summary>
        public static async Task<Result> VerifyUserAsync(string token)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Log.Write("Method çağrıldı.", LogStatus.Default);
            Result resultModel = null;

            // The base URL is joined by plain concatenation, so it must end with a slash for this
            // relative path to form a valid address.
            var postUrl = AppSettings.LoginSettings.Connection + "api/auth/UserMatch";

            // The body mixes license, version and firm identity fields. GroupName falls back to a
            // fixed value when AppHelper has no config or the config has no group, and an empty
            // phone number is sent as a fixed run of zeros. Formatting.Indented keeps the logged
            // copy readable.
            var postData = JsonConvert.SerializeObject(new
            {
                TokenId = token,
                LisansNo = AppSettings.NetsisLicenseValue,
                ERP = "3",
                AppVersion = AppSettings.FirmInfo.AppVersion,
                DllVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion,
                GroupName = LogoApp.AppHelper.Instance().GetAppSettingConfig()?.group ?? "NETSIS",
                IdentificationNumber = AppSettings.FirmInfo.VknTckn,
                CompanyId = AppSettings.FirmInfo.Id,
                CompanyName = AppSettings.FirmInfo.Title,
                CompanyErpNickname = AppSettings.FirmInfo.FirmName,
                CompanyEMail = AppSettings.UserInfo.Email,
                CompanyPhoneNumber = string.IsNullOrEmpty(AppSettings.FirmInfo.PhoneNumber) ? "00000000000" : AppSettings.FirmInfo.PhoneNumber,
                FullName = AppSettings.UserInfo.FullName,
                Url = string.Empty
            }, Formatting.Indented);

            // String.Replace throws on an empty search value, hence the guard before masking the
            // token.
            Log.Write("Request\n" + (string.IsNullOrEmpty(token) ? postData : postData.Replace(token, "***")), LogStatus.Default);

            // The Bearer header repeats the token that the body already carries as TokenId.
            var httpRequestMessage = new HttpRequestMessage
            {
                Content = new StringContent(postData, Encoding.UTF8, "application/json"),
                RequestUri = new Uri(postUrl),
                Method = HttpMethod.Post,
                Headers = { { "Authorization", "Bearer " + token } }
            };
            try
            {
                // The status code is ignored here too; whatever body arrives goes to the
                // deserializer.
                var response = await client.SendAsync(httpRequestMessage).ConfigureAwait(false);

                var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // resultModel stays null on connection or parse failure, and callers must check
                // for that.
                resultModel = JsonConvert.DeserializeObject<Result>(result);
                // An empty body deserializes to null, so reading Success throws. The catch then
                // shows the notification and the method returns null, the same as for a connection
                // failure.
                Log.Write(
                    $"Response\n{{\n  \"Success\": \"{resultModel.Success}\",\n  \"Message\": \"{resultModel.Message}\",\n  \"ErrorScope\": \"{resultModel.ErrorScope}\"\n}}",
                    LogStatus.Default);
            }
            catch (Exception ex)
            {
                NotificationScreen.ShowScreen(
                    "Sunucu bağlantısı gerçekleştirilemedi. Lütfen daha sonra tekrar deneyiniz.",
                    MessageBoxIcon.Error);
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return resultModel;
        }

        /// <summary>
        /// Posts the serialized request to api/bank/Transactions with a bearer token plus the
        /// request's IdmToken and TenantId headers. It parses the answer into
        /// BankAccountTransactionResponse and only logs failures, without showing the notification
        /// screen.
        /// </summary>
        public static async Task<BankAccountTransactionResponse> GetBankAccountTransactionsAsync(
            BankAccountTransactionRequest requestModel)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            BankAccountTransactionResponse resultModel = null;

            // The request is serialized once and sent as is. The Request log line parses this same
            // string again only to print it as formatted JSON.
            var requestBody = JsonConvert.SerializeObject(requestModel);
            // Joined to the base URL the same way as in VerifyUserAsync, so the base needs a
            // trailing slash.
            var postUrl = AppSettings.LoginSettings.Connection + "api/bank/Transactions";
            // GetTokenAsync is awaited while the request is built. If it has no token, the header
            // becomes "Bearer " with nothing after it.
            var httpRequestMessage = new HttpRequestMessage
            {
                Content = new StringContent(requestBody, Encoding.UTF8, "application/json"),
                RequestUri = new Uri(postUrl),
                Method = HttpMethod.Post,
                Headers =
                {
                    { "Authorization", "Bearer " + await GetTokenAsync() },
                    { "IdmToken", requestModel.IdmToken },
                    { "TenantId", requestModel.TenantId }
                }
            };

            Log.Write($"Request: {JsonConvert.DeserializeObject(requestBody)}", LogStatus.Default);
            try
            {
                // This await and the next run without ConfigureAwait(false). When a
                // synchronization context exists, the continuation resumes on it, unlike in
                // VerifyUserAsync.
                var response = await client.SendAsync(httpRequestMessage);
                var result = await response.Content
                                                   .ReadAsStringAsync();
                Log.Write($"Response: {result}", LogStatus.Default);
                // Parsed after logging, so the raw text reaches the log even when deserialization
                // fails and the catch leaves resultModel null.
                resultModel = JsonConvert.DeserializeObject<BankAccountTransactionResponse>(result);
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            // Null covers three cases: transport or parse failure, ExceptionMessage set, or
            // IsError set.
            return resultModel == null || resultModel.ExceptionMessage != null || resultModel.IsError ? null : resultModel;
        }

        /// <summary>
        /// Reports whether TBLBNKHESSABIT has a row with this IBAN that passes the account filter
        /// in the given currency. Unlike ControlAccountNoAsync, database errors are not caught and
        /// reach the caller.
        /// </summary>
        public static async Task<bool> ControlIbanAsync(string iban, string currency)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var retVal = false;

            // First throws for a currency not in NetsisCurrencyTypes. This happens outside any
            // try, so the exception reaches the caller.
            var erpCurrency = Constant.NetsisCurrencyTypes.First(c => c.Value == currency)
                                      .Key;

            // ExecuteScalarAsync reads only the first column of the first row, so the second
            // column is never used. The result only signals whether a row came back.
            var query = "SELECT TOP 1 IBANNO, DOVIZTIPI FROM TBLBNKHESSABIT ";

            // Local currency matches DOVIZTIPI = 0 directly. Other currencies join NETSIS..KUR to
            // turn the account's DOVIZTIPI (KUR.SIRA) into the NETSISSIRA key. erpCurrency is
            // bound in both cases, but only the join form uses it.
            if (currency == "TL" || currency == "TRY")
            {
                // Only accounts with KILIT other than 'E', DURUM 0 and HESAPTIPI 0, 7 or 14 count.
                // The bank matchers below use the same filter.
                query +=
                    "WHERE KILIT <> 'E' AND DURUM=0 AND IBANNO = @iban AND DOVIZTIPI = 0 AND HESAPTIPI IN(0,7,14)";
            }
            else
            {
                // The alias B follows the table name directly and relies on the trailing space in
                // the base query. Every column is then prefixed with B. so it stays unambiguous
                // next to KUR.
                query +=
                    "B INNER JOIN NETSIS..KUR K ON B.DOVIZTIPI=K.SIRA WHERE B.KILIT <> 'E' AND B.DURUM=0 AND B.IBANNO = @iban AND K.NETSISSIRA = @erpCurrency AND B.HESAPTIPI IN(0,7,14)";
            }

            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                // A newly constructed SqlConnection starts closed, so this test always leads to
                // OpenAsync. The same pattern repeats in every query method here.
                if (conn.State != ConnectionState.Open) await conn.OpenAsync();

                using (var comm = new SqlCommand(query, conn))
                {
                    // Bound exactly as passed, with no trimming, so surrounding spaces make the
                    // lookup fail.
                    comm.Parameters.AddWithValue("iban", iban);
                    comm.Parameters.AddWithValue("erpCurrency", erpCurrency);

                    var r = await comm.ExecuteScalarAsync();

                    // True as soon as one row exists.
                    retVal = r != null;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Runs the same check as ControlIbanAsync against the BANKAHESNO column. The currency
        /// lookup still sits before the try, so an unknown currency code throws to the caller even
        /// though database errors do not.
        /// </summary>
        public static async Task<bool> ControlAccountNoAsync(string accountNo, string currency)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var retVal = false;

            var erpCurrency = Constant.NetsisCurrencyTypes.First(c => c.Value == currency)
                                      .Key;

            var query = "SELECT TOP 1 BANKAHESNO, DOVIZTIPI FROM TBLBNKHESSABIT ";
            if (currency == "TL" || currency == "TRY")
            {
                query +=
                    "WHERE KILIT <> 'E' AND DURUM=0 AND BANKAHESNO = @accountNo AND DOVIZTIPI = 0 AND HESAPTIPI IN(0,7,14)";
            }
            else
            {
                query +=
                    "B INNER JOIN NETSIS..KUR K ON B.DOVIZTIPI=K.SIRA WHERE B.KILIT <> 'E' AND B.DURUM=0 AND B.BANKAHESNO = @accountNo AND K.NETSISSIRA = @erpCurrency AND B.HESAPTIPI IN(0,7,14)";
            }

            // Database errors are logged and reported as false.
            try
            {
                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) await conn.OpenAsync();

                    using (var comm = new SqlCommand(query, conn))
                    {
                        comm.Parameters.AddWithValue("accountNo", accountNo);
                        comm.Parameters.AddWithValue("erpCurrency", erpCurrency);

                        var r = await comm.ExecuteScalarAsync();

                        retVal = r != null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return retVal;
        }

        /// <summary>
        /// Resolves the ERP bank account code (NETHESKODU) of a counterparty. It first queries
        /// TBLBNKHESSABIT by IBAN or account number under the same account filter as
        /// ControlIbanAsync, then searches the description in the cached bank accounts.
        /// openNetHesCode is the movement's own account: the description match compares TCMB bank
        /// codes against it. Returns null when neither step finds a code.
        /// </summary>
        public static async Task<string> GetMatchedBankCodeByIbanOrAccountNoAsync(
            string ibanNo,
            string accountNo,
            string currency,
            string description,
            TransactionVoucherType voucherType,
            string openNetHesCode
            )
        {
            var code = string.Empty;
            // Both a lookup value and a currency are needed before any query is built. Otherwise
            // code stays empty and only the description match below can supply a result.
            if ((!string.IsNullOrEmpty(ibanNo) || !string.IsNullOrEmpty(accountNo)) &&
                !string.IsNullOrEmpty(currency))
            {
                var erpCurrency = Constant.NetsisCurrencyTypes.First(c => c.Value == currency)
                                          .Key;

                var query = "SELECT TOP 1 dbo.TRK(NETHESKODU) AS NETHESKODU FROM TBLBNKHESSABIT ";

                if (currency == "TL" || currency == "TRY")
                {
                    // Each branch ends with AND so the IBAN or account-number condition appended
                    // below completes the WHERE clause. The outer test guarantees that one of
                    // those conditions is appended.
                    query += "WHERE KILIT <> 'E' AND DURUM=0 AND DOVIZTIPI =0 AND HESAPTIPI IN(0,7,14) AND ";
                }
                else
                {
                    query +=
                        "B INNER JOIN NETSIS..KUR K ON B.DOVIZTIPI=K.SIRA WHERE B.KILIT <> 'E' AND B.DURUM=0 AND K.NETSISSIRA = @erpCurrency AND B.HESAPTIPI IN(0,7,14) AND ";
                }

                // IBAN takes precedence; the account number is used only when no IBAN is given.
                var ibanOrAccountNo = ibanNo;
                if (!string.IsNullOrEmpty(ibanNo))
                {
                    query += "IBANNO = @ibanOrAccountNo";
                }
                else if (!string.IsNullOrEmpty(accountNo))
                {
                    query += "BANKAHESNO = @ibanOrAccountNo";
                    ibanOrAccountNo = accountNo;
                }

                // A failed query is logged and leaves code empty, so the description match below
                // still runs.
                try
                {
                    using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                    {
                        // ConfigureAwait(false) lets the rest of the method continue on a pool
                        // thread instead of the caller's context.
                        if (conn.State != ConnectionState.Open) await conn.OpenAsync().ConfigureAwait(false);

                        using (var comm = new SqlCommand(query, conn))
                        {
                            // The value is trimmed before binding, so stored values must match
                            // without surrounding spaces.
                            comm.Parameters.AddWithValue("ibanOrAccountNo", ibanOrAccountNo?.Trim());
                            comm.Parameters.AddWithValue("erpCurrency", erpCurrency);

                            // TOP 1 returns at most one row, so the loop assigns code at most
                            // once.
                            var r = await comm.ExecuteReaderAsync().ConfigureAwait(false);
                            while (await r.ReadAsync().ConfigureAwait(false))
                            {
                                code = r["NETHESKODU"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                }
            }

            // The description match runs only for HavaleEft and Transfer. It also runs when the IBAN,
            // account number or currency was missing and no query ran.
            if (string.IsNullOrEmpty(code) &&
                (voucherType == TransactionVoucherType.HavaleEft || voucherType == TransactionVoucherType.Transfer))
            {
                code = GetErpBankCodeFromErpByDescription(description, voucherType, openNetHesCode);
            }

            // Null rather than empty when nothing matched.
            return code != string.Empty ? code : null;
        }

        /// <summary>
        /// Synchronous form of the IBAN or account-number query, with no description fallback.
        /// GetMatchedBankCodeByIbanOrAccountNo runs the identical query. When both values are
        /// given, a row matching either is accepted. Null means no match or a logged database
        /// error. The currency lookup before the try still throws for an unknown code.
        /// </summary>
        public static string GetMatchedNetHesCodeByIbanOrAccountNo(
            string ibanNo, string accountNo, string currency)
        {
            var code = string.Empty;
            if ((!string.IsNullOrEmpty(ibanNo) || !string.IsNullOrEmpty(accountNo)) &&
                !string.IsNullOrEmpty(currency))
            {
                var erpCurrency = Constant.NetsisCurrencyTypes.First(c => c.Value == currency)
                                          .Key;

                var query = "SELECT TOP 1 dbo.TRK(NETHESKODU) AS NETHESKODU FROM TBLBNKHESSABIT ";

                if (currency == "TL" || currency == "TRY")
                {
                    query += "WHERE KILIT <> 'E' AND DURUM=0 AND DOVIZTIPI =0 AND HESAPTIPI IN(0,7,14) AND ";
                }
                else
                {
                    query +=
                        "B INNER JOIN NETSIS..KUR K ON B.DOVIZTIPI=K.SIRA WHERE B.KILIT <> 'E' AND B.DURUM=0 AND K.NETSISSIRA = @erpCurrency AND B.HESAPTIPI IN(0,7,14) AND ";
                }

                // When both are given, either one may match.
                if (!string.IsNullOrEmpty(ibanNo) && !string.IsNullOrEmpty(accountNo))
                {
                    query += "(IBANNO = @ibanNo OR BANKAHESNO = @accountNo)";
                }
                else if (!string.IsNullOrEmpty(ibanNo))
                {
                    query += "IBANNO = @ibanNo";
                }
                else if (!string.IsNullOrEmpty(accountNo))
                {
                    query += " BANKAHESNO = @accountNo";
                }
                else
                {
                    return code;
                }

                try
                {
                    using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                    {
                        if (conn.State != ConnectionState.Open) conn.Open();

                        using (var comm = new SqlCommand(query, conn))
                        {
                            comm.Parameters.AddWithValue("erpCurrency", erpCurrency);
                            // Null values are replaced by DBNull so every parameter carries a
                            // value. A parameter that the chosen condition does not reference is
                            // simply unused by the statement.
                            comm.Parameters.AddWithValue("ibanNo", (object)ibanNo ?? DBNull.Value);
                            comm.Parameters.AddWithValue("accountNo", (object)accountNo ?? DBNull.Value);

                            var r = comm.ExecuteReader();
                            while (r.Read())
                            {
                                code = r["NETHESKODU"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                }
            }

            return code != string.Empty ? code : null;
        }

        /// <summary>
        /// Opens a NetOpenX company session for one query. The finally block releases the COM
        /// objects in reverse order of creation and frees the library before releasing the kernel.
        /// </summary>
        public static string GetPlasiyerCodeFromCurrentAccount(string erpCustomerCode)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);

            // The Kernel is created outside the try so finally can always free it. sirket and rs
            // start null because creating them may fail.
            var netsis = new Kernel();
            Sirket sirket = null;
            NetRS rs = null;
            try
            {
                // The trusted key is assigned before the session is opened, the same order every
                // NetOpenX method in this class follows.
                netsis.HashCode = fenmeLia.LogoApp.AppHelper.Instance()
                                               .GetNetsisTrustedUpkey();

                // Opens the company from DbInfo with the stored database credentials, logging in
                // as FirmInfo.Username with the SSO token in the configured branch. Every caller
                // in this class passes the final true flag the same way.
                sirket = netsis.yeniSirketWithToken(TVTTipi.vtMSSQL,
                                                    AppSettings.DbInfo.DatabaseName,
                                                    AppSettings.DbInfo.Username,
                                                    AppSettings.DbInfo.Password,
                                                    AppSettings.FirmInfo.Username,
                                                    "",
                                                    AppSettings.FirmInfo.SSOToken,
                                                    AppSettings.FirmInfo.Branch,
                                                    true);

                // The record set belongs to this session; here it is used only for reading.
                rs = netsis.yeniNetRS(sirket);

                var plasiyerCode = string.Empty;
                // NetRS.Ac takes SQL text only, so values are inlined through EscapeSql.
                var query = $"SELECT TOP 1 PLASIYER_KODU FROM CASABIT WHERE CARI_KOD = '{EscapeSql(erpCustomerCode)}'";
                rs.Ac(query);
                // Empty string when the customer has no row or on error.
                while (!rs.EOF)
                {
                    plasiyerCode = rs.FieldByName("PLASIYER_KODU")
                                     .AsString;
                    // SonrakiK moves to the next row; without it the loop would never reach EOF.
                    rs.SonrakiK();
                }

                return plasiyerCode;
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);

                // An error returns an empty string, the same value as a customer without a row, so
                // callers cannot tell the two apart.
                return string.Empty;
            }
            finally
            {
                if (rs != null && Marshal.IsComObject(rs)) Marshal.ReleaseComObject(rs);
                if (sirket != null && Marshal.IsComObject(sirket)) Marshal.ReleaseComObject(sirket);
                netsis.FreeNetsisLibrary();
                if (Marshal.IsComObject(netsis)) Marshal.ReleaseComObject(netsis);
            }
        }

        /// <summary>
        /// Uses the same query and result rules as GetMatchedNetHesCodeByIbanOrAccountNo. A row
        /// matching either the IBAN or the account number is accepted, the row read wins, and null
        /// means no match or a logged database error.
        /// </summary>
        public static string GetMatchedBankCodeByIbanOrAccountNo(
            string ibanNo, string accountNo, string currency)
        {
            var code = string.Empty;
            if ((!string.IsNullOrEmpty(ibanNo) || !string.IsNullOrEmpty(accountNo)) &&
                !string.IsNullOrEmpty(currency))
            {
                var erpCurrency = Constant.NetsisCurrencyTypes.First(c => c.Value == currency)
                                          .Key;

                var query = "SELECT TOP 1 dbo.TRK(NETHESKODU) AS NETHESKODU FROM TBLBNKHESSABIT ";

                if (currency == "TL" || currency == "TRY")
                {
                    query += "WHERE KILIT <> 'E' AND DURUM=0 AND DOVIZTIPI =0 AND HESAPTIPI IN(0,7,14) AND ";
                }
                else
                {
                    query +=
                        "B INNER JOIN NETSIS..KUR K ON B.DOVIZTIPI=K.SIRA WHERE B.KILIT <> 'E' AND B.DURUM=0 AND K.NETSISSIRA = @erpCurrency AND B.HESAPTIPI IN(0,7,14) AND ";
                }

                if (!string.IsNullOrEmpty(ibanNo) && !string.IsNullOrEmpty(accountNo))
                {
                    query += "(IBANNO = @ibanNo OR BANKAHESNO = @accountNo)";
                }
                else if (!string.IsNullOrEmpty(ibanNo))
                {
                    query += "IBANNO = @ibanNo";
                }
                else if (!string.IsNullOrEmpty(accountNo))
                {
                    query += " BANKAHESNO = @accountNo";
                }
                else
                {
                    return code;
                }

                try
                {
                    using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                    {
                        if (conn.State != ConnectionState.Open) conn.Open();

                        using (var comm = new SqlCommand(query, conn))
                        {
                            comm.Parameters.AddWithValue("erpCurrency", erpCurrency);
                            comm.Parameters.AddWithValue("ibanNo", (object)ibanNo ?? DBNull.Value);
                            comm.Parameters.AddWithValue("accountNo", (object)accountNo ?? DBNull.Value);

                            var r = comm.ExecuteReader();
                            while (r.Read())
                            {
                                code = r["NETHESKODU"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                }
            }

            return code != string.Empty ? code : null;
        }

        /// <summary>
        /// Finds the ERP customer code for a counterparty IBAN or account number in the customer
        /// bank records (TBLCABNKSABIT), preferring the IBAN. No currency or status filter applies.
        /// When that finds nothing and the voucher is HavaleEft, the cached customer list is
        /// searched by description. Returns null when no code is found.
        /// </summary>
        public static async Task<string> GetMatchedCustomerCodeByIbanOrAccountNoAsync(string ibanNo,
               string accountNo, string description, TransactionVoucherType voucherType)
        {
            var code = string.Empty;
            if (!string.IsNullOrEmpty(ibanNo) || !string.IsNullOrEmpty(accountNo))
            {
                // There is no currency, status or ORDER BY condition. When several customers share
                // the value, TOP 1 takes whichever row the server returns first.
                var query = "SELECT TOP 1 dbo.TRK(CARIKODU) AS CARIKODU FROM TBLCABNKSABIT WHERE ";

                var ibanOrAccountNo = ibanNo;
                if (!string.IsNullOrEmpty(ibanNo))
                {
                    query += "IBANNO = @ibanOrAccountNo";
                }
                else if (!string.IsNullOrEmpty(accountNo))
                {
                    query += "BANKAHESNO = @ibanOrAccountNo";
                    ibanOrAccountNo = accountNo;
                }

                try
                {
                    using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                    {
                        if (conn.State != ConnectionState.Open) await conn.OpenAsync().ConfigureAwait(false);

                        using (var comm = new SqlCommand(query, conn))
                        {
                            // Trimmed before binding, as in the bank lookup, so stored values must
                            // have no surrounding spaces to match.
                            comm.Parameters.AddWithValue("ibanOrAccountNo", ibanOrAccountNo?.Trim());

                            var r = await comm.ExecuteReaderAsync().ConfigureAwait(false);
                            while (await r.ReadAsync().ConfigureAwait(false))
                            {
                                code = r["CARIKODU"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                }
            }

            // Only HavaleEft reaches the description match. Its null result for no match passes
            // through the final check unchanged.
            if (string.IsNullOrEmpty(code) && voucherType == TransactionVoucherType.HavaleEft)
            {
                code = GetErpCustomerCodeFromErpByDescription(description);
            }

            return code != string.Empty ? code : null;
        }

        /// <summary>
        /// Formats the counterparty bank and branch codes as one "bank-branch" value.
        /// </summary>
        public static string GetReceiverBankBranchCode(string oppositeBankCode, string oppositeBranchCode)
        {
            // Empty only when both parts are empty; "0012" and "" give "0012-".
            if (string.IsNullOrEmpty(oppositeBankCode) && string.IsNullOrEmpty(oppositeBranchCode))
                return string.Empty;

            return $"{oppositeBankCode}-{oppositeBranchCode}";
        }

        /// <summary>
        /// IBAN is preferred over the account number, and empty is returned when neither is set.
        /// </summary>
        public static string GetReceiverAccountIban(string oppositeIban, string oppositeAccountNo)
        {
            if (!string.IsNullOrEmpty(oppositeIban))
                return oppositeIban;

            if (!string.IsNullOrEmpty(oppositeAccountNo))
                return oppositeAccountNo;

            return string.Empty;
        }

        /// <summary>
        /// Finds the ERP document number of a movement already posted for a bank service UniqueId.
        /// Cheques and bills are looked up first in the voucher-number map that CekSenetFisiOlustur
        /// writes. Every other type, and a cheque or bill without a map row, is found through the
        /// YEDEK15 stamp on TBLBNKHESTRA.
        /// </summary>
        public static async Task<string> GetFicheNoByUniqueIdAsync(
            string uniqueId, TransactionVoucherType transactionVoucherType, string debitOrCredit)
        {
            // A type stored in VoucherTypeTable for this UniqueId takes precedence over the type
            // passed in.
            var voucherType = await VoucherTypeTable.GetVoucherTypeAsync(uniqueId).ConfigureAwait(false) ??
                              (int)transactionVoucherType;

            var result = string.Empty;
            // Credit sides ("Credit", "Alacak" or "A") map to 1 or 3 and anything else to 2 or 4,
            // the numbers CekSenetFisiOlustur stores. Without a map row the lookup falls through
            // to the movement query.
            if (voucherType == (int)TransactionVoucherType.Check || voucherType == (int)TransactionVoucherType.Bill)
            {
                // Only a start value. voucherType is Check or Bill at this point, and one of the
                // two tests below always replaces it.
                int voucherTypeDetail = 1;
                if (voucherType == (int)TransactionVoucherType.Check)
                    voucherTypeDetail = debitOrCredit == "Credit" || debitOrCredit == "Alacak" || debitOrCredit == "A" ? 1 : 2;

                if (voucherType == (int)TransactionVoucherType.Bill)
                    voucherTypeDetail = debitOrCredit == "Credit" || debitOrCredit == "Alacak" || debitOrCredit == "A" ? 3 : 4;
                // The map is built from the connection string and log on every call. Its
                // ErpUniqueId, which CekSenetFisiOlustur sets to the cheque or bill number, is
                // returned directly as the document number.
                var voucherNumberMap = VoucherNumberMap.Instance(AppSettings.DbInfo.Connection, Log);
                var erpUniqueId = voucherNumberMap.GetVoucherNumberMap(uniqueId, voucherType, voucherTypeDetail);
                if (!string.IsNullOrEmpty(erpUniqueId))
                {
                    return erpUniqueId;
                }
            }

            // Other types are found through YEDEK15, which the posting methods set to the
            // UniqueId. The listed types read the document number straight from TBLBNKHESTRA.
            var query =
                "SELECT REFERANSNO FROM TBLBNKLOGTRA logtra INNER JOIN TBLBNKHESTRA hestra ON logtra.ENTEGREFKEY = hestra.ENTEGREFKEY WHERE hestra.YEDEK15=@uniqueId";
            if (voucherType == (int)TransactionVoucherType.Other ||
                voucherType == (int)TransactionVoucherType.SafeDeposit ||
                voucherType == (int)TransactionVoucherType.CreditCard)
            {
                query = "SELECT TOP 1 BELGENO AS REFERANSNO FROM TBLBNKHESTRA WHERE YEDEK15=@uniqueId";
            }

            try
            {
                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) await conn.OpenAsync().ConfigureAwait(false);

                    using (var comm = new SqlCommand(query, conn))
                    {
                        // A null uniqueId leaves the parameter without a value, the command fails,
                        // and the catch returns the empty string.
                        comm.Parameters.AddWithValue("uniqueId", uniqueId);

                        using (var r = await comm.ExecuteReaderAsync().ConfigureAwait(false))
                        {
                            while (await r.ReadAsync().ConfigureAwait(false))
                            {
                                result = r["REFERANSNO"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            // Empty string when nothing matched or on error; with several rows, the last one read
            // wins.
            return result;
        }

        public static bool IsLocalCurrency(string currency)
        {
            return true;
        }

        /// <summary>
        /// Asks the service's tcmb endpoint for the rate of currency against "YTL" on the given
        /// date and returns it as a double. It blocks on the HTTP call with .Result and sends no
        /// Authorization header. It is the only method here whose catch rethrows, and the posting
        /// methods depend on that to abandon a voucher.
        /// </summary>
        public static double GetExchangeRateFromTCMB(string currency = null, DateTime? dateTime = null)
        {
            // The date defaults to now; a null currency goes into the request unchanged.
            var requestModel =
                new TCMBCurrencyRequest
                { BuyingOrSelling = "A", PresentCurrency = currency, DateOfExchangeRate = dateTime ?? DateTime.Now, TargetCurrency = "YTL", ResponseType = "json" };

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Log.Write("Method çağrıldı.", LogStatus.Default);

            var postUrl = AppSettings.LoginSettings.Connection + "tcmb";

            var requestBody = JsonConvert.SerializeObject(requestModel);
            var httpRequestMessage = new HttpRequestMessage
            {
                Content = new StringContent(requestBody, Encoding.UTF8, "application/json"),
                RequestUri = new Uri(postUrl),
                Method = HttpMethod.Post
            };

            Log.Write("Request: " + requestBody, LogStatus.Default);
            double result;
            try
            {
                // A failure while blocking on .Result arrives wrapped in AggregateException; the
                // catch logs and rethrows it as is.
                var response = client.SendAsync(httpRequestMessage)
                                     .Result;

                var strResult = response.Content
                                        .ReadAsStringAsync()
                                        .Result;

                // The service returns the rate as a JSON string. It is parsed with '.' as the
                // decimal separator, so "32.5" yields 32.5 whatever the machine culture.
                result =
                    Convert.ToDouble(JsonConvert.DeserializeObject<string>(strResult),
                                     CultureInfo.CreateSpecificCulture("en-EN"));

                Log.Write($"Response: {result}", LogStatus.Default);
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                // Rethrown so the posting methods abort instead of converting at an unset rate.
                throw;
            }

            return result;
        }

        /// <summary>
        /// Builds dashboard totals as JSON. Debit and credit come from customer and bank movements,
        /// and BankTitle holds the summed till balance. dateRange limits all three to today, this
        /// week or this month, or leaves them unlimited. Each value is the text form of the
        /// database sum.
        /// </summary>
        public static async Task<string> GetApproximateDataAsync(string dateRange)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var approximateData = new ApproximateData();
            var result = string.Empty;

            // Taken once so the week and month bounds come from one instant. The toDay branch
            // reads DateTime.Today separately.
            DateTime date = DateTime.Now;
            // First to last day of the current month; February of a leap year gives 1 to 29.
            DateTime firstDayOfTheMonth = new DateTime(date.Year, date.Month, 1);
            DateTime lastDayOfTheMonth = firstDayOfTheMonth.AddMonths(1)
                                                           .AddDays(-1);
            // The week runs Monday to Sunday: on a Wednesday DayOfWeek is 3, so AddDays(-2) and
            // AddDays(4); on a Sunday (0), AddDays(-6) and AddDays(0).
            String firstDayOfTheWeek = date.AddDays(-(((int)date.DayOfWeek + 6) % 7))
                                          .ToShortDateString();
            String lastDayOfTheWeek = date.AddDays(6 - (((int)date.DayOfWeek + 6) % 7))
                                          .ToShortDateString();
            string whereClause = string.Empty;
            string whereClauseDebtCredit = string.Empty;
            switch (dateRange)
            {
                // dateRange is matched case-sensitively against these exact strings. toDay has
                // only a lower bound, because the queries already require TARIH up to today, so
                // the range covers today alone.
                case "toDay":
                    // CONVERT style 103 reads dd/mm/yyyy, so the text from ToShortDateString has
                    // to be in that order.
                    whereClause = " AND (TARIH >= CONVERT(dateTime, '" + DateTime.Today.ToShortDateString() + "', 103))";
                    whereClauseDebtCredit = " AND (B.TARIH >= CONVERT(dateTime, '" + DateTime.Today.ToShortDateString() + "', 103))";
                    break;
                case "toWeek":
                    whereClause =
                        " AND (TARIH >= CONVERT(dateTime, '" + firstDayOfTheWeek + "', 103)) AND (TARIH <= CONVERT(dateTime, '" + lastDayOfTheWeek + "', 103))";
                    whereClauseDebtCredit =
                        " AND (B.TARIH >= CONVERT(dateTime, '" + firstDayOfTheWeek + "', 103)) AND (B.TARIH <= CONVERT(dateTime, '" + lastDayOfTheWeek + "', 103))";
                    break;
                case "toMonth":
                    whereClause =
                        " AND (TARIH >= CONVERT(dateTime, '" + firstDayOfTheMonth.ToString() + "', 103)) AND (TARIH <= CONVERT(dateTime, '" + lastDayOfTheMonth.ToString() + "', 103))";
                    whereClauseDebtCredit =
                        " AND (B.TARIH >= CONVERT(dateTime, '" + firstDayOfTheMonth.ToString() + "', 103)) AND (B.TARIH <= CONVERT(dateTime, '" + lastDayOfTheMonth.ToString() + "', 103))";
                    break;
                // "All" leaves both filters empty, and unknown values behave the same way.
                case "All":
                    // whereClauseDebtCredit keeps its empty initial value here.
                    whereClause = string.Empty;
                    break;
            }

            try
            {
                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) await conn.OpenAsync().ConfigureAwait(false);
                    // Sums debit and credit over customer movements plus the bank movements that
                    // have no matching customer movement. The ISNULL defaults differ ('AA' and
                    // 'BB'), so two NULL keys never compare equal. A bank row with a NULL
                    // ENTEGREFKEY finds no partner, keeps C.ENT_REF_KEY NULL and is counted once.
                    using (var comm =
                        new SqlCommand("SELECT SUM(XX.BORC) AS BORC ,SUM(XX.ALACAK) AS ALACAK FROM\r\n                                                            (\r\n                                                            SELECT ISNULL(SUM(BORC),0) BORC, ISNULL(SUM(ALACAK),0) ALACAK FROM TBLCAHAR\r\n                                                            WHERE TARIH<= CONVERT(DATE, GETDATE())" + whereClause +
                               "UNION ALL\r\n                                                            SELECT ISNULL(SUM(CASE WHEN BA='B' THEN TUTAR ELSE 0 END),0) BORC, ISNULL(SUM(CASE WHEN BA='A' THEN TUTAR ELSE 0 END),0) ALACAK FROM TBLBNKHESTRA B LEFT OUTER JOIN TBLCAHAR C ON ISNULL(B.ENTEGREFKEY,'AA')=ISNULL(C.ENT_REF_KEY,'BB')\r\n                                                            WHERE C.ENT_REF_KEY IS NULL AND B.TARIH<= CONVERT(DATE, GETDATE()) " + whereClauseDebtCredit + ")XX", conn))
                    {
                        // Each inner SELECT is an aggregate without GROUP BY, so the union always
                        // yields two rows and the outer sums are never NULL. A column value is
                        // never a C# null in any case, so the == null tests below always take the
                        // ToString branch.
                        var dr = await comm.ExecuteReaderAsync()
                                           .ConfigureAwait(false);
                        if (await dr.ReadAsync()
                                    .ConfigureAwait(false))
                        {
                            approximateData.CreditBalance = dr["ALACAK"] == null
                                ? "0.00000000"
                                : dr["ALACAK"].ToString();

                            approximateData.Debt = dr["BORC"] == null
                                ? "0.00000000"
                                : dr["BORC"].ToString();
                        }

                        // Closed before the second command runs on the same connection, which
                        // cannot execute a command while a reader is open unless multiple active
                        // result sets are enabled.
                        dr.Close();
                    }

                    // Cash total is each till's KSSONDEV_T plus its movements, with IO 'G' added
                    // and the rest subtracted. An opening 100 with a 'G' of 50 and another of 30
                    // gives 120.
                    using (var comm =
                        new SqlCommand(
                               "WITH Q AS\r\n                                                            (\r\n                                                            SELECT TBLKASAMAS.KSMAS_KOD KASA_KODU,ISNULL(TBLKASAMAS.KSSONDEV_T,0)+ISNULL(X.TOPLAMTUTAR,0)TOPLAMTUTAR FROM TBLKASAMAS WITH (NOLOCK)\r\n                                                            LEFT OUTER JOIN\r\n                                                            (SELECT K.KSMAS_KOD,SUM( + (CASE WHEN IO='G' THEN (ISNULL(TUTAR,  0 ) ) ELSE (ISNULL((-1)*TUTAR,  0 ) ) END)) TOPLAMTUTAR FROM TBLKASA K WITH (NOLOCK)\r\n                                                            INNER JOIN TBLKASAMAS MAS ON K.KSMAS_KOD=MAS.KSMAS_KOD\r\n                                                            WHERE TARIH<=GETDATE()" + whereClause +
                               " GROUP BY K.KSMAS_KOD)X  ON X.KSMAS_KOD=TBLKASAMAS.KSMAS_KOD)\r\n                                                            SELECT SUM(TOPLAMTUTAR) FROM Q", conn))
                    {
                        // With no tills the outer SUM is NULL and ExecuteScalarAsync returns
                        // DBNull. Its empty ToString leads to the zero text below.
                        var bankTitle = await comm.ExecuteScalarAsync()
                                                  .ConfigureAwait(false);

                        approximateData.BankTitle = string.IsNullOrEmpty(bankTitle?.ToString())
                            ? "0.00000000"
                            : bankTitle?.ToString();
                    }
                }

                // Empty string on any error; the log line below still writes whatever values were
                // set.
                result = JsonConvert.SerializeObject(approximateData);
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            Log.Write(
                     "Response\n{\n  \"Borc\": \"" + approximateData.Debt + "\",\n  \"Alacak\": \"" +
                     approximateData.CreditBalance + "\",\n  \"Banka\": \"" + approximateData.BankTitle + "\"\n}",
                     LogStatus.Default);

            return result;
        }

        /// <summary>
        /// Opens an ERP form on an already posted movement through AppHelper.OpenNetsisForm. It
        /// passes a form code, a type number and key values chosen by voucher type, in change or
        /// add mode.
        /// </summary>
        internal static void OpenErpSlip(NetsisAccountSummaryData accountSummaryItem, string netHesCode, bool isForChange)
        {
            // "B" maps to "1", anything else to "0".
            var debitOrCredit = accountSummaryItem.DebitOrCredit == "B" ? "1" : "0";
            // isForChange selects change mode, otherwise add mode; the same key list is passed in
            // both modes.
            var modeType = isForChange ? AppHelper.ModeTypes.ChangeRecord : AppHelper.ModeTypes.AddRecord;
            var newOrEditParams = new List<string>();
            // tipi 2 and form 37 remain for voucher types not handled below.
            var tipi = 2;
            var formCode = 37;

            if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.HavaleEft)
            {
                // Without a TBLBNKLOGTRA row, GetBankaLogTra returns IslemTipi 0, which gives tipi
                // 13.
                tipi = GetBankaLogTra(accountSummaryItem.ErpFicheNo).IslemTipi == 0
                    ? 13
                    : 14;

                // HavaleEft and Transfer pass the same three keys: the side digit, the bank
                // account code and the document number.
                newOrEditParams.Add(debitOrCredit);
                newOrEditParams.Add(netHesCode);
                newOrEditParams.Add(accountSummaryItem.ErpFicheNo);
            }
            else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Transfer)
            {
                tipi = 15;
                newOrEditParams.Add(debitOrCredit);
                newOrEditParams.Add(netHesCode);
                newOrEditParams.Add(accountSummaryItem.ErpFicheNo);
            }
            else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Other ||
                     accountSummaryItem.VoucherType == (int)TransactionVoucherType.CreditCard)
            {
                formCode = 11;
                // FirstOrDefault is null when GetDekoTra finds no slip or fails. Reading SeriNo on
                // the next line then throws to the caller.
                var dekotra = GetDekoTra(accountSummaryItem.ErpFicheNo)
                                  .FirstOrDefault();
                newOrEditParams.Add(dekotra.SeriNo);
                newOrEditParams.Add(dekotra.DekontNo.ToString());
            }
            else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Check)
            {
                // A ';'-separated value names several cheques, so no single record key is passed
                // to the form.
                if (!accountSummaryItem.ErpCheckBillNo.Contains(";"))
                {
                    newOrEditParams.Add(accountSummaryItem.ErpCheckBillNo);
                }
                formCode = accountSummaryItem.DebitOrCredit == "A" ? 9 : 10;
            }
            else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Bill)
            {
                if (!accountSummaryItem.ErpCheckBillNo.Contains(";"))
                {
                    newOrEditParams.Add(accountSummaryItem.ErpCheckBillNo);
                }
                formCode = accountSummaryItem.DebitOrCredit == "A" ? 7 : 8;
            }
            else if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.SafeDeposit)
            {
                // SafeDeposit keeps the default form and type and passes only the side digit and
                // the document number.
                newOrEditParams.Add(debitOrCredit);
                newOrEditParams.Add(accountSummaryItem.ErpFicheNo);
            }

            // A voucher type not matched above opens the default form with an empty key list.
            AppHelper.Instance().OpenNetsisForm(formCode, tipi, newOrEditParams, modeType);
        }

        /// <summary>
        /// Returns every line of the dekont slips tied to bank movements whose BELGENO equals
        /// fisNo. OpenErpSlip uses only the first line's series and number.
        /// </summary>
        public static List<DekoTraDetail> GetDekoTra(string fisNo)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var ret = new List<DekoTraDetail>();
            try
            {
                // Two steps. First find the series and number of slips whose bank movement has
                // BELGENO = fisNo, then return every line of those slips.
                var query = $@";WITH Dekontlar as
                                (
                                    SELECT dekotra.SERI_NO as seriNo, dekotra.DEKONT_NO as dekontNo FROM TBLDEKOTRA dekotra
                                    INNER JOIN TBLBNKHESTRA hestra on dekotra.ENTEGREFKEY = hestra.ENTEGREFKEY
                                    WHERE hestra.BELGENO = @fisNo
                                )
                                SELECT dekoTra.*FROM Dekontlar dekont
                                INNER JOIN TBLDEKOTRA dekoTra on dekoTra.DEKONT_NO = dekontNo AND dekoTra.SERI_NO = seriNo";

                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        comm.Parameters.AddWithValue("fisNo", fisNo);
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            // A NULL DEKONT_NO or SIRA_NO makes Convert.ToInt32 throw. The catch
                            // then returns the lines read up to that row.
                            ret.Add(new DekoTraDetail
                            {
                                SeriNo = r["SERI_NO"].ToString(),
                                DekontNo = Convert.ToInt32(r["DEKONT_NO"].ToString()),
                                SiraNo = Convert.ToInt32(r["SIRA_NO"].ToString()),
                                FisNo = r["FISNO"].ToString(),
                                EntegrefKey = r["ENTEGREFKEY"].ToString(),
                                CM = r["C_M"].ToString(),
                                Kod = r["KOD"].ToString(),
                                ProjeKodu = r["PROJE_KODU"].ToString(),
                                PlasiyerKodu = r["PLASIYER"].ToString(),
                                MuhRefKodu = r["REFERANS"].ToString(),
                                ACIKLAMA1 = r["ACIKLAMA1"].ToString(),
                                ACIKLAMA2 = r["ACIKLAMA2"].ToString(),
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            // Empty list when nothing matched or on error.
            return ret;
        }

        /// <summary>
        /// Reads the transfer log row with REFERANSNO equal to fisNo into one object. A failure
        /// part way is logged and the partly filled object is returned.
        /// </summary>
        public static BankLogTraDetail GetBankaLogTra(string fisNo)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var ret = new BankLogTraDetail();
            try
            {
                var query =
                    "SELECT dbo.TRK(KARSIHESKOD) AS KARSIHESKOD,ISLEMTIPI,BA,PLASIYERKODU,MUHREFKOD,PROJEKODU,TUTAR,DOVIZTIPI,DEKONTNO  FROM TBLBNKLOGTRA WHERE REFERANSNO = @fisNo";

                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        // A null fisNo is sent as DBNull. An equality test with NULL matches no
                        // row, so the default object comes back.
                        comm.Parameters.AddWithValue("fisNo", (object)fisNo ?? DBNull.Value);
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            // With several rows the last one wins. With none, the default object
                            // (IslemTipi 0) is returned.
                            ret.IslemTipi = Convert.ToInt32(r["ISLEMTIPI"].ToString());
                            ret.KarsiHesKod = r["KARSIHESKOD"].ToString();
                            ret.BA = r["BA"].ToString();
                            ret.PlasiyerKodu = r["PLASIYERKODU"].ToString();
                            ret.MuhRefKod = r["MUHREFKOD"].ToString();
                            ret.ProjeKodu = r["PROJEKODU"].ToString();
                            // TUTAR and DOVIZTIPI are parsed from their text form in the current
                            // culture, the same culture ToString used to produce it.
                            ret.Tutar = Convert.ToDouble(r["TUTAR"].ToString());
                            ret.DovizTipi = Convert.ToInt32(r["DOVIZTIPI"].ToString());
                            ret.DekontNo = r["DEKONTNO"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return ret;
        }

        /// <summary>
        /// Lists rows with SC_SONDUR 'B' from the one cheque or bill table chosen by cekSenType,
        /// optionally narrowed to a series. Unlike SetCheckBills, it leaves ScYeri and CekSenType
        /// unset on the models.
        /// </summary>
        internal static List<CheckBillModel> GetCheckBills(TCekSenType cekSenType, string checkSeriNo = null)
        {
            var ret = new List<CheckBillModel>();

            try
            {
                // The table name is the enum name without its two-letter prefix: csMCEK gives
                // TBLMCEK.
                var query = "SELECT * FROM TBL" + cekSenType.ToString()
                                                            .Substring(2) + " WHERE SC_SONDUR='B' AND ";

                // csBCEK and csBSEN read SC_YERI 'C' and the other two read 'T'; SetCheckBills
                // uses the same pairs.
                if (cekSenType == TCekSenType.csBCEK || cekSenType == TCekSenType.csBSEN)
                {
                    query += " SC_YERI = 'C'";
                }
                else
                {
                    query += " SC_YERI = 'T'";
                }

                if (!string.IsNullOrEmpty(checkSeriNo))
                {
                    query += " AND CEKSERI=@checkSeriNo";
                }

                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        // The parameter is bound even when the SQL does not use it; null becomes
                        // DBNull.
                        comm.Parameters.AddWithValue("checkSeriNo", (object)checkSeriNo ?? DBNull.Value);
                        var r = comm.ExecuteReader();
                        // A NULL VADETRH, TUTAR, DOVTUT or DOVTIP makes Convert throw, which ends
                        // the read with the rows already added. Enum.GetName gives null for a
                        // DOVTIP that CurrencyType does not define.
                        while (r.Read())
                        {
                            // DovTutar falls back to TUTAR when DOVTUT is 0, and Currency is
                            // always "TL".
                            ret.Add(new CheckBillModel
                            {
                                CheckBillNo = r["SC_NO"].ToString(),
                                DueDate = Convert.ToDateTime(r["VADETRH"]),
                                Amount = Convert.ToDouble(r["TUTAR"]),
                                PlasiyerCode = r["PLASIYER_KODU"].ToString(),
                                ProjectCode = r["PROJE_KODU"].ToString(),
                                MuhRefCode = r["REFKOD"].ToString(),
                                SeriNo = r["CEKSERI"].ToString(),
                                DovTutar = Convert.ToDouble(r["DOVTUT"]) == 0
                                    ? Convert.ToDouble(r["TUTAR"])
                                    : Convert.ToDouble(r["DOVTUT"]),
                                Currency = "TL",
                                DovCinsi =
                                    Enum.GetName(typeof(CurrencyType),
                                    (CurrencyType)Convert.ToInt32(r["DOVTIP"])),
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return ret;
        }

        /// <summary>
        /// Adds the counterparty's bank details to the customer bank records (TBLCABNKSABIT)
        /// through NetOpenX SQL. Nothing is added when an identical row already exists or when the
        /// IBAN fails validation.
        /// </summary>
        internal static void UpdateCustomerCard(NetsisAccountSummaryData accountSummaryItem)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var netsis = new Kernel();
            Sirket sirket = null;
            NetRS rs = null;
            try
            {
                netsis.HashCode = fenmeLia.LogoApp.AppHelper.Instance()
                                               .GetNetsisTrustedUpkey();

                sirket = netsis.yeniSirketWithToken(TVTTipi.vtMSSQL,
                                                    AppSettings.DbInfo.DatabaseName,
                                                    AppSettings.DbInfo.Username,
                                                    AppSettings.DbInfo.Password,
                                                    AppSettings.FirmInfo.Username,
                                                    "",
                                                    AppSettings.FirmInfo.SSOToken,
                                                    AppSettings.FirmInfo.Branch,
                                                    true);

                rs = netsis.yeniNetRS(sirket);

                // The shared row (SUBE_KODU -1) and the branch row may both come back; the last
                // row read sets isletmeKodu.
                rs.Ac("SELECT ISLETME_KODU FROM TBLSUBELER WHERE SUBE_KODU=-1 OR SUBE_KODU=" + AppSettings.FirmInfo.Branch.ToString());

                // Stays 0 when no branch row exists, and 0 is then used for both the lookup and
                // the insert.
                var isletmeKodu = 0;
                while (!rs.EOF)
                {
                    isletmeKodu = rs.FieldByName("ISLETME_KODU")
                                    .AsInteger;
                    rs.SonrakiK();
                }

                // Bank codes longer than four characters keep only the last four: "000012" becomes
                // "0012". This changes the caller's object.
                if (!string.IsNullOrEmpty(accountSummaryItem.ReceiverBankCode) && accountSummaryItem.ReceiverBankCode.Length > 4)
                {
                    accountSummaryItem.ReceiverBankCode = accountSummaryItem.ReceiverBankCode.Substring(accountSummaryItem.ReceiverBankCode.Length - 4);
                }
                // Enum.Parse throws for an unknown currency name; the catch logs it and nothing is
                // written.
                var currency =
                    (int)
                    Enum.Parse(typeof(CurrencyType), accountSummaryItem.Currency);

                // YEDEK3 stores the CurrencyType value itself, not the SIRA number that
                // GetNetsisCurrencyNumber returns.
                var query =
                    $"SELECT TOP 1 * FROM TBLCABNKSABIT " +
                    $"WHERE ISLETME_KODU={isletmeKodu} AND CARIKODU='{EscapeSql(accountSummaryItem.ErpCustomerCode)}' " +
                    $"AND BANKAKODU='{EscapeSql(accountSummaryItem.ReceiverBankCode)}' " +
                    $"AND SUBEKODU='{EscapeSql(accountSummaryItem.ReceiverBranchCode)}' " +
                    $"AND BANKAHESNO ='{EscapeSql(accountSummaryItem.ReceiverAccountNo)}' " +
                    $"AND DEFAULTMU='H' " +
                    $"AND IBANNO='{EscapeSql(accountSummaryItem.ReceiverIban?.Trim())}' " +
                    $"AND YEDEK3={currency}";
                // The SELECT repeats every value the insert would write. cariKod is therefore
                // non-empty only for an exact duplicate, and a second run for the same movement
                // adds nothing.
                rs.Ac(query);

                var cariKod = string.Empty;
                var canAdd = true;
                while (!rs.EOF)
                {
                    cariKod = rs.FieldByName("CARIKODU")
                                .AsString;
                    rs.SonrakiK();
                }

                // An IBAN that fails IsIbanMatch blocks the insert.
                if (!string.IsNullOrEmpty(accountSummaryItem.ReceiverIban) &&
                    !CommonHelper.IsIbanMatch(accountSummaryItem.ReceiverIban.Trim()))
                {
                    canAdd = false;
                }

                if (string.IsNullOrEmpty(cariKod) && canAdd)
                {
                    string insertQuery = $"INSERT INTO TBLCABNKSABIT" +
                                         $"(ISLETME_KODU,CARIKODU,BANKAKODU,SUBEKODU,BANKAHESNO,DEFAULTMU,IBANNO,YEDEK3)" +
                                         $" VALUES" +
                                         $"({isletmeKodu},'{EscapeSql(accountSummaryItem.ErpCustomerCode)}','{EscapeSql(accountSummaryItem.ReceiverBankCode)}','{EscapeSql(accountSummaryItem.ReceiverBranchCode)}','{EscapeSql(accountSummaryItem.ReceiverAccountNo)}','H'," +
                                         $"'{EscapeSql(accountSummaryItem.ReceiverIban?.Trim())}',{currency})";
                    // Calistir runs the INSERT in the same session; every text value goes through
                    // EscapeSql.
                    rs.Calistir(insertQuery);
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }
            finally
            {
                if (rs != null && Marshal.IsComObject(rs)) Marshal.ReleaseComObject(rs);
                if (sirket != null && Marshal.IsComObject(sirket)) Marshal.ReleaseComObject(sirket);
                netsis.FreeNetsisLibrary();
                if (Marshal.IsComObject(netsis)) Marshal.ReleaseComObject(netsis);
            }
        }

        /// <summary>
        /// Stores the counterparty IBAN, the account number or both on ERP bank account ErpBankCode
        /// in TBLBNKHESSABIT. This happens only when that account's currency equals the movement's
        /// currency.
        /// </summary>
        internal static void UpdateBankCard(NetsisAccountSummaryData accountSummaryItem)
        {
            Log.Write("Method çağrıldı", LogStatus.Default);
            var netsis = new Kernel();
            Sirket sirket = null;
            NetRS rs = null;
            try
            {
                netsis.HashCode = fenmeLia.LogoApp.AppHelper.Instance()
                                              .GetNetsisTrustedUpkey();

                sirket = netsis.yeniSirketWithToken(TVTTipi.vtMSSQL,
                                                    AppSettings.DbInfo.DatabaseName,
                                                    AppSettings.DbInfo.Username,
                                                    AppSettings.DbInfo.Password,
                                                    AppSettings.FirmInfo.Username,
                                                    "",
                                                    AppSettings.FirmInfo.SSOToken,
                                                    AppSettings.FirmInfo.Branch,
                                                    true);

                rs = netsis.yeniNetRS(sirket);

                // An unknown currency name makes Enum.Parse throw before any update; the catch
                // only logs it.
                var currency =
                    (int)
                    Enum.Parse(typeof(CurrencyType), accountSummaryItem.Currency);

                var queryUpdate = string.Empty;
                // Stays 0 for TL, which is the value the bank account's DovizTipi is compared with
                // below.
                var currencyNumber = 0;

                // TL stays 0 without a KUR lookup. Any other CurrencyType value is passed
                // as NETSISSIRA and translated to the local SIRA.
                if (currency != (int)CurrencyType.TL)
                {
                    currencyNumber = GetNetsisCurrencyNumber(currency);
                }

                var bnkHesSabitDetail = GetBnkHesSabitDetailFromBankCode(accountSummaryItem.ErpBankCode);
                // Updates only when the ERP bank account's currency equals the movement's. An
                // unknown account comes back with DovizTipi 0, which matches only local-currency
                // movements.
                if (bnkHesSabitDetail.DovizTipi == currencyNumber)
                {
                    // The first condition that holds decides what is written: IBAN with account
                    // number, then IBAN alone, then account number alone. An invalid IBAN or an
                    // all-zero account number is never written.
                    if (!string.IsNullOrEmpty(accountSummaryItem.ReceiverIban) &&
                        CommonHelper.IsIbanMatch(accountSummaryItem.ReceiverIban.Trim()) &&
                        !string.IsNullOrEmpty(accountSummaryItem.ReceiverAccountNo) &&
                        !CommonHelper.IsAllCharactersZero(accountSummaryItem.ReceiverAccountNo))
                    {
                        // The row is chosen by NETHESKODU alone, and both values are trimmed
                        // before they are written.
                        queryUpdate =
                            $"UPDATE TBLBNKHESSABIT SET IBANNO='{EscapeSql(accountSummaryItem.ReceiverIban.Trim())}',BANKAHESNO='{EscapeSql(accountSummaryItem.ReceiverAccountNo.Trim())}' WHERE NETHESKODU='{EscapeSql(accountSummaryItem.ErpBankCode)}'";
                    }
                    else if (!string.IsNullOrEmpty(accountSummaryItem.ReceiverIban) &&
                             CommonHelper.IsIbanMatch(accountSummaryItem.ReceiverIban.Trim()))
                    {
                        queryUpdate =
                            $"UPDATE TBLBNKHESSABIT SET IBANNO='{EscapeSql(accountSummaryItem.ReceiverIban.Trim())}' WHERE NETHESKODU='{EscapeSql(accountSummaryItem.ErpBankCode)}'";
                    }
                    else if (!string.IsNullOrEmpty(accountSummaryItem.ReceiverAccountNo) &&
                             !CommonHelper.IsAllCharactersZero(accountSummaryItem.ReceiverAccountNo))
                    {
                        queryUpdate =
                            $"UPDATE TBLBNKHESSABIT SET BANKAHESNO='{EscapeSql(accountSummaryItem.ReceiverAccountNo.Trim())}' WHERE NETHESKODU='{EscapeSql(accountSummaryItem.ErpBankCode)}'";
                    }

                    // queryUpdate stays empty when neither the IBAN nor the account number
                    // qualifies, and then nothing runs.
                    if (!string.IsNullOrEmpty(queryUpdate))
                    {
                        rs.Calistir(queryUpdate);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }
            finally
            {
                if (rs != null && Marshal.IsComObject(rs)) Marshal.ReleaseComObject(rs);
                if (sirket != null && Marshal.IsComObject(sirket)) Marshal.ReleaseComObject(sirket);
                netsis.FreeNetsisLibrary();
                if (Marshal.IsComObject(netsis)) Marshal.ReleaseComObject(netsis);
            }
        }

        /// <summary>
        /// Posts a list of movements as one bank dekont slip, with a bank line on netHesCode and an
        /// accounting line on each item's AccountingCode. After Tamamla completes the slip, FISNO
        /// is rewritten and each bank line's movement is stamped with its item's UniqueId in
        /// YEDEK15. Returns an empty string on success or the exception message.
        /// </summary>
        internal static string BankaBorcAlacakFisiOlustur(
            List<NetsisAccountSummaryData> accountSummaryItems, string netHesCode, string bankName)
        {
            // Stays empty on success; the exception message is the only failure signal callers
            // receive.
            var resultMessage = string.Empty;
            Log.Write("Method çağrıldı", LogStatus.Default);
            var netsis = new Kernel();
            Sirket sirket = null;
            Dekont dekont = null;
            Dekomas dekomas = null;
            NetRS rs = null;
            try
            {
                netsis.HashCode = fenmeLia.LogoApp.AppHelper.Instance()
                                              .GetNetsisTrustedUpkey();

                sirket = netsis.yeniSirketWithToken(TVTTipi.vtMSSQL,
                                                    AppSettings.DbInfo.DatabaseName,
                                                    AppSettings.DbInfo.Username,
                                                    AppSettings.DbInfo.Password,
                                                    AppSettings.FirmInfo.Username,
                                                    "",
                                                    AppSettings.FirmInfo.SSOToken,
                                                    AppSettings.FirmInfo.Branch,
                                                    true);

                rs = netsis.yeniNetRS(sirket);

                var currencyNumber = 0;

                // Replaced for each foreign-currency item. Local items never read it, so no
                // earlier rate reaches a local line.
                var exchangeRate = 1D;

                // One Dekomas collects every line of this call, and Tamamla writes them as a
                // single slip.
                dekomas = netsis.yeniDekomas(sirket);

                // The list must not be empty. The first item's DekontSeriNo numbers the whole
                // slip, and its VoucherType names it in the default description.
                dekomas.YeniNumaraAl(accountSummaryItems.FirstOrDefault()
                                                        .DekontSeriNo);

                // Built from the first item only, so a mixed list is described by its first
                // voucher type.
                var description = bankName +
                                  " / " + EnumHelper.GetDescription((TransactionVoucherType)accountSummaryItems.FirstOrDefault()
                                                                                                               .VoucherType);
                // The default "bank / voucher type" text is replaced only when every item carries
                // one identical, non-empty description. IsPassDescriptionFromBank then blanks it,
                // and a per-item GeneralExplanation below still overrides either.
                if (accountSummaryItems.Any(a => !string.IsNullOrEmpty(a.Description)) &&
                    accountSummaryItems.GroupBy(g => g.Description)
                                       .Count() == 1)
                {
                    description = accountSummaryItems.FirstOrDefault()
                                                     .Description;

                    // The slip setting is also matched on the first item's voucher type.
                    var firmSettingItem =
                        FirmSettings.SlipSettings.Where(f => f.TransactionVoucherType ==
                                                             accountSummaryItems.FirstOrDefault()
                                                                                .VoucherType)
                                    .FirstOrDefault();

                    if (firmSettingItem != null && firmSettingItem.IsPassDescriptionFromBank)
                    {
                        description = string.Empty;
                    }
                }

                // Each pass adds exactly two lines, bank first and accounting second, in list
                // order.
                foreach (var item in accountSummaryItems)
                {
                    var descriptionItem = description;
                    // GeneralExplanation overrides the text for this item only; the shared
                    // description is kept for the next item.
                    if (!string.IsNullOrEmpty(item.GeneralExplanation))
                    {
                        descriptionItem = item.GeneralExplanation;
                    }

                    var aciklama2field = "";
                    // Voucher type 6 puts the card number followed by the card's description into
                    // Aciklama2, cut to 50 characters.
                    if (item.VoucherType == (int)TransactionVoucherType.CreditCard)
                    {
                        // GetCreditCardAck has no catch of its own. A database error there
                        // abandons the slip through the outer catch before Tamamla.
                        aciklama2field = GetCreditCardAck(item.ErpCreditCardNo);
                        aciklama2field = item.ErpCreditCardNo + " " + aciklama2field;

                        if (aciklama2field.Length > 50) aciklama2field = aciklama2field.Substring(0, 50);
                    }

                    // dekont is reused for both lines of the pair. After the loop it still refers
                    // to the last accounting line.
                    dekont = dekomas.KalemEkle(TDekontTip.dekBanka);
                    dekont.Kod = netHesCode;

                    // C_M "B" marks the bank line; the query after Tamamla selects only lines with
                    // this marker.
                    dekont.C_M = "B";
                    // The bank line takes the opposite side of the item, and the accounting line
                    // below takes the item's own side, so each item adds a balanced pair to the
                    // slip. For an item with DebitOrCredit "A" and Amount -100, the bank line is B
                    // 100 and the accounting line is A 100.
                    dekont.B_A = item.DebitOrCredit == "A" ? "B" : "A";
                    // Both lines use ValorGun 0 with ValorTrh set to the movement's day.
                    dekont.ValorGun = 0;
                    dekont.ValorTrh = item.Date.Date;
                    // Amounts are written as positive values; the side, not the sign, carries the
                    // direction.
                    dekont.Tutar = item.Amount < 0 ? item.Amount * -1 : item.Amount;
                    dekont.Tarih = item.Date.Date;
                    dekont.Plasiyer = item.PlasiyerCode;
                    dekont.Proje_Kodu = item.ProjectCode;
                    dekont.Referans = item.MuhRefCode;
                    // Aciklama1 is capped at 50 characters on both lines.
                    dekont.Aciklama1 = descriptionItem.Length > 50 ? descriptionItem.Substring(0, 50) : descriptionItem;
                    dekont.Aciklama2 = aciklama2field;

                    // Only "TL" and "TRY" count as local. Any other code must be a CurrencyType
                    // name, or Enum.Parse throws and the slip is never completed.
                    if (item.Currency != "TL" && item.Currency != "TRY")
                    {
                        currencyNumber =
                            GetNetsisCurrencyNumber(
                            (int)Enum.Parse(typeof(CurrencyType), item.Currency));

                        dekont.DOVTIP = currencyNumber;
                        // GetExchangeRateFromTCMB rethrows on failure. A missing rate therefore
                        // leaves the loop before Tamamla, the slip is never completed, and the
                        // exception message is returned.
                        exchangeRate = ProcessHelper.GetExchangeRateFromTCMB(item.Currency, item.Date);

                        // DOVTUT keeps the amount in the transaction currency and Tutar becomes
                        // the local amount. For example, 100 USD at a rate of 32.5 gives DOVTUT
                        // 100 and Tutar 3250.
                        dekont.DOVTUT = dekont.Tutar;
                        dekont.Tutar *= exchangeRate;
                        // DovTL is "D" on foreign-currency lines and "T" on local ones, and it is
                        // set the same way on both lines of a pair.
                        dekont.DovTL = "D";
                    }
                    else
                    {
                        dekont.DovTL = "T";
                    }

                    dekont = dekomas.KalemEkle(TDekontTip.dekMuhasebe);
                    // The accounting code comes from each item, so items can post to different
                    // accounts while the bank side always uses netHesCode.
                    dekont.Kod = item.AccountingCode;
                    dekont.C_M = "M";
                    dekont.B_A = item.DebitOrCredit;
                    dekont.ValorGun = 0;
                    dekont.ValorTrh = item.Date.Date;
                    dekont.Tutar = item.Amount < 0 ? item.Amount * -1 : item.Amount;
                    dekont.Tarih = item.Date.Date;
                    dekont.Plasiyer = item.PlasiyerCode;
                    dekont.Proje_Kodu = item.ProjectCode;
                    dekont.Referans = item.MuhRefCode;
                    dekont.Aciklama1 = descriptionItem.Length > 50 ? descriptionItem.Substring(0, 50) : descriptionItem;
                    dekont.Aciklama2 = aciklama2field;
                    // The accounting line reuses the currencyNumber and exchangeRate set for this
                    // item's bank line just above, so both lines of a pair are converted at the
                    // same rate.
                    if (item.Currency != "TL" && item.Currency != "TRY")
                    {
                        dekont.DOVTIP = currencyNumber;
                        dekont.DOVTUT = dekont.Tutar;
                        dekont.Tutar *= exchangeRate;
                        dekont.DovTL = "D";
                    }
                    else
                    {
                        dekont.DovTL = "T";
                    }
                }

                dekomas.Tamamla();

                var queryUpdateDekoTra = string.Empty;
                var querySelect = string.Empty;

                // A DekontNo supplied by the first item becomes the slip's FISNO. Otherwise FISNO
                // is series plus number, e.g. series "A" and number 15 give "A15". dekont is the
                // last line added, and its Seri_No and Dekont_No select the slip.
                if (!string.IsNullOrEmpty(accountSummaryItems.FirstOrDefault()
                                                             ?.DekontNo))
                {
                    // The FISNO text is built by concatenation with quotes doubled by EscapeSql;
                    // Dekont_No is numeric and inlined directly.
                    queryUpdateDekoTra = "UPDATE TBLDEKOTRA SET FISNO ='" +
                                         EscapeSql(accountSummaryItems.FirstOrDefault()
                                                            ?.DekontNo) +
                                         "' WHERE SERI_NO='" + EscapeSql(dekont.Seri_No) + "' AND DEKONT_NO='" +
                                         dekont.Dekont_No.ToString() + "'";

                    querySelect = "SELECT ENTEGREFKEY FROM TBLDEKOTRA WHERE FISNO ='" +
                                  EscapeSql(accountSummaryItems.FirstOrDefault()
                                                     ?.DekontNo) + "' AND C_M = 'B' ";
                }
                else
                {
                    queryUpdateDekoTra = "UPDATE TBLDEKOTRA SET FISNO ='" + EscapeSql(dekont.Seri_No + dekont.Dekont_No.ToString()) +
                                         "' WHERE SERI_NO='" +
                                         EscapeSql(dekont.Seri_No) + "' AND DEKONT_NO='" + dekont.Dekont_No.ToString() +
                                         "'";

                    querySelect = "SELECT ENTEGREFKEY FROM TBLDEKOTRA WHERE FISNO ='" + EscapeSql(dekont.Seri_No +
                                  dekont.Dekont_No.ToString()) + "' AND C_M = 'B' ";
                }
                // Runs after Tamamla because the lines exist in TBLDEKOTRA only once the slip is
                // completed. The FISNO written here is the key the SELECT below uses to find the
                // slip's bank lines.
                rs.Calistir(queryUpdateDekoTra);

                rs.Ac(querySelect);
                var entegrefKeyList = new List<string>();
                while (!rs.EOF)
                {
                    entegrefKeyList.Add(rs.FieldByName("ENTEGREFKEY")
                                          .AsString);
                    rs.SonrakiK();
                }

                var counter = 0;
                // The n-th ENTEGREFKEY read back receives the UniqueId of the n-th item. The
                // pairing therefore follows the order in which TBLDEKOTRA returns this slip's bank
                // lines.
                foreach (var entegrefKey in entegrefKeyList)
                {
                    // Skip(counter).FirstOrDefault() is null once more keys come back than there
                    // are items, and reading UniqueId then throws. The slip is already completed
                    // at that point, and the exception message is returned.
                    var updateQuery = "UPDATE TBLBNKHESTRA SET YEDEK15 ='" +
                                      EscapeSql(accountSummaryItems.Skip(counter)
                                                         .FirstOrDefault().UniqueId) +
                                      "' WHERE ENTEGREFKEY='" + EscapeSql(entegrefKey) + "'";
                    rs.Calistir(updateQuery);
                    counter++;
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                // The message goes back to the caller. Lines already written by Tamamla and stamps
                // already applied are not undone here.
                resultMessage = ex.Message;
            }
            finally
            {
                if (dekont != null && Marshal.IsComObject(dekont)) Marshal.ReleaseComObject(dekont);
                if (rs != null && Marshal.IsComObject(rs)) Marshal.ReleaseComObject(rs);
                if (sirket != null && Marshal.IsComObject(sirket)) Marshal.ReleaseComObject(sirket);
                netsis.FreeNetsisLibrary();
                if (Marshal.IsComObject(netsis)) Marshal.ReleaseComObject(netsis);
            }

            return resultMessage;
        }

        /// <summary>
        /// Posts one movement as a transfer voucher through BankaHavaleEftVirman, choosing
        /// tbCariHvl, tbBankaHvl or tbVirman by voucher type and ERP bank code. It fills the
        /// counter currency from the customer or the counter bank account. Returns an empty string
        /// on success, a mismatch message when the currencies disagree, or the exception message.
        /// </summary>
        public static string HavaleEftVirmanFisiOlustur(
            NetsisAccountSummaryData accountSummaryItem, string netHesCode)
        {
            var resultMessage = string.Empty;
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var netsis = new Kernel();
            Sirket sirket = null;
            BankaHavaleEftVirman bankavirman = null;
            BankaLogTra bankalogTra = null;
            NetRS rs = null;
            try
            {
                // Defaults to the customer code; the two checks below may replace it with
                // ErpBankCode.
                var tCariKodu = accountSummaryItem.ErpCustomerCode;
                var tBankaHavaleEftTip = TBankaHavaleEftTip.tbCariHvl;

                // The default is a customer transfer with ErpCustomerCode as counterpart. Transfer,
                // and HavaleEft with an ERP bank code, switch to a bank type whose counterpart is
                // ErpBankCode.
                if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Transfer)
                {
                    tBankaHavaleEftTip = TBankaHavaleEftTip.tbVirman;
                    tCariKodu = accountSummaryItem.ErpBankCode;
                }
                if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.HavaleEft &&
                    !string.IsNullOrEmpty(accountSummaryItem.ErpBankCode))
                {
                    tBankaHavaleEftTip = TBankaHavaleEftTip.tbBankaHvl;
                    tCariKodu = accountSummaryItem.ErpBankCode;
                }

                // 1 for "B" and 0 for any other value, including null.
                var vBorcAlacak = 0;
                if (accountSummaryItem.DebitOrCredit == "B")
                {
                    vBorcAlacak = 1;
                }

                // The same description rule is used by CekSenetFisiOlustur and KasaFisiOlustur.
                // GeneralExplanation wins. Otherwise the bank description is used, blanked when
                // the slip setting for this voucher type has IsPassDescriptionFromBank.
                var aciklama = string.Empty;
                if (string.IsNullOrEmpty(accountSummaryItem.GeneralExplanation))
                {
                    aciklama = accountSummaryItem.Description;

                    var firmSettingItem =
                        FirmSettings.SlipSettings.Where(f => f.TransactionVoucherType ==
                                                             accountSummaryItem.VoucherType)
                                    .FirstOrDefault();

                    if (firmSettingItem != null && firmSettingItem.IsPassDescriptionFromBank)
                    {
                        aciklama = string.Empty;
                    }
                }
                else
                    aciklama = accountSummaryItem.GeneralExplanation;

                netsis.HashCode = fenmeLia.LogoApp.AppHelper.Instance()
                                              .GetNetsisTrustedUpkey();

                sirket = netsis.yeniSirketWithToken(TVTTipi.vtMSSQL,
                                                    AppSettings.DbInfo.DatabaseName,
                                                    AppSettings.DbInfo.Username,
                                                    AppSettings.DbInfo.Password,
                                                    AppSettings.FirmInfo.Username,
                                                    "",
                                                    AppSettings.FirmInfo.SSOToken,
                                                    AppSettings.FirmInfo.Branch,
                                                    true);

                rs = netsis.yeniNetRS(sirket);

                // The transfer type, side and own account are fixed when the object is created.
                // EvrakYeni then gives the log record that is filled below.
                bankavirman = netsis.yeniBankaHavaleEftVirman(sirket,
                                                              tBankaHavaleEftTip,
                                                              vBorcAlacak,
                                                              netHesCode);

                bankalogTra = bankavirman.EvrakYeni();

                // Both dates take only the date part of the movement.
                bankalogTra.EffektifTarih = accountSummaryItem.Date.Date;
                bankalogTra.BnkOpTarih = accountSummaryItem.Date.Date;
                bankalogTra.NetHesKodu = netHesCode;
                bankalogTra.KarsiHesKod = tCariKodu;
                // Tutar starts as the positive amount in the movement's own currency; for foreign
                // movements it becomes the local amount further down.
                bankalogTra.Tutar = accountSummaryItem.Amount < 0
                    ? accountSummaryItem.Amount * -1
                    : accountSummaryItem.Amount;
                // Both description fields are capped at 50 characters.
                bankalogTra.YevAciklama = aciklama.Length > 50 ? aciklama.Substring(0, 50) : aciklama;
                bankalogTra.Aciklama = aciklama.Length > 50 ? aciklama.Substring(0, 50) : aciklama;
                bankalogTra.ProjeKodu = accountSummaryItem.ProjectCode;
                bankalogTra.MuhRefKod = accountSummaryItem.MuhRefCode;
                bankalogTra.PlasiyerKodu = accountSummaryItem.PlasiyerCode;
                bankalogTra.DekontNo = accountSummaryItem.DekontNo;

                // The fixed counter branch, bank and account values are set only for debit
                // customer transfers.
                if (accountSummaryItem.DebitOrCredit == "B" &&
                    tBankaHavaleEftTip == TBankaHavaleEftTip.tbCariHvl)
                {
                    bankalogTra.KarsiSubeKodu = "00001";
                    bankalogTra.KarsiBankaKodu = "0001";
                    bankalogTra.KarsiBankaHesNo = "000001";
                }

                if (accountSummaryItem.Currency != "TL" && accountSummaryItem.Currency != "TRY")
                {
                    // DovizTipi takes the SIRA number from GetNetsisCurrencyNumber, not the
                    // CurrencyType value.
                    bankalogTra.DovizTipi = GetNetsisCurrencyNumber((int)Enum.Parse(typeof(CurrencyType), accountSummaryItem.Currency));

                    var exchangeRate =
                        GetExchangeRateFromTCMB(accountSummaryItem.Currency, accountSummaryItem.Date);

                    // With 100 USD at 32.5, DovizTutar becomes 100 and Tutar 3250. The counter
                    // amounts below start from this local Tutar.
                    bankalogTra.DovizTutar = bankalogTra.Tutar;
                    bankalogTra.Tutar *= exchangeRate;

                    // Customer currency rule for a foreign-currency movement. A customer with
                    // DovizliMi "H" or empty gets counter currency 0. A foreign customer in
                    // currency 0 or in the movement's currency takes the movement's currency. Any
                    // other customer currency stops the posting.
                    if (tBankaHavaleEftTip == TBankaHavaleEftTip.tbCariHvl)
                    {
                        // A customer without a row comes back with an empty DovizliMi and takes
                        // the first branch.
                        var cariSabitDetail = GetCariSabitDetailByCariCode(accountSummaryItem.ErpCustomerCode);

                        if (cariSabitDetail.DovizliMi == "H" || string.IsNullOrEmpty(cariSabitDetail.DovizliMi))
                        {
                            bankalogTra.KarsiDovizTipi = 0;
                            bankalogTra.KarsiDovizTutar = bankalogTra.Tutar;
                        }
                        else
                        {
                            if (cariSabitDetail.DovizTipi == 0 || cariSabitDetail.DovizTipi == bankalogTra.DovizTipi)
                            {
                                bankalogTra.KarsiDovizTipi = bankalogTra.DovizTipi;
                                bankalogTra.KarsiDovizTutar = bankalogTra.Tutar;
                            }
                            else
                            {
                                // Returning here skips EvrakKaydet, so nothing is saved; finally
                                // still releases the COM objects.
                                return "Banka Hareketlerindeki Döviz Bilgisi ile Cari Döviz Tipi Uyuşmamaktadır";
                            }
                        }
                    }
                }
                else
                {
                    if (tBankaHavaleEftTip == TBankaHavaleEftTip.tbCariHvl)
                    {
                        // Only customer transfers are checked; bank transfers and tbVirman skip
                        // the customer lookup.
                        var cariSabitDetail = GetCariSabitDetailByCariCode(accountSummaryItem.ErpCustomerCode);
                        // A local-currency movement cannot post to a customer with DovizliMi "E"
                        // and a non-zero currency.
                        if (cariSabitDetail.DovizliMi == "E" && cariSabitDetail.DovizTipi != 0)
                        {
                            return "Banka Hareketlerindeki Döviz Bilgisi ile Cari Döviz Tipi Uyuşmamaktadır";
                        }
                    }
                }

                // A foreign-currency counter bank account overrides the counter values set above.
                // With the same currency it takes DovizTutar directly. With a different one, the
                // local amount is divided by that currency's rate: 3250 at 35 gives about 92.857.
                if (!string.IsNullOrEmpty(accountSummaryItem.ErpBankCode))
                {
                    // An unknown bank code gives DovizTipi 0 and leaves the counter values set
                    // above unchanged.
                    var bnkHesSabitDetail = GetBnkHesSabitDetailFromBankCode(accountSummaryItem.ErpBankCode);
                    if (bnkHesSabitDetail.DovizTipi != 0)
                    {
                        bankalogTra.KarsiDovizTipi = bnkHesSabitDetail.DovizTipi;
                        if (bankalogTra.DovizTipi == bnkHesSabitDetail.DovizTipi)
                        {
                            bankalogTra.KarsiDovizTutar = bankalogTra.DovizTutar;
                        }
                        else
                        {
                            // The account's SIRA is turned back into a CurrencyType number and
                            // then into a code through NetsisCurrencyTypes. First throws when that
                            // number has no entry, and the catch returns its message.
                            var currencyNumber = GetCurrencyNumberFromNetsisNumber(bnkHesSabitDetail.DovizTipi);
                            var exchangeCurrency = Constant.NetsisCurrencyTypes
                                .First(c => c.Key == currencyNumber).Value;
                            var exchangeRate =
                                GetExchangeRateFromTCMB(exchangeCurrency, accountSummaryItem.Date);
                            bankalogTra.KarsiDovizTutar = bankalogTra.Tutar / exchangeRate;
                            // For a local-currency movement, the own DovizTutar also takes the
                            // converted counter amount.
                            if (accountSummaryItem.Currency == "TL" || accountSummaryItem.Currency == "TRY")
                            {
                                bankalogTra.DovizTutar = bankalogTra.KarsiDovizTutar;
                            }
                        }
                    }
                }

                bankavirman.EvrakKaydet();

                // Runs after EvrakKaydet so the movement row it stamps exists. YEDEK15 is the
                // column that GetFicheNoByUniqueIdAsync, GetDescriptionByUniqueIdAsync and
                // GetSavedSafeDepositColumnsById search by UniqueId.
                var query = "UPDATE TBLBNKHESTRA SET YEDEK15 ='" + EscapeSql(accountSummaryItem.UniqueId) +
                            "' WHERE ENTEGREFKEY='" +
                            EscapeSql(bankalogTra.Entegrefkey) + "'";
                // Runs in the same session. A failure here is reported as the result message even
                // though the voucher itself is already saved.
                rs.Calistir(query);
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                resultMessage = ex.Message;
            }
            finally
            {
                if (bankavirman != null && Marshal.IsComObject(bankavirman)) Marshal.ReleaseComObject(bankavirman);
                if (rs != null && Marshal.IsComObject(rs)) Marshal.ReleaseComObject(rs);
                if (sirket != null && Marshal.IsComObject(sirket)) Marshal.ReleaseComObject(sirket);
                netsis.FreeNetsisLibrary();
                if (Marshal.IsComObject(netsis)) Marshal.ReleaseComObject(netsis);
            }

            return resultMessage;
        }

        /// <summary>
        /// Empty when the card has no row; database errors are not caught here.
        /// </summary>
        public static string GetCreditCardAck(string cardno)
        {
            var query = "select ACIKLAMA from TBLKRTMAS where KRTKODU = @cardno";
            var result = "";
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    comm.Parameters.AddWithValue("cardno", (object)cardno ?? DBNull.Value);
                    var r = comm.ExecuteReader();
                    if (r.Read())
                    {
                        result = r["ACIKLAMA"].ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Posts one movement as a cheque or bill payment dekont for each number in ErpCheckBillNo,
        /// then records each number in the voucher-number map under the movement's UniqueId.
        /// Returns an empty string on success or the exception message.
        /// </summary>
        internal static string CekSenetFisiOlustur(
            NetsisAccountSummaryData accountSummaryItem, string netHesCode)
        {
            var resultMessage = string.Empty;
            Log.Write("Method çağrıldı", LogStatus.Default);
            var netsis = new Kernel();
            Sirket sirket = null;
            DekCekSen dekCekSen = null;
            NetRS rs = null;
            try
            {
                netsis.HashCode = fenmeLia.LogoApp.AppHelper.Instance()
                                              .GetNetsisTrustedUpkey();

                sirket = netsis.yeniSirketWithToken(TVTTipi.vtMSSQL,
                                                    AppSettings.DbInfo.DatabaseName,
                                                    AppSettings.DbInfo.Username,
                                                    AppSettings.DbInfo.Password,
                                                    AppSettings.FirmInfo.Username,
                                                    "",
                                                    AppSettings.FirmInfo.SSOToken,
                                                    AppSettings.FirmInfo.Branch,
                                                    true);

                rs = netsis.yeniNetRS(sirket);

                var aciklama = string.Empty;

                if (string.IsNullOrEmpty(accountSummaryItem.GeneralExplanation))
                {
                    aciklama = accountSummaryItem.Description;

                    var firmSettingItem =
                        FirmSettings.SlipSettings.Where(f => f.TransactionVoucherType ==
                                                             accountSummaryItem.VoucherType)
                                    .FirstOrDefault();

                    if (firmSettingItem != null && firmSettingItem.IsPassDescriptionFromBank)
                    {
                        aciklama = string.Empty;
                    }
                }
                else
                    aciklama = accountSummaryItem.GeneralExplanation;

                // ErpCheckBillNo may hold several numbers separated by ';'. Each one is posted as
                // its own dekont, and each carries the item's full amount.
                var erpCheckBillNos = accountSummaryItem.ErpCheckBillNo.Split(';');
                // A null ErpCheckBillNo throws at the Split above, and a value without ';' gives a
                // single pass. For a voucher type other than Check or Bill, dekCekSen stays null
                // and the first property write throws into the catch.
                foreach (var erpCheckBillNo in erpCheckBillNos)
                {
                    // Reset on every pass. For Check and Bill, the matching branch below sets both
                    // values again.
                    var voucherTypeDetailNo = 1;
                    var voucherTypeDetail =
                        NetOpenX50.TCekSenType.csMCEK;
                    // Each pass creates a new dekont object: a cheque dekont for Check and a bill
                    // dekont for Bill.
                    if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Check)
                    {
                        // "A" selects csMCEK or csMSEN, and any other side selects csBCEK or
                        // csBSEN. The payment call further down follows from this choice.
                        voucherTypeDetail =
                            accountSummaryItem.DebitOrCredit == "A"
                                ? NetOpenX50.TCekSenType.csMCEK
                                : NetOpenX50.TCekSenType.csBCEK;
                        dekCekSen = netsis.yeniCSDekont(sirket,
                                                        TDekCSTip.csCek);
                        // Detail numbers: 1 for csMCEK, 2 for csBCEK, 3 for csMSEN, 4 for csBSEN.
                        // The ByUniqueId lookups rebuild the same number from the debit/credit
                        // side, and GetCheckBillDekontFromTable also compares it with CEKSENTIP.
                        voucherTypeDetailNo = voucherTypeDetail == NetOpenX50.TCekSenType.csMCEK ? 1 : 2;
                    }

                    if (accountSummaryItem.VoucherType == (int)TransactionVoucherType.Bill)
                    {
                        voucherTypeDetail =
                            accountSummaryItem.DebitOrCredit == "A"
                                ? NetOpenX50.TCekSenType.csMSEN
                                : NetOpenX50.TCekSenType.csBSEN;

                        dekCekSen = netsis.yeniCSDekont(sirket,
                                                        TDekCSTip.csSenet);
                        voucherTypeDetailNo = voucherTypeDetail == NetOpenX50.TCekSenType.csMSEN ? 3 : 4;
                    }

                    dekCekSen.Proje_Kodu = accountSummaryItem.ProjectCode;
                    dekCekSen.Plasiyer_Kodu = accountSummaryItem.PlasiyerCode;
                    dekCekSen.ReferansKodu = accountSummaryItem.MuhRefCode;

                    dekCekSen.Tutar = accountSummaryItem.Amount < 0
                        ? accountSummaryItem.Amount * -1
                        : accountSummaryItem.Amount;
                    if (accountSummaryItem.Currency != "TL" && accountSummaryItem.Currency != "TRY")
                    {
                        dekCekSen.DovizTipi =
                            (short)
                            GetNetsisCurrencyNumber(
                            (int)
                            Enum.Parse(typeof(CurrencyType), accountSummaryItem.Currency));

                        // Only the rate is set here; Tutar stays in the transaction currency.
                        dekCekSen.DovizKuru =
                            GetExchangeRateFromTCMB(accountSummaryItem.Currency, accountSummaryItem.Date);
                    }

                    dekCekSen.SC_NO = erpCheckBillNo;
                    dekCekSen.Seri = accountSummaryItem.DekontSeriNo;
                    dekCekSen.Dekont_Tarihi = accountSummaryItem.Date.Date;
                    dekCekSen.Islem_Tarihi = accountSummaryItem.Date.Date;
                    dekCekSen.Aciklama = aciklama.Length > 50
                        ? aciklama.Substring(0, 50)
                        : aciklama;
                    dekCekSen.Fisno = erpCheckBillNo;

                    // csMCEK/csMSEN are paid through CSDOdeme. The bank comes from the record's
                    // SC_VERILENK, and netHesCode is the transfer account. csBCEK/csBSEN go
                    // through BCSDOdeme with netHesCode as the bank.
                    if (voucherTypeDetail == NetOpenX50.TCekSenType.csMCEK ||
                        voucherTypeDetail == NetOpenX50.TCekSenType.csMSEN)
                    {
                        // GetCheckBillFromTable has no catch. A missing row gives an empty
                        // ScVerilenK, while a database error stops the posting through the outer
                        // catch.
                        var checkBill = GetCheckBillFromTable(voucherTypeDetail, erpCheckBillNo);

                        dekCekSen.Banka_Kodu = checkBill.ScVerilenK;
                        dekCekSen.VirmanHesapKodu = netHesCode;
                        dekCekSen.CSDOdeme(voucherTypeDetail);
                    }

                    if (voucherTypeDetail == NetOpenX50.TCekSenType.csBCEK ||
                        voucherTypeDetail == NetOpenX50.TCekSenType.csBSEN)
                    {
                        dekCekSen.C_M = "B";
                        dekCekSen.Banka_Kodu = netHesCode;
                        dekCekSen.BCSDOdeme(voucherTypeDetail);
                    }

                    // One map row per cheque or bill number links the bank service UniqueId to
                    // that number. GetFicheNoByUniqueIdAsync reads these rows back.
                    // GetCheckBillDekontFromTable reads them by joining on FISNO, which is set to
                    // the same number above. Rows are written as each number is posted, so a
                    // failure part way leaves the earlier numbers posted and mapped.
                    var voucherNumberMap = VoucherNumberMap.Instance(AppSettings.DbInfo.Connection, Log);
                    // The map row is inserted only after the payment call returns, so a number
                    // whose payment throws gets no row.
                    voucherNumberMap.InsertTable(new VoucherNumberMapModel
                    {
                        BankMWUniqueId = accountSummaryItem.UniqueId,
                        ErpUniqueId = erpCheckBillNo,
                        VoucherType = accountSummaryItem.VoucherType,
                        VoucherTypeDetail = voucherTypeDetailNo
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                resultMessage = ex.Message;
            }
            finally
            {
                if (dekCekSen != null && Marshal.IsComObject(dekCekSen)) Marshal.ReleaseComObject(dekCekSen);
                if (rs != null && Marshal.IsComObject(rs)) Marshal.ReleaseComObject(rs);
                if (sirket != null && Marshal.IsComObject(sirket)) Marshal.ReleaseComObject(sirket);
                netsis.FreeNetsisLibrary();
                if (Marshal.IsComObject(netsis)) Marshal.ReleaseComObject(netsis);
            }

            return resultMessage;
        }

        /// <summary>
        /// Posts a movement as a cash (till) bank operation on ErpSafeDepositCode against bank
        /// account ErpBankCode. It then stamps the bank movement that the operation created with
        /// the UniqueId. Returns an empty string on success or the exception message.
        /// </summary>
        internal static string KasaFisiOlustur(NetsisAccountSummaryData accountSummaryItem)
        {
            var resultMessage = string.Empty;
            Log.Write("Method çağrıldı", LogStatus.Default);
            var netsis = new Kernel();
            Sirket sirket = null;
            Kasa kasa = null;
            NetRS rs = null;
            try
            {
                netsis.HashCode = fenmeLia.LogoApp.AppHelper.Instance()
                                              .GetNetsisTrustedUpkey();

                sirket = netsis.yeniSirketWithToken(TVTTipi.vtMSSQL,
                                                    AppSettings.DbInfo.DatabaseName,
                                                    AppSettings.DbInfo.Username,
                                                    AppSettings.DbInfo.Password,
                                                    AppSettings.FirmInfo.Username,
                                                    "",
                                                    AppSettings.FirmInfo.SSOToken,
                                                    AppSettings.FirmInfo.Branch,
                                                    true);

                rs = netsis.yeniNetRS(sirket);

                var aciklama = string.Empty;

                if (string.IsNullOrEmpty(accountSummaryItem.GeneralExplanation))
                {
                    aciklama = accountSummaryItem.Description;

                    var firmSettingItem =
                        FirmSettings.SlipSettings.Where(f => f.TransactionVoucherType ==
                                                             accountSummaryItem.VoucherType)
                                    .FirstOrDefault();

                    if (firmSettingItem != null && firmSettingItem.IsPassDescriptionFromBank)
                    {
                        aciklama = string.Empty;
                    }
                }
                else
                    aciklama = accountSummaryItem.GeneralExplanation;

                kasa = netsis.yeniKasa(sirket);
                kasa.KsMas_Kod = accountSummaryItem.ErpSafeDepositCode;
                // IO "G" for a "B" movement and "C" otherwise, the same mapping
                // GenerateFisNoForSafeDeposit uses.
                kasa.IO =
                    accountSummaryItem.DebitOrCredit == "B"
                        ? "G"
                        : "C";
                // Tip "B" is also the TIP value that GenerateFisNoForSafeDeposit numbers within,
                // so these slips continue that sequence.
                kasa.Tip = "B";
                // ErpBankCode goes into Kod, which GetSavedSafeDepositColumnsById later reads back
                // as slot 1.
                kasa.Kod = accountSummaryItem.ErpBankCode;
                // The amount is written as a positive value; IO carries the direction.
                kasa.Tutar =
                    accountSummaryItem.Amount < 0 ? accountSummaryItem.Amount * -1 : accountSummaryItem.Amount;
                // The number is chosen before Islem runs. The same value is then the BELGENO the
                // update below searches for.
                kasa.Fisno = GenerateFisNoForSafeDeposit(
                    accountSummaryItem.DebitOrCredit == "B");

                if (accountSummaryItem.Currency != "TL" && accountSummaryItem.Currency != "TRY")
                {
                    var currencyNumber =
                        GetNetsisCurrencyNumber(
                        (int)
                        Enum.Parse(typeof(CurrencyType), accountSummaryItem.Currency));

                    // Narrowed to short for the Kasa property, as in CekSenetFisiOlustur.
                    kasa.DovizTipi = (short)currencyNumber;

                    var exchangeRate = GetExchangeRateFromTCMB(accountSummaryItem.Currency, accountSummaryItem.Date);

                    // DovizTut keeps the original amount, Tutar becomes local, and Kur stores the
                    // rate.
                    kasa.DovizTut = kasa.Tutar;
                    kasa.Tutar *= exchangeRate;
                    kasa.Kur = exchangeRate;
                }

                kasa.Plasiyer_Kodu = accountSummaryItem.PlasiyerCode;
                kasa.Proje_Kodu = accountSummaryItem.ProjectCode;
                kasa.ReferansKodu = accountSummaryItem.MuhRefCode;
                kasa.Aciklama = aciklama;
                kasa.BankaAciklama = aciklama;
                kasa.Tarih = accountSummaryItem.Date.Date;

                kasa.Islem(TKasaIslem.tkBankaHareket);

                // The cash operation writes its own bank movement. That movement is found by
                // HARTURU = 4, the opposite side, and BELGENO equal to the cash slip number. For
                // example, a "B" movement (IO "G") is matched to the bank row with BA 'A'.
                var query = "UPDATE TBLBNKHESTRA SET YEDEK15 ='" + EscapeSql(accountSummaryItem.UniqueId) +
                            "' WHERE " +
                            "HARTURU = 4 AND " +
                            "BA='" + (accountSummaryItem.DebitOrCredit == "B"
                                ? "A"
                                : "B") + "' AND " +
                            "BELGENO='" + EscapeSql(kasa.Fisno) + "'";
                rs.Calistir(query);
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
                resultMessage = ex.Message;
            }
            finally
            {
                if (kasa != null && Marshal.IsComObject(kasa)) Marshal.ReleaseComObject(kasa);
                if (rs != null && Marshal.IsComObject(rs)) Marshal.ReleaseComObject(rs);
                if (sirket != null && Marshal.IsComObject(sirket)) Marshal.ReleaseComObject(sirket);
                netsis.FreeNetsisLibrary();
                if (Marshal.IsComObject(netsis)) Marshal.ReleaseComObject(netsis);
            }

            return resultMessage;
        }

        /// <summary>
        /// Reads one row from the table for tCekSenType, by cheque number or by series.
        /// CekSenetFisiOlustur passes only the number. Database errors are not caught here.
        /// </summary>
        public static CheckBillModel GetCheckBillFromTable(
            NetOpenX50.TCekSenType tCekSenType, string erpCheckBillNo = null, string cekSeri = null)
        {
            // Same table naming as GetCheckBills. An empty model is returned when no row matches.
            var query = "SELECT TOP 1 * FROM TBL" + tCekSenType.ToString()
                                                               .Substring(2) + " WHERE ";
            if (!string.IsNullOrEmpty(erpCheckBillNo))
            {
                query += "SC_NO = @erpCheckBillNo";
            }
            if (!string.IsNullOrEmpty(cekSeri))
            {
                query += "CEKSERI = @cekSeri";
            }

            // Returned empty when no row matches, so callers get empty strings and default values
            // rather than null.
            var result = new CheckBillModel();
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    comm.Parameters.AddWithValue("erpCheckBillNo", (object)erpCheckBillNo ?? DBNull.Value);
                    comm.Parameters.AddWithValue("cekSeri", (object)cekSeri ?? DBNull.Value);
                    var r = comm.ExecuteReader();
                    if (r.Read())
                    {
                        result.CheckBillNo = r["SC_NO"].ToString();
                        result.DueDate = Convert.ToDateTime(r["VADETRH"]);
                        result.Amount = Convert.ToDouble(r["TUTAR"]);
                        result.SeriNo = r["CEKSERI"].ToString();
                        result.PlasiyerCode = r["PLASIYER_KODU"].ToString();
                        result.ProjectCode = r["PROJE_KODU"].ToString();
                        result.ScVerilenK = r["SC_VERILENK"].ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the dekont rows that CekSenetFisiOlustur produced for a UniqueId, joining
        /// TBLCEKSENDEK to the voucher-number map on FISNO.
        /// </summary>
        public static List<CheckBillModel> GetCheckBillDekontFromTable(string uniqueId, int voucherTypeDetail)
        {
            // voucherTypeDetail is compared with both the map's VoucherTypeDetail and CEKSENTIP,
            // so both use the 1 to 4 numbering. It is an int, so the concatenation adds only
            // digits.
            var query = "SELECT " +
                "* FROM TBLCEKSENDEK AS ceksen " +
                "INNER JOIN WELRIDOR_VOUCHERNUMBERMAP AS numMap ON ceksen.FISNO = numMap.ErpUniqueId " +
                "WHERE BankMWUniqueId=@uniqueId AND VoucherTypeDetail= " +
                voucherTypeDetail.ToString() + " AND ceksen.CEKSENTIP = " +
                voucherTypeDetail.ToString();

            var result = new List<CheckBillModel>();
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    // A null uniqueId is sent as DBNull, which matches no map row, so the list
                    // comes back empty.
                    comm.Parameters.AddWithValue("uniqueId", (object)uniqueId ?? DBNull.Value);
                    var r = comm.ExecuteReader();
                    while (r.Read())
                    {
                        result.Add(new CheckBillModel
                        {
                            CheckBillNo = r["SC_NO"].ToString(),
                            ScVerilenK = r["SC_VERILENK"].ToString(),
                            BankaKodu = r["BANKAKODU"].ToString(),
                            PlasiyerCode = r["DEKPLASKODU"].ToString(),
                            ProjectCode = r["DEKPROJEKODU"].ToString(),
                            MuhRefCode = r["DEKREFKODU"].ToString(),
                            VirmanHesapKodu = r["VIRMANHES_KOD"].ToString(),
                            BorcCariKodu = r["BORCCARI_KODU"].ToString(),
                            Description = r["DEKONTACIK"].ToString()
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Shows the ERP lookup over CARIANA with code, name and address columns and returns the
        /// value in result_Data. JObject.Parse throws when OpenLookUp returns null or text that is
        /// not a JSON object.
        /// </summary>
        public static string GetErpCustomerCodeFromLookUp()
        {
            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Cari Kodu", FieldName = "CARI_KOD", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Cari Ismi", FieldName = "CARI_ISIM", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Cari Adres", FieldName = "CARI_ADRES", FieldType = 1,
            });

            netlookup.LookUpCation = "Cari Rehber";
            netlookup.ReturnIndex = 1;
            netlookup.ViewName = "CARIANA";

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            // OpenLookUp returns JSON whose result_Data holds the value of the ReturnIndex column.
            dynamic obj = JObject.Parse(result);

            // result_Data is read dynamically and converted to string at run time; a missing key
            // gives null.
            return obj.result_Data;
        }

        /// <summary>
        /// Shows the bank account lookup over BNKHESSABITOTRALL and returns the chosen value. The
        /// list is filtered against the TCMB bank code of netHesCode.
        /// </summary>
        public static string GetErpBankCodeFromLookUp(string netHesCode, int voucherType)
        {
            // Queried before the dialog opens and outside any try, so a database error reaches the
            // caller.
            var tcmbBankaKodu = GetTcmbBankaKodu(netHesCode);

            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Banka Hesap Kodu", FieldName = "NETHESKODU", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Aciklama", FieldName = "ACIKLAMA", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Banka Kodu", FieldName = "NETBANKAKODU", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Banka İsmi", FieldName = "NETBANKAISMI", FieldType = 1,
            });

            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Iban No", FieldName = "IBANNO", FieldType = 1,
            });

            netlookup.LookUpCation = "Banka Hesaplari Rehber";
            netlookup.ReturnIndex = 1;
            netlookup.ViewName = "BNKHESSABITOTRALL";

            // Type 1 lists accounts whose TCMB bank code differs from netHesCode's; type 2 lists
            // other accounts with the same code. Other types get no filter.
            if (voucherType == (int)TransactionVoucherType.HavaleEft)
            {
                netlookup.WhereClause =
                    "(((HESAPTIPI=0 OR HESAPTIPI=14 OR HESAPTIPI=7) AND TCMBBANKAKODU<>'" + EscapeSql(tcmbBankaKodu) +
                    "') AND (BNKHESSABITOTRALL.KILIT <> 'E'))";
            }

            if (voucherType == (int)TransactionVoucherType.Transfer)
            {
                netlookup.WhereClause =
                    "(((HESAPTIPI=0 OR HESAPTIPI=14 OR HESAPTIPI=7) AND NETHESKODU<>'" + EscapeSql(netHesCode) +
                    "' AND TCMBBANKAKODU='" + EscapeSql(tcmbBankaKodu) + "') AND (BNKHESSABITOTRALL.KILIT <> 'E'))";
            }

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            dynamic obj = JObject.Parse(result);

            return obj.result_Data;
        }

        /// <summary>
        /// Project lookup over PROJE, limited to rows with TUR 'M'. It returns result_Data like the
        /// other lookups.
        /// </summary>
        public static string GetProjectCodeFromLookUp()
        {
            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Proje Kodu", FieldName = "PROJE_KODU", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Aciklama", FieldName = "PROJE_ACIKLAMA", FieldType = 1,
            });

            netlookup.LookUpCation = "Proje Kodlari";
            netlookup.ReturnIndex = 1;
            netlookup.ViewName = "PROJE";
            netlookup.WhereClause = "TUR='M'";

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            dynamic obj = JObject.Parse(result);

            return obj.result_Data;
        }

        /// <summary>
        /// Accounting reference lookup over MUHAREF. The branch number is inlined as an integer.
        /// </summary>
        public static string GetMuhRefCodeFromLookUp()
        {
            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Muhasebe Ref. Kodu", FieldName = "GRUP_KOD", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Isim", FieldName = "GRUP_ISIM ", FieldType = 1,
            });

            netlookup.LookUpCation = "Muhasebe Referans Kodlari";
            netlookup.ReturnIndex = 1;
            netlookup.ViewName = "MUHAREF";
            // Rows shared by all branches (-1) plus those of the current branch.
            netlookup.WhereClause = "SUBE_KODU=-1 OR SUBE_KODU=" + AppSettings.FirmInfo.Branch.ToString();

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            dynamic obj = JObject.Parse(result);

            return obj.result_Data;
        }

        /// <summary>
        /// Lookup over CARIPLASIYER with no filter; returns result_Data.
        /// </summary>
        public static string GetPlasiyerCodeFromLookUp()
        {
            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Plasiyer Kodu", FieldName = "PLASIYER_KODU", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Aciklama", FieldName = "PLASIYER_ACIKLAMA", FieldType = 1,
            });

            netlookup.LookUpCation = "Plasiyer Kodlari";
            netlookup.ReturnIndex = 1;
            netlookup.ViewName = "CARIPLASIYER";

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            dynamic obj = JObject.Parse(result);

            return obj.result_Data;
        }

        /// <summary>
        /// Card lookup over KRTMAS. Its fields use FieldType 0, while most lookups here use 1.
        /// </summary>
        public static string GetCreditCardNoFromLookUp()
        {
            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Kart Kodu", FieldName = "KRTKODU", FieldType = 0,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Aciklama", FieldName = "ACIKLAMA", FieldType = 0,
            });

            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Banka Kodu", FieldName = "NETBANKAKODU", FieldType = 0,
            });

            netlookup.LookUpCation = "Kredi Karti Rehber";
            netlookup.ReturnIndex = 1;
            netlookup.ViewName = "KRTMAS";

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            dynamic obj = JObject.Parse(result);

            return obj.result_Data;
        }

        /// <summary>
        /// Till lookup over KASAMAS. The DOVIZTIPI filter applies only when isTL is set.
        /// </summary>
        public static string GetSafeDepositCodeFromLookUp(bool isTL = false)
        {
            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Kasa Kodu", FieldName = "KSMAS_KOD", FieldType = 0,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Kasa Adı", FieldName = "KSMAS_NAME", FieldType = 0,
            });

            netlookup.LookUpCation = "Kasa Kodu Rehber";
            netlookup.ReturnIndex = 1;
            // isTL limits the list to tills with DOVIZTIPI 0.
            if (isTL)
                netlookup.WhereClause = "DOVIZTIPI = 0";

            netlookup.ViewName = "KASAMAS";

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            dynamic obj = JObject.Parse(result);

            return obj.result_Data;
        }

        /// <summary>
        /// Reads YEDEK11 from TBLPARAM for the shared (-1) or the current branch. TOP 1 without
        /// ORDER BY takes whichever of those rows the server returns first. Database errors reach
        /// the caller.
        /// </summary>
        internal static bool IsOpenProjectApp()
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var query = "SELECT TOP 1 YEDEK11 FROM TBLPARAM WHERE SUBE_KODU=-1 OR SUBE_KODU=" +
                        AppSettings.FirmInfo.Branch.ToString();
            var result = string.Empty;
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    var r = comm.ExecuteReader();
                    while (r.Read())
                    {
                        result = r["YEDEK11"].ToString();
                    }
                }
            }

            // The feature counts as enabled only when the value is exactly "E".
            return result == "E";
        }

        /// <summary>
        /// Reads REF from TBLMUHAPRM joined to TBLSUBELER on ISLETME_KODU for the shared or the
        /// current branch. It follows the same TOP 1 rule and "E" test as IsOpenProjectApp.
        /// </summary>
        internal static bool IsOpenMuhRefApp()
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);

            var query =
                "SELECT TOP 1 MUH.REF FROM TBLMUHAPRM AS MUH INNER JOIN TBLSUBELER AS SUBE ON MUH.ISLETME_KODU = SUBE.ISLETME_KODU WHERE SUBE.SUBE_KODU=-1 OR SUBE.SUBE_KODU="
                + AppSettings.FirmInfo.Branch;
            var result = string.Empty;
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    var r = comm.ExecuteReader();
                    while (r.Read())
                    {
                        result = r["REF"].ToString();
                    }
                }
            }

            return result == "E";
        }

        /// <summary>
        /// Reads PLASIYER_VAR from TBLPARAM with the same branch filter, TOP 1 rule and "E" test as
        /// IsOpenProjectApp.
        /// </summary>
        internal static bool IsOpenPlasiyerApp()
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var query = "SELECT TOP 1 PLASIYER_VAR FROM TBLPARAM WHERE SUBE_KODU=-1 OR SUBE_KODU=" +
                        AppSettings.FirmInfo.Branch.ToString();
            var result = string.Empty;
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    var r = comm.ExecuteReader();
                    while (r.Read())
                    {
                        result = r["PLASIYER_VAR"].ToString();
                    }
                }
            }
            return result == "E";
        }

        /// <summary>
        /// NETSIS..KUR maps NETSISSIRA to the company's SIRA, returning 0 when no row exists.
        /// GetCurrencyNumberFromNetsisNumber does the reverse.
        /// </summary>
        internal static int GetNetsisCurrencyNumber(int currency)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            // currency is an int, so inlining it adds only digits to the SQL.
            var query = "SELECT TOP 1 SIRA FROM NETSIS..KUR WHERE NETSISSIRA=" + currency.ToString();
            var result = 0;
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    var r = comm.ExecuteReader();
                    while (r.Read())
                    {
                        result = Convert.ToInt32(r["SIRA"].ToString());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reverse of GetNetsisCurrencyNumber: SIRA in, NETSISSIRA out, and 0 when the KUR table
        /// has no row. Database errors are not caught.
        /// </summary>
        internal static int GetCurrencyNumberFromNetsisNumber(int currency)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            var query = "SELECT TOP 1 NETSISSIRA FROM NETSIS..KUR WHERE SIRA=" + currency.ToString();
            var result = 0;
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    var r = comm.ExecuteReader();
                    while (r.Read())
                    {
                        result = Convert.ToInt32(r["NETSISSIRA"].ToString());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the IBAN, account number and currency SIRA of one ERP bank account by NETHESKODU.
        /// NetHesKodu is copied from the argument, not from the row.
        /// </summary>
        private static BnkHesSabitDetail GetBnkHesSabitDetailFromBankCode(string erpBankCode)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            try
            {
                var query = "SELECT TOP 1 * FROM TBLBNKHESSABIT WHERE NETHESKODU= @erpBankCode";
                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        comm.Parameters.AddWithValue("erpBankCode", (object)erpBankCode ?? DBNull.Value);
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            // The first row is returned. An empty model with DovizTipi 0 comes
                            // back when there is no row or an error.
                            return new BnkHesSabitDetail
                            {
                                IbanNo = r["IBANNO"].ToString(),
                                BankaHesNo = r["BANKAHESNO"].ToString(),
                                DovizTipi = Convert.ToInt32(r["DOVIZTIPI"].ToString()),
                                NetHesKodu = erpBankCode
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return new BnkHesSabitDetail();
        }

        /// <summary>
        /// Reads DOVIZLIMI and DOVIZ_TIPI for one customer. A NULL DOVIZ_TIPI makes Convert throw;
        /// that is logged and the empty model is returned.
        /// </summary>
        private static CariSabitDetail GetCariSabitDetailByCariCode(string erpCariCode)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);
            try
            {
                var query =
                    "SELECT TOP 1 DOVIZ_TIPI, DOVIZLIMI  FROM TBLCASABIT WHERE CARI_KOD= @erpCariCode";
                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        comm.Parameters.AddWithValue("erpCariCode", (object)erpCariCode ?? DBNull.Value);
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            // An empty DovizliMi is returned when there is no row, and
                            // HavaleEftVirmanFisiOlustur treats that as not foreign.
                            return new CariSabitDetail
                                {
                                    DovizliMi = r["DOVIZLIMI"].ToString(),
                                    DovizTipi = Convert.ToInt32(r["DOVIZ_TIPI"].ToString())
                                };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return new CariSabitDetail();
        }

        /// <summary>
        /// Account code lookup over MUPLAN for the shared or the current branch; returns
        /// result_Data.
        /// </summary>
        public static string GetErpAccountingCodeFromLookUp()
        {
            var netlookup = new NetsisNetLookUp();
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Hesap Kodu", FieldName = "HESAP_KODU", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Hesap Adı", FieldName = "HS_ADI", FieldType = 1,
            });
            netlookup.LookUpFields.Add(new NetsisLookUpFields
            {
                FieldCaption = "Tipi", FieldName = "AGM", FieldType = 1,
            });
            netlookup.LookUpCation = "Muhasebe Kodlari";
            netlookup.ReturnIndex = 1;
            netlookup.ViewName = "MUPLAN";
            netlookup.WhereClause = "SUBE_KODU=-1 OR SUBE_KODU=" + AppSettings.FirmInfo.Branch.ToString();

            var result = fenmeLia.LogoApp.AppHelper.Instance()
                                            .OpenLookUp(netlookup);

            dynamic obj = JObject.Parse(result);

            return obj.result_Data;
        }

        /// <summary>
        /// Posts the cached AccessToken to dashboard/GetSettings and returns the parsed
        /// FirmSettings. It does not assign the FirmSettings field that the posting methods read.
        /// </summary>
        public static async Task<FirmSettings> GetFirmSettingsFromLogoCcAsync()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Log.Write("Method çağrıldı.", LogStatus.Default);

            var postUrl = AppSettings.LoginSettings.Connection + "dashboard/GetSettings";
            // Never returns null: empty settings on a null response or on error.
            var resultModel = new FirmSettings();
            // Sends AccessToken as cached, so GetTokenAsync must have succeeded before this call.
            var httpRequestMessage = new HttpRequestMessage
            {
                Content = new StringContent("{token: '" + AccessToken + "'}", Encoding.UTF8, "application/json"),
                RequestUri = new Uri(postUrl),
                Method = HttpMethod.Post
            };

            try
            {
                var response = await client.SendAsync(httpRequestMessage);

                var result = await response.Content
                                           .ReadAsStringAsync();

                // Parsed before logging, so a body that fails to parse is never logged and the
                // empty settings are returned.
                resultModel = JsonConvert.DeserializeObject<FirmSettings>(result);

                Log.Write("Response: " + result, LogStatus.Verbose);

                if (resultModel == null)
                {
                    resultModel = new FirmSettings();
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return resultModel;
        }

        /// <summary>
        /// Sends the same request as GetFirmSettingsFromLogoCcAsync to dashboard/GetLicenseEndDate
        /// and returns the parsed PackageModel.
        /// </summary>
        public static async Task<PackageModel> GetLicenseEndDateFromLogoCcAsync()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Log.Write("Method çağrıldı.", LogStatus.Default);

            var postUrl = AppSettings.LoginSettings.Connection + "dashboard/GetLicenseEndDate";
            // Null on failure.
            PackageModel resultModel = null;
            var httpRequestMessage = new HttpRequestMessage
            {
                Content = new StringContent("{token: '" + AccessToken + "'}", Encoding.UTF8, "application/json"),
                RequestUri = new Uri(postUrl),
                Method = HttpMethod.Post
            };

            try
            {
                var response = await client.SendAsync(httpRequestMessage);

                var result = await response.Content
                                           .ReadAsStringAsync();

                resultModel = JsonConvert.DeserializeObject<PackageModel>(result);

                // Interpolation logs resultModel's ToString, which is the type name unless
                // PackageModel overrides it.
                Log.Write($"Response: {resultModel}", LogStatus.Verbose);
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return resultModel;
        }

        /// <summary>
        /// Runs the action on the control's UI thread when needed; Invoke blocks until it finishes.
        /// InvokeRequired is false before the handle exists, and the action then runs on the
        /// calling thread.
        /// </summary>
        public static void RunThreadSafely(Action action, Control control)
        {
            if (control.InvokeRequired)
            {
                // Invoke rethrows an exception raised by action on the calling thread.
                control.Invoke(new Action(() => { action(); }));
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Finds the description stored with a movement already posted for a UniqueId, resolving
        /// the voucher type the same way as GetFicheNoByUniqueIdAsync. For cheques and bills it
        /// reads DEKONTACIK through the voucher-number map first, and then falls back to the
        /// movement queries.
        /// </summary>
        public static async Task<string> GetDescriptionByUniqueIdAsync(
            string uniqueId, TransactionVoucherType transactionVoucherType, string debitOrCredit)
        {
            // A type stored in VoucherTypeTable for this UniqueId takes precedence over the type
            // passed in.
            var voucherType = await VoucherTypeTable.GetVoucherTypeAsync(uniqueId).ConfigureAwait(false) ??
                              (int)transactionVoucherType;

            var description = string.Empty;
            // Only "Credit" and "Alacak" count as the credit side here, giving 1 or 3; any other
            // value gives 2 or 4.
            if (voucherType == (int)TransactionVoucherType.Check || voucherType == (int)TransactionVoucherType.Bill)
            {
                int voucherTypeDetail = 1;
                if (voucherType == (int)TransactionVoucherType.Check)
                    voucherTypeDetail = (debitOrCredit == "Credit" || debitOrCredit == "Alacak") ? 1 : 2;

                if (voucherType == (int)TransactionVoucherType.Bill)
                    voucherTypeDetail = (debitOrCredit == "Credit" || debitOrCredit == "Alacak") ? 3 : 4;

                var checkBillModels = GetCheckBillDekontFromTable(uniqueId, voucherTypeDetail);
                if (checkBillModels.Any())
                {
                    // With several cheque or bill rows, only the first row's DEKONTACIK is
                    // returned.
                    return checkBillModels.FirstOrDefault()
                                          .Description;
                }
            }

            // The default query covers HavaleEft, Transfer and any other type: the transfer log's
            // ACIKLAMA for the stamped movement.
            var query =
                "SELECT dbo.TRK(logtra.ACIKLAMA) as ACIKLAMA FROM TBLBNKLOGTRA logtra INNER JOIN TBLBNKHESTRA hestra ON logtra.ENTEGREFKEY = hestra.ENTEGREFKEY WHERE hestra.YEDEK15=@uniqueId";
            // Other and CreditCard read the dekont line's ACIKLAMA1. SafeDeposit
            // reads ACIKLAMA from the movement itself.
            if (voucherType == (int)TransactionVoucherType.Other ||
                voucherType == (int)TransactionVoucherType.CreditCard)
            {
                query = "SELECT dbo.TRK(ACIKLAMA1) AS ACIKLAMA FROM TBLDEKOTRA dekotra INNER JOIN TBLBNKHESTRA hestra ON dekotra.ENTEGREFKEY = hestra.ENTEGREFKEY WHERE hestra.YEDEK15=@uniqueId";
            }
            else if (voucherType == (int)TransactionVoucherType.SafeDeposit)
            {
                query = "SELECT dbo.TRK(ACIKLAMA) AS ACIKLAMA FROM TBLBNKHESTRA WHERE YEDEK15=@uniqueId";
            }

            try
            {
                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) await conn.OpenAsync().ConfigureAwait(false);

                    using (var comm = new SqlCommand(query, conn))
                    {
                        comm.Parameters.AddWithValue("uniqueId", uniqueId);

                        using (var r = await comm.ExecuteReaderAsync().ConfigureAwait(false))
                        {
                            while (await r.ReadAsync().ConfigureAwait(false))
                            {
                                // With several rows, the last one read wins. The result is empty
                                // on no match or error.
                                description = r["ACIKLAMA"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return description;
        }

        /// <summary>
        /// Reads back the TBLKASA row joined to the movement that KasaFisiOlustur stamped. With
        /// several matching rows, the last one read fills every slot.
        /// </summary>
        public static string[] GetSavedSafeDepositColumnsById(string uniqueId)
        {
            // Slots: 0 KSMAS_KOD, 1 KOD, 2 PLASIYER_KODU, 3 PROJE_KODU, 4 REFKOD. All stay null
            // when no row matches. The cash row links to the movement through FISNO = BELGENO.
            var results = new string[5];

            Log.Write("Method çağrıldı.", LogStatus.Default);

            try
            {
                var query =
                    "SELECT * FROM TBLKASA kasa INNER JOIN TBLBNKHESTRA hestra ON kasa.FISNO = hestra.BELGENO WHERE hestra.YEDEK15=@uniqueId";

                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        comm.Parameters.AddWithValue("uniqueId", uniqueId);
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            results[0] = r["KSMAS_KOD"].ToString();
                            results[1] = r["KOD"].ToString();
                            results[2] = r["PLASIYER_KODU"].ToString();
                            results[3] = r["PROJE_KODU"].ToString();
                            results[4] = r["REFKOD"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return results;
        }

        /// <summary>
        /// Picks the next cash slip number for KasaFisiOlustur by reading the highest numeric FISNO
        /// already stored for the same direction.
        /// </summary>
        internal static string GenerateFisNoForSafeDeposit(bool isDebit)
        {
            Log.Write("Method çağrıldı.", LogStatus.Default);

            // isDebit maps to IO 'G' and otherwise to 'C', the same as kasa.IO in KasaFisiOlustur.
            // Both values are fixed literals inlined into the SQL.
            var borcAlacak = isDebit ? "'G'" : "'C'";

            // Each direction has its own sequence: only numeric FISNO values of TIP 'B' rows with
            // the same IO are considered. If the highest is "41" the result is "42". With no rows,
            // or on a database error, the result is "1".
            var query = $"SELECT TOP 1 FISNO FROM TBLKASA WHERE ISNUMERIC(FISNO)=1 AND TIP = 'B' AND IO = {borcAlacak}" +
                        " ORDER BY CAST(FISNO AS INT) DESC";

            var lastFisNo = string.Empty;
            var iFisNo = 0;
            try
            {
                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            lastFisNo = r["FISNO"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            if (int.TryParse(lastFisNo, out iFisNo))
            {
                return (iFisNo + 1).ToString();
            }

            return "1";
        }

        /// <summary>
        /// Matches the movement description against the cached bank accounts for HavaleEft and
        /// Transfer. It returns an empty string, not null, when nothing matches, and
        /// GetMatchedBankCodeByIbanOrAccountNoAsync converts that to null.
        /// </summary>
        private static string GetErpBankCodeFromErpByDescription(
            string description,
            TransactionVoucherType voucherType,
            string openNetHesCode)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(description))
            {
                // Read from the database on every call and outside any try, so a database error
                // here reaches the caller.
                var tcmbBankaKodu = GetTcmbBankaKodu(openNetHesCode);
                // Needs SetBnkHesSabits first; before that, or with no accounts, the result is
                // empty.
                if (BnkHesSabits != null && BnkHesSabits.Count > 0)
                {
                    var bnkHesSabitDetails = new List<BnkHesSabitDetail>();
                    if (voucherType == TransactionVoucherType.HavaleEft)
                    {
                        // HavaleEft matches an account with a different TCMB code whose IBAN appears in
                        // the description with spaces removed. It also matches any account whose
                        // number appears after Turkish letters are folded and case is lowered;
                        // that alternative has no bank filter.
                        bnkHesSabitDetails =
                            BnkHesSabits.Where(
                                            w =>
                                                (w.TcmbBankaKodu != tcmbBankaKodu &&
                                                 !string.IsNullOrEmpty(w.IbanNo) &&
                                                 description.Replace(" ", "").Contains(w.IbanNo)) ||
                                                (!string.IsNullOrEmpty(w.BankaHesNo) && welriDor.Common.Utility.CommonHelper.ToEng(description).ToLower()
                                                                                     .Contains(welriDor.Common.Utility.CommonHelper.ToEng(w.BankaHesNo).ToLower()))
                                )
                                        .ToList();
                    }
                    else if (voucherType == TransactionVoucherType.Transfer)
                    {
                        // Transfer needs the same TCMB code and an account other than
                        // openNetHesCode. The account number is compared exactly as stored.
                        bnkHesSabitDetails =
                            BnkHesSabits.Where(
                                            w =>
                                                (w.TcmbBankaKodu == tcmbBankaKodu &&
                                                 w.NetHesKodu != openNetHesCode &&
                                                 !string.IsNullOrEmpty(w.IbanNo) &&
                                                 description.Replace(" ", "").Contains(w.IbanNo)) ||
                                                (!string.IsNullOrEmpty(w.BankaHesNo) && description.Contains(w.BankaHesNo))
                                        )
                                        .ToList();
                    }

                    if (bnkHesSabitDetails.Count > 0)
                    {
                        // The first match in the cached list's order wins.
                        result = bnkHesSabitDetails.First()
                                                   .NetHesKodu;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the bank accounts of BNKHESSABITOTRALL, under the same HESAPTIPI and KILIT filter
        /// as the bank lookup, into the cache that GetErpBankCodeFromErpByDescription searches.
        /// </summary>
        public static void SetBnkHesSabits()
        {
            // Replaces the cache. On error it stays empty and the matchers find nothing.
            BnkHesSabits = new List<BnkHesSabitDetail>();
            try
            {
                var query =
                    "SELECT dbo.TRK(NETHESKODU) as NETHESKODU,IBANNO,dbo.TRK(BANKAHESNO) as BANKAHESNO, TCMBBANKAKODU  FROM BNKHESSABITOTRALL WHERE (HESAPTIPI=0 OR HESAPTIPI=14 OR HESAPTIPI=7) AND BNKHESSABITOTRALL.KILIT <> 'E'";

                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            BnkHesSabits.Add(new BnkHesSabitDetail
                            {
                                NetHesKodu = r["NETHESKODU"]
                                    .ToString(),
                                IbanNo = r["IBANNO"]
                                    .ToString(),
                                BankaHesNo = r["BANKAHESNO"].ToString(),
                                TcmbBankaKodu = r["TCMBBANKAKODU"].ToString()
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }
        }

        /// <summary>
        /// Searches the cached customers for a HavaleEft counterparty. It returns null rather than
        /// an empty string when nothing matches.
        /// </summary>
        private static string GetErpCustomerCodeFromErpByDescription(string description)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(description))
            {
                if (CariSabits != null && CariSabits.Count > 0)
                {
                    // Matches identity number, tax number, name, IBAN or account number found in
                    // the description, and the first hit wins. Names and account numbers go
                    // through ToEng and lowercase on both sides.
                    var cariSabitDetails =
                        CariSabits.Where(
                                      w => (!string.IsNullOrEmpty(w.TcKimlikNo) && description.Contains(w.TcKimlikNo)) ||
                                           (!string.IsNullOrEmpty(w.VergiNumarasi) &&
                                            description.Contains(w.VergiNumarasi)) ||
                                           (!string.IsNullOrEmpty(w.CariIsim) &&
                                            welriDor.Common.Utility.CommonHelper.ToEng(description).ToLower()
                                                       .Contains(welriDor.Common.Utility.CommonHelper.ToEng(w.CariIsim).ToLower())) ||
                                           (!string.IsNullOrEmpty(w.IbanNo) &&
                                            description.Replace(" ", "").Contains(w.IbanNo)) ||
                                           (!string.IsNullOrEmpty(w.BankaHesNo) &&
                                            welriDor.Common.Utility.CommonHelper.ToEng(description).ToLower()
                                                       .Contains(welriDor.Common.Utility.CommonHelper.ToEng(w.BankaHesNo).ToLower()))
                                  )
                                  .ToList();

                    if (cariSabitDetails.Count > 0)
                    {
                        result = cariSabitDetails.First()
                                                 .CariKod;
                    }
                }
            }

            return result != string.Empty ? result : null;
        }

        /// <summary>
        /// Rebuilds the customer cache. On error it holds the rows read before the failure.
        /// </summary>
        public static void SetCariSabits()
        {
            CariSabits = new List<CariSabitDetail>();
            try
            {
                // Left joins keep customers without extension or bank rows; DISTINCT leaves one
                // row per customer and bank account. NULL columns become "" through ToString,
                // which the IsNullOrEmpty tests skip.
                var query = $@"select distinct dbo.TRK(casabit.CARI_KOD) as CARI_KOD, casabit.VERGI_NUMARASI, casabit.CARI_ISIM, casabitek.TCKIMLIKNO, 
                                            casabitbank.IBANNO, casabitbank.BANKAHESNO  from TBLCASABIT casabit
                                    left join TBLCASABITEK casabitek on casabit.CARI_KOD = casabitek.CARI_KOD
                                    left join TBLCABNKSABIT casabitbank on casabit.CARI_KOD = casabitbank.CARIKODU";

                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            CariSabits.Add(new CariSabitDetail
                            {
                                CariKod = r["CARI_KOD"]
                                    .ToString(),
                                VergiNumarasi = r["VERGI_NUMARASI"]
                                    .ToString(),
                                CariIsim = r["CARI_ISIM"]
                                    .ToString(),
                                TcKimlikNo = r["TCKIMLIKNO"]
                                    .ToString(),
                                IbanNo = r["IBANNO"]
                                    .ToString(),
                                BankaHesNo = r["BANKAHESNO"].ToString()
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }
        }

        /// <summary>
        /// Filters the cached cheques and bills of one type whose number or series appears in the
        /// description. A null description throws once any cached row of that type has a number.
        /// </summary>
        public static List<CheckBillModel> GetErpChecksByDescription(string description, TCekSenType cekSenType)
        {
            var result = new List<CheckBillModel>();
            // Empty until SetCheckBills has run.
            if (CheckBills != null && CheckBills.Any())
            {
                // Same SC_YERI split as GetCheckBills: 'C' for csBCEK/csBSEN, 'T' otherwise.
                var scYeri = (cekSenType == TCekSenType.csBCEK || cekSenType == TCekSenType.csBSEN) ? "C" : "T";

                // Both cache tags must match, so a row is kept only when its ScYeri equals the one
                // derived from cekSenType. For example, a csMCEK row is kept only with 'T'.
                result = CheckBills.Where(
                                       w =>
                                           w.ScYeri == scYeri && w.CekSenType == cekSenType &&
                                           ((!string.IsNullOrEmpty(w.CheckBillNo) &&
                                             description.Contains(w.CheckBillNo)) ||
                                            (!string.IsNullOrEmpty(w.SeriNo) &&
                                             description.Contains(w.SeriNo))))
                                   .ToList();
            }

            return result;
        }

        /// <summary>
        /// Replaces the cheque and bill cache from the four tables in one query. On error it holds
        /// the rows read before the failure.
        /// </summary>
        public static void SetCheckBills()
        {
            CheckBills = new List<CheckBillModel>();
            try
            {
                // The literal 0 to 3 before each SELECT is read back and cast to TCekSenType. Each
                // literal must therefore equal the enum value of its table's type (TBLMCEK to
                // csMCEK, and so on). The SC_YERI filters are the same ones GetCheckBills and
                // GetErpChecksByDescription use.
                var query =
                    @"
                                SELECT 0 as CekSenType, * FROM TBLMCEK WHERE SC_SONDUR='B' AND SC_YERI = 'T' 
                                UNION ALL
                                SELECT 1 as CekSenType, * FROM TBLMSEN WHERE SC_SONDUR='B' AND SC_YERI = 'T'
                                UNION ALL
                                SELECT 2 as CekSenType, * FROM TBLBCEK WHERE SC_SONDUR='B' AND SC_YERI = 'C'
                                UNION ALL
                                SELECT 3 as CekSenType, * FROM TBLBSEN WHERE SC_SONDUR='B' AND SC_YERI = 'C'
                                ";

                using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    using (var comm = new SqlCommand(query, conn))
                    {
                        var r = comm.ExecuteReader();
                        while (r.Read())
                        {
                            CheckBills.Add(new CheckBillModel
                            {
                                CheckBillNo = r["SC_NO"].ToString(),
                                DueDate = Convert.ToDateTime(r["VADETRH"]),
                                Amount = Convert.ToDouble(r["TUTAR"]),
                                PlasiyerCode = r["PLASIYER_KODU"].ToString(),
                                ProjectCode = r["PROJE_KODU"].ToString(),
                                MuhRefCode = r["REFKOD"].ToString(),
                                SeriNo = r["CEKSERI"].ToString(),
                                DovTutar = Convert.ToDouble(r["DOVTUT"]) == 0
                                    ? Convert.ToDouble(r["TUTAR"])
                                    : Convert.ToDouble(r["DOVTUT"]),
                                Currency = "TL",
                                DovCinsi =
                                    Enum.GetName(typeof(CurrencyType),
                                    (CurrencyType)Convert.ToInt32(r["DOVTIP"])),
                                ScYeri = r["SC_YERI"].ToString(),
                                CekSenType = (NetOpenX50.TCekSenType)Convert.ToInt32(r["CekSenType"])
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }
        }

        /// <summary>
        /// Returns the TCMB bank code of the bank that owns ERP account netHesCode, joining the
        /// account to its bank on NETBANKAKODU. Database errors are not caught.
        /// </summary>
        private static string GetTcmbBankaKodu(string netHesCode)
        {
            var query =
                "SELECT TCMBBANKAKODU FROM TBLBNKSABIT BNK INNER JOIN TBLBNKHESSABIT HES ON BNK.NETBANKAKODU = HES.NETBANKAKODU WHERE HES.NETHESKODU = @netHesCode";
            // Empty when the account is not found.
            var result = string.Empty;
            using (var conn = new SqlConnection(AppSettings.DbInfo.Connection))
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                using (var comm = new SqlCommand(query, conn))
                {
                    comm.Parameters.AddWithValue("netHesCode", (object)netHesCode ?? DBNull.Value);
                    var r = comm.ExecuteReader();
                    while (r.Read())
                    {
                        result = r["TCMBBANKAKODU"].ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Posts the request to api/bank/GetPdfDocument with the same headers as
        /// GetBankAccountTransactionsAsync and returns the parsed PDF response.
        /// </summary>
        public static TransactionDocumentPdfResponse GetTransactionDocumentPdf(
            TransactionDocumentPdfRequest requestModel)
        {
            // Blocks on GetTokenAsync and the HTTP call. Unlike GetBankAccountTransactionsAsync,
            // it returns an empty response object instead of null on failure.
            Log.Default("GetTransactionDocumentPdf");

            var resultModel = new TransactionDocumentPdfResponse();

            var requestBody = JsonConvert.SerializeObject(requestModel);
            var postUrl = AppSettings.LoginSettings.Connection + "api/bank/GetPdfDocument";
            // GetTokenAsync().Result blocks while the header is built. A failed token call is
            // swallowed there and leaves "Bearer " with no value.
            var httpRequestMessage = new HttpRequestMessage
            {
                Content = new StringContent(requestBody, Encoding.UTF8, "application/json"),
                RequestUri = new Uri(postUrl),
                Method = HttpMethod.Post,
                Headers =
                {
                    { "Authorization", $"Bearer {GetTokenAsync().Result}" },
                    { "IdmToken", requestModel.IdmToken },
                    { "TenantId", requestModel.TenantId }
                }
            };
            Log.Write($"Request: {JsonConvert.DeserializeObject(requestBody)}", LogStatus.Verbose);
            try
            {
                var response = client.SendAsync(httpRequestMessage)
                                     .Result;

                var result = response.Content
                                     .ReadAsStringAsync()
                                     .Result;

                Log.Write("Response: " + result, LogStatus.Verbose);

                // An empty body deserializes to null and replaces the default object, so null can
                // still come back.
                resultModel = JsonConvert.DeserializeObject<TransactionDocumentPdfResponse>(result);
            }
            catch (Exception ex)
            {
                Log.Write($"Exception: {ex.Message}", LogStatus.Error);
            }

            return resultModel;
        }

        /// <summary>
        /// Returns response unchanged unless it is a JObject with access_token; in that case it
        /// returns a masked copy for logging.
        /// </summary>
        private static object MaskAccessToken(object response)
        {
            var json = response as JObject;
            if (json?["access_token"] == null)
                return response;

            // The copy keeps the masking away from the caller. GetTokenAsync logs the masked copy
            // and then reads access_token from the original object. Writing "***" into the
            // original would store "***" as the bearer token.
            var masked = (JObject)json.DeepClone();
            masked["access_token"] = "***";
            return masked;
        }

        /// <summary>
        /// Doubles single quotes, so O'Neil becomes O''Neil. Null stays null, and string
        /// concatenation turns it into nothing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
