// Stand-in for the ERP's SQL Server: one client connection. Answers PRELOGIN/LOGIN7, runs SQL
// batches and sp_executesql RPCs on SQLite and sends the results back as TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace ErpDatabase
{
    class Session
    {
        /// <summary>One request at a time over the whole database; a session inside a
        /// transaction keeps it until commit or rollback.</summary>
        static readonly SemaphoreSlim DbLock = new SemaphoreSlim(1, 1);
        static int _nextId;
        readonly TdsStream _tds;
        readonly SqliteConnection _db;
        readonly int _id = Interlocked.Increment(ref _nextId);
        bool _holdsLock;

        public Session(Stream stream, string dbPath)
        {
            _tds = new TdsStream(stream);
            _db = Database.Open(dbPath);
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    int type = _tds.Read(out var payload, out var status);
                    if (type < 0) break;
                    var w = new TokenWriter();
                    if ((status & 0x08) != 0) { EndTransaction(); w.EnvChangeBytes(18, new byte[0], new byte[0]); }
                    switch (type)
                    {
                        case TdsStream.PreLogin: _tds.Write(TdsStream.Reply, TdsParse.PreLoginReply()); continue;
                        case TdsStream.Login7: Login(payload, w); break;
                        case TdsStream.SqlBatch:
                            var sql = Encoding.Unicode.GetString(payload, TdsParse.SkipAllHeaders(payload), payload.Length - TdsParse.SkipAllHeaders(payload));
                            Locked(() => Execute(sql, new List<KeyValuePair<string, object>>(), w, false));
                            break;
                        case TdsStream.Rpc: Rpc(payload, w); break;
                        case TdsStream.Attention: w.Done(0xFD, TokenWriter.DoneAttn, 0, 0); break;
                        case TdsStream.TransactionManager: Transaction(payload, w); break;
                        default:
                            w.Info(true, 50000, "Unsupported request type " + type, 16);
                            w.Done(0xFD, TokenWriter.DoneError, 0, 0);
                            break;
                    }
                    _tds.Write(TdsStream.Reply, w.ToArray());
                }
            }
            catch (IOException) { }
            catch (Exception ex) { Console.Error.WriteLine("session " + _id + ": " + ex); }
            finally
            {
                EndTransaction();
                _db.Dispose();
            }
        }

        void Login(byte[] payload, TokenWriter w)
        {
            var (packetSize, database) = TdsParse.Login(payload);
            _tds.PacketSize = Math.Clamp(packetSize, 512, 32767);
            w.EnvChange(1, string.IsNullOrEmpty(database) ? "NETSISDEMO" : database, "master");
            w.EnvChangeBytes(7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.LoginAck("Microsoft SQL Server");
            w.EnvChange(4, _tds.PacketSize.ToString(), _tds.PacketSize.ToString());
            w.Done(0xFD, 0, 0, 0);
        }

        void Rpc(byte[] payload, TokenWriter w)
        {
            var ps = new List<KeyValuePair<string, object>>();
            string proc;
            try { proc = TdsParse.Rpc(payload, ps); }
            catch (Exception ex)
            {
                w.Info(true, 50000, ex.Message, 16);
                w.Done(0xFE, TokenWriter.DoneError, 0, 0);
                return;
            }
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0)
            {
                w.Info(true, 2812, $"Could not find stored procedure '{proc}'.", 16);
                w.Done(0xFE, TokenWriter.DoneError, 0, 0);
                return;
            }
            var sql = ps[0].Value as string ?? "";
            var args = ps.Skip(2).ToList();
            bool ok = false;
            Locked(() => ok = Execute(sql, args, w, true));
            w.ReturnStatus(ok ? 0 : 1);
            w.Done(0xFE, ok ? (ushort)0 : TokenWriter.DoneError, 0xE0, 0);
        }

        void Locked(Action action)
        {
            if (!_holdsLock && !DbLock.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("database is busy");
            _holdsLock = true;
            try { action(); }
            finally
            {
                // Keep the lock while this connection has an open transaction.
                if (SQLitePCL.raw.sqlite3_get_autocommit(_db.Handle) != 0) { _holdsLock = false; DbLock.Release(); }
            }
        }

        void EndTransaction()
        {
            if (!_holdsLock) return;
            try { if (SQLitePCL.raw.sqlite3_get_autocommit(_db.Handle) == 0) Run("ROLLBACK"); } catch { }
            _holdsLock = false;
            DbLock.Release();
        }

        void Run(string sql) { using var c = _db.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

        void Transaction(byte[] p, TokenWriter w)
        {
            int type = BitConverter.ToUInt16(p, TdsParse.SkipAllHeaders(p));
            var descriptor = BitConverter.GetBytes((long)_id);
            try
            {
                if (type == 5) { Locked(() => Run("BEGIN")); w.EnvChangeBytes(8, descriptor, new byte[0]); }
                else if (type == 7) { Locked(() => Run("COMMIT")); w.EnvChangeBytes(9, new byte[0], descriptor); }
                else if (type == 8) { Locked(() => Run("ROLLBACK")); w.EnvChangeBytes(10, new byte[0], descriptor); }
                w.Done(0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                w.Info(true, 50000, ex.Message, 16);
                w.Done(0xFD, TokenWriter.DoneError, 0, 0);
            }
        }

        /// <summary>Runs the statements of one batch; false after an error (sent as an ERROR token).</summary>
        bool Execute(string sql, List<KeyValuePair<string, object>> args, TokenWriter w, bool inProc)
        {
            byte done = inProc ? (byte)0xFF : (byte)0xFD;
            var names = args.Select(a => a.Key.StartsWith("@") ? a.Key : "@" + a.Key).ToList();
            List<string> statements;
            try { statements = SqlRewriter.Rewrite(sql, names); }
            catch (Exception ex) { return Fail(w, done, ex.Message); }
            int lastDone = -1;
            foreach (var stmt in statements)
            {
                try
                {
                    using var cmd = _db.CreateCommand();
                    cmd.CommandText = stmt;
                    for (int i = 0; i < args.Count; i++)
                        if (System.Text.RegularExpressions.Regex.IsMatch(stmt, System.Text.RegularExpressions.Regex.Escape(names[i]) + @"\b"))
                            cmd.Parameters.AddWithValue(names[i], ToSqlite(args[i].Value));
                    using var r = cmd.ExecuteReader();
                    if (r.FieldCount > 0)
                    {
                        var (cols, rows) = ResultSet.Read(r);
                        w.ColMetadata(cols);
                        foreach (var row in rows) w.Row(cols, row);
                        lastDone = w.Done(done, TokenWriter.DoneMore | TokenWriter.DoneCount, 0xC1, rows.Count);
                    }
                    else
                    {
                        r.Close();
                        lastDone = w.Done(done, TokenWriter.DoneMore | TokenWriter.DoneCount, 0xC3, Math.Max(0, r.RecordsAffected));
                    }
                }
                catch (Exception ex) { return Fail(w, done, ex.Message); }
            }
            if (lastDone >= 0 && !inProc) w.ClearMore(lastDone);
            if (lastDone < 0 && !inProc) w.Done(done, 0, 0, 0);
            return true;
        }

        static bool Fail(TokenWriter w, byte done, string message)
        {
            // "SQLite Error 1: 'no such table: X'." -> the message alone, in SQL Server's words where it has them
            var m = System.Text.RegularExpressions.Regex.Match(message, @"^SQLite Error \d+: '(.*)'\.$", System.Text.RegularExpressions.RegexOptions.Singleline);
            if (m.Success) message = m.Groups[1].Value;
            if (message.StartsWith("no such table: ")) message = $"Invalid object name '{message.Substring(15)}'.";
            else if (message.StartsWith("no such column: ")) message = $"Invalid column name '{message.Substring(16)}'.";
            w.Info(true, 50000, message, 16);
            w.Done(done, TokenWriter.DoneError, 0, 0);
            return false;
        }

        static object ToSqlite(object v) => v switch
        {
            null => DBNull.Value,
            DateTime d => SqlRewriter.FormatDate(d),
            bool b => b ? 1L : 0L,
            _ => v
        };
    }

    /// <summary>Reads a SQLite result into TDS columns (types from the declared column types,
    /// else from the values) and rows of matching CLR values.</summary>
    static class ResultSet
    {
        public static (List<Column>, List<object[]>) Read(SqliteDataReader r)
        {
            var cols = new List<Column>();
            for (int i = 0; i < r.FieldCount; i++)
            {
                string decl = "";
                try { decl = r.GetDataTypeName(i).ToUpperInvariant(); } catch { }
                cols.Add(new Column { Name = r.GetName(i), Type = Declared(decl) ?? ColType.NVarChar, Long = Declared(decl) == null });
            }
            var raw = new List<object[]>();
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                raw.Add(row);
            }
            var rows = raw.Select(x => new object[x.Length]).ToList();
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i];
                if (c.Long) c.Type = Infer(raw.Select(x => x[i]));
                c.Long = false;
                bool ok = raw.All(x => TryConvert(c.Type, x[i], out _));
                if (!ok) c.Type = ColType.NVarChar;
                for (int j = 0; j < raw.Count; j++) { TryConvert(c.Type, raw[j][i], out var v); rows[j][i] = v; }
                c.Long = c.Type == ColType.NVarChar ? rows.Any(x => x[i] is string s && s.Length > 4000)
                       : c.Type == ColType.VarBinary && rows.Any(x => x[i] is byte[] b && b.Length > 8000);
            }
            return (cols, rows);
        }

        /// <summary>Null when the column has no declared type of its own (an expression, or
        /// SQLite's own INTEGER/REAL/TEXT/BLOB).</summary>
        static ColType? Declared(string d)
        {
            if (d == "" || d == "INTEGER" || d == "REAL" || d == "TEXT" || d == "BLOB") return null;
            if (d.StartsWith("BIGINT")) return ColType.BigInt;
            if (d.Contains("INT")) return ColType.Int;
            if (d.StartsWith("BIT")) return ColType.Bit;
            if (d.Contains("DATE") || d.Contains("TIME")) return ColType.DateTime;
            if (d.Contains("FLOA") || d.Contains("DOUB") || d.Contains("DEC") || d.Contains("NUM") || d.Contains("MONEY") || d.Contains("REAL")) return ColType.Float;
            if (d.Contains("BIN") || d.Contains("IMAGE") || d.Contains("BLOB")) return ColType.VarBinary;
            return ColType.NVarChar;
        }

        static ColType Infer(IEnumerable<object> values)
        {
            var vs = values.Where(v => v != null).ToList();
            if (vs.Count == 0) return ColType.NVarChar;
            if (vs.All(v => v is long)) return vs.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? ColType.Int : ColType.BigInt;
            if (vs.All(v => v is long || v is double)) return ColType.Float;
            if (vs.All(v => v is byte[])) return ColType.VarBinary;
            return ColType.NVarChar;
        }

        static bool TryConvert(ColType t, object v, out object result)
        {
            result = null;
            if (v == null) return true;
            var inv = CultureInfo.InvariantCulture;
            switch (t)
            {
                case ColType.Int:
                case ColType.BigInt:
                    if (v is long l) result = l;
                    else if (v is double d) result = (long)d;
                    else if (v is string s && long.TryParse(s.Trim(), NumberStyles.Integer, inv, out var p)) result = p;
                    else return false;
                    return t == ColType.BigInt || ((long)result >= int.MinValue && (long)result <= int.MaxValue);
                case ColType.Float:
                    if (v is long l2) result = (double)l2;
                    else if (v is double d2) result = d2;
                    else if (v is string s2 && double.TryParse(s2.Trim(), NumberStyles.Float, inv, out var f)) result = f;
                    else return false;
                    return true;
                case ColType.Bit:
                    if (v is long l3) { result = l3 != 0; return true; }
                    if (v is string s3 && (s3 == "1" || s3 == "0" || bool.TryParse(s3, out _))) { result = s3 == "1" || s3.Equals("true", StringComparison.OrdinalIgnoreCase); return true; }
                    return false;
                case ColType.DateTime:
                    if (v is string s4 && SqlRewriter.TryParseDate(s4, 0, out var dt)) { result = dt; return true; }
                    return false;
                case ColType.VarBinary:
                    result = v as byte[];
                    return result != null;
                default:
                    result = v is double dd ? dd.ToString("R", inv) : v is byte[] b ? Convert.ToBase64String(b) : Convert.ToString(v, inv);
                    return true;
            }
        }
    }
}
