// Stands in for the maker's cloud banking service (token, sign-in, bank transactions, TCMB rates,
// firm slip settings, licence and bank receipt PDFs) as ProcessHelper calls it. Loopback only;
// everything it serves comes from the JSON files in Data/.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BankService
{
    public static class Program
    {
        static readonly ConcurrentDictionary<string, string> IssuedTokens = new ConcurrentDictionary<string, string>();

        public static async Task Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            // The plug-in reads the answers with Newtonsoft's default (exact) property names.
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);

            var port = PortFrom(args) ?? builder.Configuration["BankService:Port"];
            var clientId = builder.Configuration["BankService:ClientId"];
            var clientSecret = builder.Configuration["BankService:ClientSecret"];
            var data = BankData.Load(Path.Combine(AppContext.BaseDirectory, "Data"), DateTime.Today);

            var app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);

            // Connection ends with '/', so Connection + "/Token" arrives as "//Token": collapse the
            // doubled slashes before the routes are matched.
            app.Use((ctx, next) =>
            {
                var path = ctx.Request.Path.Value ?? "";
                if (path.Contains("//")) ctx.Request.Path = new PathString(Regex.Replace(path, "/{2,}", "/"));
                return next();
            });
            app.UseRouting();

            app.MapPost("/Token", async (HttpRequest req) =>
            {
                var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
                if (form?["grant_type"].ToString() != "client_credentials")
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                var (id, secret) = BasicCredentials(req.Headers.Authorization.ToString());
                if (id == null || id != clientId || secret != clientSecret)
                    return Results.Json(new { error = "invalid_client" }, statusCode: 401);
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                IssuedTokens[token] = id;
                return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 86400 });
            });

            app.MapPost("/api/auth/UserMatch", (HttpRequest req) =>
            {
                if (!IsIssued(BearerToken(req)))
                    return Results.Json(new { Success = false, Message = "Oturum doğrulanamadı: geçersiz token.", ErrorScope = "Auth" }, statusCode: 401);
                return Results.Json(new { Success = true, Message = "Kullanıcı doğrulandı." });
            });

            app.MapPost("/api/bank/Transactions", async (HttpRequest req) =>
            {
                if (!IsIssued(BearerToken(req)))
                    return Results.Json(new { IsError = true, ExceptionMessage = "Yetkisiz istek: geçerli bir token gerekli." }, statusCode: 401);
                var body = await ReadJson(req);
                var account = data.FindAccount(Str(body, "Iban"), Str(body, "AccountId"), Str(body, "BankId"));
                if (account == null)
                    return Results.Json(new { IsError = true, ExceptionMessage = "Hesap bulunamadı." }, statusCode: 404);
                if (!TryDate(Str(body, "StartDate"), out var start) || !TryDate(Str(body, "EndDate"), out var end))
                    return Results.Json(new { IsError = true, ExceptionMessage = "StartDate ve EndDate yyyy-MM-dd biçiminde olmalı." }, statusCode: 400);
                var rows = account.Transactions.Where(t => t.Time.Date >= start && t.Time.Date <= end).Select(t => t.ToJson(account)).ToList();
                return Results.Json(new { IsError = false, Data = rows });
            });

            app.MapPost("/tcmb", async (HttpRequest req) =>
            {
                var body = await ReadJson(req);
                var currency = Str(body, "PresentCurrency");
                if (!TryDate(Str(body, "DateOfExchangeRate"), out var day))
                    return Results.Json(new { Message = "DateOfExchangeRate okunamadı." }, statusCode: 400);
                var rate = data.Rate(currency, day);
                if (rate == null)
                    return Results.Json(new { Message = $"{currency} için {day:yyyy-MM-dd} kuru yok." }, statusCode: 404);
                return Results.Json(rate.Value.ToString(CultureInfo.InvariantCulture));
            });

            app.MapPost("/dashboard/GetSettings", async (HttpRequest req) =>
            {
                if (!IsIssued(LenientToken(await new StreamReader(req.Body).ReadToEndAsync())))
                    return Results.Json(new { Message = "Geçersiz token." }, statusCode: 401);
                return Results.Text(data.FirmSettingsJson, "application/json");
            });

            // The licence server: this stand-in never grants a licence. The refusal has no body, so
            // the plug-in reads no package at all.
            app.MapPost("/dashboard/GetLicenseEndDate", () => Results.StatusCode(403));

            app.MapPost("/api/bank/GetPdfDocument", async (HttpRequest req) =>
            {
                if (!IsIssued(BearerToken(req)))
                    return Results.Json(new { Message = "Yetkisiz istek: geçerli bir token gerekli." }, statusCode: 401);
                var body = await ReadJson(req);
                var (account, row) = data.FindTransaction(Str(body, "DocumentNumber"), Str(body, "AccountId"));
                if (row == null)
                    return Results.Json(new { Message = "Dekont bulunamadı." }, statusCode: 404);
                return Results.Json(new { Data = new { ByteData = Receipt.For(account, row) } });
            });

            await app.StartAsync();
            // With port 0 the server takes a free one; its address says which.
            Console.WriteLine("BANKSERVICE listening on " + app.Urls.First());
            await app.WaitForShutdownAsync();
        }

        static string PortFrom(string[] args)
        {
            var i = Array.IndexOf(args, "--port");
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }

        static (string, string) BasicCredentials(string header)
        {
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return (null, null);
            try
            {
                var pair = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                var colon = pair.IndexOf(':');
                return colon < 0 ? (null, null) : (pair.Substring(0, colon), pair.Substring(colon + 1));
            }
            catch (FormatException) { return (null, null); }
        }

        static string BearerToken(HttpRequest req)
        {
            var h = req.Headers.Authorization.ToString();
            return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim() : null;
        }

        static bool IsIssued(string token) => !string.IsNullOrEmpty(token) && IssuedTokens.ContainsKey(token);

        // The dashboard body is "{token: '...'}": unquoted key and single quotes, so not JSON.
        static string LenientToken(string body)
        {
            var m = Regex.Match(body ?? "", @"['""]?token['""]?\s*:\s*(?:'([^']*)'|""([^""]*)"")", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value + m.Groups[2].Value : null;
        }

        static async Task<JsonObject> ReadJson(HttpRequest req)
        {
            try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()) as JsonObject; }
            catch (JsonException) { return null; }
        }

        static string Str(JsonObject o, string name)
        {
            var node = o?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
            return node is JsonValue v && v.TryGetValue<string>(out var s) && s.Trim() != "" ? s.Trim() : null;
        }

        // Newtonsoft writes dates as "2024-05-01T13:45:00+03:00" and the window sends "2024-05-01";
        // the calendar day is the first ten characters either way.
        static bool TryDate(string s, out DateTime day) =>
            DateTime.TryParseExact(s != null && s.Length >= 10 ? s.Substring(0, 10) : s, "yyyy-MM-dd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
    }
}
