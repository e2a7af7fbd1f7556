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
        /// <summary>One request at a time over the whole database.</summary>
        static readonly SemaphoreSlim DbLock = new SemaphoreSlim(1, 1);
        static int _nextId;
        readonly TdsStream _tds;
        readonly SqliteConnection _db;
        readonly int _id = Interlocked.Increment(ref _nextId);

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
                    if ((status & 0x08) != 0) w.EnvChangeBytes(18, new byte[0], new byte[0]);
                    switch (type)
                    {
                        case TdsStream.PreLogin: _tds.Write(TdsStream.Reply, TdsParse.PreLoginReply()); continue;
                        case TdsStream.Login7: Login(payload, w); break;
                        case TdsStream.SqlBatch:
                            var sql = Encoding.Unicode.GetString(payload, TdsParse.SkipAllHeaders(payload), payload.Length - TdsParse.SkipAllHeaders(payload));
                            Locked(() => Execute(sql, new List<KeyValuePair<string, object>>(), w, false));
                            break;
                        case TdsStream.Rpc: Rpc(payload, w); break;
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
            if (!DbLock.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("database is busy");
            try { action(); }
            finally { DbLock.Release(); }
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
            var declared = new List<ColType?>();
            for (int i = 0; i < r.FieldCount; i++)
            {
                string decl = "";
                try { decl = r.GetDataTypeName(i).ToUpperInvariant(); } catch { }
                declared.Add(Declared(decl));
                cols.Add(new Column { Name = r.GetName(i) });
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
                c.Type = declared[i] ?? Infer(raw.Select(x => x[i]));
                bool ok = raw.All(x => TryConvert(c.Type, x[i], out _));
                if (!ok) c.Type = ColType.NVarChar;
                for (int j = 0; j < raw.Count; j++) { TryConvert(c.Type, raw[j][i], out var v); rows[j][i] = v; }
            }
            return (cols, rows);
        }

        /// <summary>Null when the column has no declared type of its own (an expression, or
        /// SQLite's own INTEGER/REAL/TEXT/BLOB).</summary>
        static ColType? Declared(string d)
        {
            if (d == "" || d == "INTEGER" || d == "REAL" || d == "TEXT" || d == "BLOB") return null;
            if (d.Contains("INT")) return ColType.Int;
            if (d.Contains("DATE")) return ColType.DateTime;
            if (d.Contains("FLOA")) return ColType.Float;
            return ColType.NVarChar;
        }

        static ColType Infer(IEnumerable<object> values)
        {
            var vs = values.Where(v => v != null).ToList();
            if (vs.Count == 0) return ColType.NVarChar;
            if (vs.All(v => v is long)) return ColType.Int;
            if (vs.All(v => v is long || v is double)) return ColType.Float;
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
                    if (v is long l) result = l;
                    else if (v is double d) result = (long)d;
                    else if (v is string s && long.TryParse(s.Trim(), NumberStyles.Integer, inv, out var p)) result = p;
                    else return false;
                    return (long)result >= int.MinValue && (long)result <= int.MaxValue;
                case ColType.Float:
                    if (v is long l2) result = (double)l2;
                    else if (v is double d2) result = d2;
                    else if (v is string s2 && double.TryParse(s2.Trim(), NumberStyles.Float, inv, out var f)) result = f;
                    else return false;
                    return true;
                case ColType.DateTime:
                    if (v is string s4 && SqlRewriter.TryParseDate(s4, 0, out var dt)) { result = dt; return true; }
                    return false;
                default:
                    result = v is double dd ? dd.ToString("R", inv) : Convert.ToString(v, inv);
                    return true;
            }
        }
    }
}
