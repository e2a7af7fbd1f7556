/*
 * Reads and writes one SQL Server table. Each call opens its own SqlConnection from the stored
 * string and disposes it, so no connection stays open between calls. Instance builds a new object
 * on every call rather than returning a shared one. Lookups match on the movement id and both type
 * numbers, and an insert adds one row and then logs it.
 */
using System;
using System.Data.SqlClient;
using fenmeLia.Models;
using welriDor.Common;

namespace fenmeLia
{
    /// <summary>
    /// The plug-in's own table WELRIDOR_VOUCHERNUMBERMAP, linking a bank movement to the cheque
    /// or bill numbers it was posted with.
    /// </summary>
    public class VoucherNumberMap
    {
        private readonly string _connectionString;
        private readonly Log _log;

        private VoucherNumberMap(string connectionString, Log log)
        {
            _connectionString = connectionString;
            _log = log;
        }

        public static VoucherNumberMap Instance(string connectionString, Log log)
        {
            return new VoucherNumberMap(connectionString, log);
        }

        /// <summary>
        /// The first ERP number mapped to the movement for that type and detail, or null.
        /// </summary>
        public string GetVoucherNumberMap(string bankMWUniqueId, int voucherType, int voucherTypeDetail)
        {
            using (var conn = new SqlConnection(_connectionString))
            using (var comm = new SqlCommand("SELECT TOP 1 ErpUniqueId FROM WELRIDOR_VOUCHERNUMBERMAP WHERE BankMWUniqueId = @uniqueId AND VoucherType = @voucherType AND VoucherTypeDetail = @voucherTypeDetail", conn))
            {
                // A null movement id is sent as DBNull. Under SQL Server's default ANSI_NULLS, "=
                // NULL" is never true, so such a lookup finds no row and returns null.
                comm.Parameters.AddWithValue("uniqueId", (object)bankMWUniqueId ?? DBNull.Value);
                comm.Parameters.AddWithValue("voucherType", voucherType);
                comm.Parameters.AddWithValue("voucherTypeDetail", voucherTypeDetail);
                conn.Open();
                // ExecuteScalar gives null when no row matches, which makes the result null. With
                // several matching rows, TOP 1 without ORDER BY returns whichever row the server
                // reads first.
                return comm.ExecuteScalar()?.ToString();
            }
        }

        public void InsertTable(VoucherNumberMapModel model)
        {
            using (var conn = new SqlConnection(_connectionString))
            using (var comm = new SqlCommand("INSERT INTO WELRIDOR_VOUCHERNUMBERMAP (BankMWUniqueId, ErpUniqueId, VoucherType, VoucherTypeDetail) VALUES (@uniqueId, @erpUniqueId, @voucherType, @voucherTypeDetail)", conn))
            {
                comm.Parameters.AddWithValue("uniqueId", model.BankMWUniqueId);
                comm.Parameters.AddWithValue("erpUniqueId", model.ErpUniqueId);
                comm.Parameters.AddWithValue("voucherType", model.VoucherType);
                comm.Parameters.AddWithValue("voucherTypeDetail", model.VoucherTypeDetail);
                conn.Open();
                comm.ExecuteNonQuery();
            }

            // This line runs only after ExecuteNonQuery returns. A failing insert throws before
            // it, so nothing is logged for that insert.
            _log.Write($"Voucher number map: {model.BankMWUniqueId} -> {model.ErpUniqueId}", welriDor.Common.Models.Enums.LogStatus.Default);
        }
    }
}
