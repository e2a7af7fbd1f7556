using System.Collections.Generic;
using fenmeLia.LogoApp.Models;
using fenmeLia.Process;
using NAF.Dialog;

namespace fenmeLia.LogoApp
{
    /// <summary>
    /// The plug-in's way to the ERP host: its trusted key, its lookups and its forms.
    /// </summary>
    public class AppHelper
    {
        public enum ModeTypes
        {
            AddRecord,
            ChangeRecord
        }

        private static readonly AppHelper _instance = new AppHelper();

        /// <summary>
        /// The key the host handed the plug-in at its start.
        /// </summary>
        public string NetsisTrustedUpkey { get; set; }

        public static AppHelper Instance()
        {
            return _instance;
        }

        public string GetNetsisTrustedUpkey()
        {
            return NetsisTrustedUpkey;
        }

        public AppSettingConfig GetAppSettingConfig()
        {
            return ProcessHelper.AppSettings.AppSettingConfig;
        }

        /// <summary>
        /// Opens the host's lookup; the answer is JSON whose result_Data holds the chosen value,
        /// null when nothing was chosen.
        /// </summary>
        public string OpenLookUp(NetsisNetLookUp lookUp)
        {
            return NetsisLookUpDialog.Show(lookUp, ProcessHelper.AppSettings.DbInfo.Connection) ?? "{\"result_Data\": null}";
        }

        public void OpenNetsisForm(int formCode, int type, List<string> parameters, ModeTypes mode)
        {
            NetsisFormWindow.Show(formCode, type, parameters, mode.ToString());
        }
    }
}
