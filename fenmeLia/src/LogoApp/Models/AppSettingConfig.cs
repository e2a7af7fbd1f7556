namespace fenmeLia.LogoApp.Models
{
    /// <summary>
    /// The app's group name that the bank service's user match is told.
    /// </summary>
    public class AppSettingConfig
    {
        public string group { get; set; }
    }
}
