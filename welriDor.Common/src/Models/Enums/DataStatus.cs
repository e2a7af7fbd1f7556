using System.ComponentModel;

namespace welriDor.Common.Models.Enums
{
    /// <summary>
    /// The status of a statement row, shown to the user by its Description.
    /// </summary>
    public enum DataStatus
    {
        [Description("Aktarıldı")]
        Saved = 1,
        [Description("Kaydedilebilir")]
        ReadyToRegister = 2,
        [Description("Eksik Bilgi")]
        MissingData = 3,
    }
}
