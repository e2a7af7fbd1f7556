using System.Collections.Generic;
using System.IO;
using fenmeLia.LogoApp.Models;
using Newtonsoft.Json;
using welriDor.Common.Models;

namespace fenmeLia.Settings
{
    /// <summary>
    /// The plug-in's settings, read from fenmeLia.settings.json beside the plug-in.
    /// </summary>
    public class AppSettings
    {
        public LoginSettings LoginSettings { get; set; }
        public FirmInfo FirmInfo { get; set; }
        public UserInfo UserInfo { get; set; }
        public DbInfo DbInfo { get; set; }
        public string NetsisLicenseValue { get; set; }
        public AppSettingConfig AppSettingConfig { get; set; }
        public List<AccountInformation> Accounts { get; set; }

        public static AppSettings Load(string path)
        {
            return JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(path));
        }
    }

    /// <summary>
    /// The bank service: its address (ending with '/') and the firm's client credentials.
    /// </summary>
    public class LoginSettings
    {
        public string Connection { get; set; }
        public string LogoCcClientId { get; set; }
        public string LogoCcClientSecret { get; set; }
    }

    public class FirmInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string FirmName { get; set; }
        public string VknTckn { get; set; }
        public string PhoneNumber { get; set; }
        public string Username { get; set; }
        public string SSOToken { get; set; }
        public int Branch { get; set; }
        public string AppVersion { get; set; }
    }

    public class UserInfo
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// The ERP database: a SqlClient connection string and the company's database and login.
    /// </summary>
    public class DbInfo
    {
        public string Connection { get; set; }
        public string DatabaseName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
