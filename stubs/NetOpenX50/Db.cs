// Stands in for the ERP's NetOpenX50 library: the SqlClient calls its objects share.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace NetOpenX50
{
    internal static class Db
    {
        internal static SqlConnection Open(Sirket sirket)
        {
            var conn = new SqlConnection(sirket.Connection);
            conn.Open();
            return conn;
        }

        internal static SqlCommand Command(SqlConnection conn, string sql, params (string Name, object Value)[] values)
        {
            var comm = new SqlCommand(sql, conn);
            foreach (var v in values)
                comm.Parameters.AddWithValue(v.Name, ToDb(v.Value));
            return comm;
        }

        internal static object Scalar(SqlConnection conn, string sql, params (string, object)[] values)
        {
            using (var comm = Command(conn, sql, values))
            {
                var r = comm.ExecuteScalar();
                return r == DBNull.Value ? null : r;
            }
        }

        internal static int Exec(SqlConnection conn, string sql, params (string, object)[] values)
        {
            using (var comm = Command(conn, sql, values))
                return comm.ExecuteNonQuery();
        }

        /// <summary>INSERT INTO table (names) VALUES (@names).</summary>
        internal static void Insert(SqlConnection conn, string table, params (string Name, object Value)[] values)
        {
            var sql = $"INSERT INTO {table} ({string.Join(",", values.Select(v => v.Name))}) " +
                      $"VALUES ({string.Join(",", values.Select(v => "@" + v.Name))})";
            Exec(conn, sql, values);
        }

        internal static Dictionary<string, object> Row(SqlConnection conn, string sql, params (string, object)[] values)
        {
            using (var comm = Command(conn, sql, values))
            using (var r = comm.ExecuteReader())
            {
                if (!r.Read()) return null;
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (var i = 0; i < r.FieldCount; i++)
                    row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                return row;
            }
        }

        /// <summary>Refuses a code that has no card, as the ERP does before posting.</summary>
        internal static void MustExist(SqlConnection conn, string table, string column, string code, string what)
        {
            var n = Convert.ToInt32(Scalar(conn, $"SELECT COUNT(*) FROM {table} WHERE {column}=@code", ("code", code ?? "")));
            if (n == 0) throw new InvalidOperationException($"{what} bulunamadı: {code}");
        }

        /// <summary>A new key that ties a document to its bank movement.</summary>
        internal static string NewKey() => Guid.NewGuid().ToString("N").Substring(0, 20).ToUpperInvariant();

        // COM strings are never null, so an unset text is stored empty; an unset date is NULL.
        private static object ToDb(object value)
        {
            if (value == null) return "";
            if (value is DateTime d && d == default(DateTime)) return DBNull.Value;
            return value;
        }
    }
}
