// Stands in for the ERP's NetOpenX50 library: NetRS, its record set that runs the caller's SQL text
// on the company's database.
using System;
using System.Collections.Generic;

namespace NetOpenX50
{
    public class NetRS
    {
        private readonly Sirket sirket;
        private readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        private int position;

        internal NetRS(Sirket sirket)
        {
            this.sirket = sirket;
        }

        /// <summary>True past the last row, and before any query.</summary>
        public bool EOF => position >= rows.Count;

        /// <summary>Runs a query and stands on its first row.</summary>
        public void Ac(string sql)
        {
            rows.Clear();
            position = 0;
            using (var conn = Db.Open(sirket))
            using (var comm = Db.Command(conn, sql))
            using (var r = comm.ExecuteReader())
            {
                while (r.Read())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (var i = 0; i < r.FieldCount; i++)
                        row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                    rows.Add(row);
                }
            }
        }

        public void SonrakiK()
        {
            if (!EOF) position++;
        }

        public NetRSField FieldByName(string name)
        {
            if (EOF) throw new InvalidOperationException("Kayıt yok.");
            if (!rows[position].TryGetValue(name, out var value))
                throw new ArgumentException($"Alan bulunamadı: {name}");
            return new NetRSField(value);
        }

        /// <summary>Runs a statement that returns no rows.</summary>
        public void Calistir(string sql)
        {
            using (var conn = Db.Open(sirket))
                Db.Exec(conn, sql);
        }
    }

    public class NetRSField
    {
        private readonly object value;

        internal NetRSField(object value)
        {
            this.value = value;
        }

        public string AsString => value == null ? "" : Convert.ToString(value);

        public int AsInteger => value == null || (value is string s && s.Trim() == "") ? 0 : Convert.ToInt32(value);
    }
}
