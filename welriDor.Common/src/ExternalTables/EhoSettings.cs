/*
 * Reads and writes key/value rows of one settings table, opening a new connection for each call.
 * SelectAll returns every row with both columns as strings; InsertUpdate updates the key's value
 * and inserts a new row only when the update matched nothing.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace welriDor.Common.ExternalTables
{
    public class EhoSettingsModel
    {
        public string SettingKey { get; set; }
        public string SettingValue { get; set; }
    }

    /// <summary>
    /// The plug-in's own settings table, WELRIDOR_EHOSETTINGS, one value per key.
    /// </summary>
    public class EhoSettings
    {
        private readonly string _connectionString;

        public EhoSettings(string connectionString)
        {
            _connectionString = connectionString;
        }

        public List<EhoSettingsModel> SelectAll()
        {
            var result = new List<EhoSettingsModel>();
            using (var conn = new SqlConnection(_connectionString))
            using (var comm = new SqlCommand("SELECT SettingKey, SettingValue FROM WELRIDOR_EHOSETTINGS", conn))
            {
                conn.Open();
                using (var r = comm.ExecuteReader())
                {
                    while (r.Read())
                        result.Add(new EhoSettingsModel { SettingKey = r["SettingKey"].ToString(), SettingValue = r["SettingValue"].ToString() });
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the key's value, or inserts the key when it is not stored yet.
        /// </summary>
        public void InsertUpdate(EhoSettingsModel model)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (var comm = new SqlCommand("UPDATE WELRIDOR_EHOSETTINGS SET SettingValue = @value WHERE SettingKey = @key", conn))
                {
                    comm.Parameters.AddWithValue("key", model.SettingKey);
                    comm.Parameters.AddWithValue("value", model.SettingValue);
                    // A positive row count means the key already existed and was updated; zero
                    // falls through to the insert.
                    if (comm.ExecuteNonQuery() > 0)
                        return;

                    // The same command and its key and value parameters are reused for the insert.
                    comm.CommandText = "INSERT INTO WELRIDOR_EHOSETTINGS (SettingKey, SettingValue) VALUES (@key, @value)";
                    comm.ExecuteNonQuery();
                }
            }
        }
    }
}
