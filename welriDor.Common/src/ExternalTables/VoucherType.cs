/*
 * Reads and writes the voucher type stored against a UniqueId in WELRIDOR_VOUCHERTYPE. Each call
 * opens its own connection and disposes it when it ends. The two methods share only the connection
 * string, so they can be called in any order.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace welriDor.Common.ExternalTables
{
    /// <summary>
    /// The plug-in's own table WELRIDOR_VOUCHERTYPE: the voucher type a user chose for a bank
    /// movement (by its UniqueId) before posting it.
    /// </summary>
    public class VoucherType
    {
        private readonly string _connectionString;

        public VoucherType(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Returns the VoucherType of the first matching row; no row and a database NULL both give
        /// null, so callers cannot tell them apart.
        /// </summary>
        public async Task<int?> GetVoucherTypeAsync(string uniqueId)
        {
            using (var conn = new SqlConnection(_connectionString))
            using (var comm = new SqlCommand("SELECT TOP 1 VoucherType FROM WELRIDOR_VOUCHERTYPE WHERE UniqueId = @uniqueId", conn))
            {
                // A null uniqueId is sent as DBNull, which the equality test does not match, so
                // the lookup returns null.
                comm.Parameters.AddWithValue("uniqueId", (object)uniqueId ?? DBNull.Value);
                await conn.OpenAsync().ConfigureAwait(false);
                var result = await comm.ExecuteScalarAsync().ConfigureAwait(false);
                return result == null || result == DBNull.Value ? (int?)null : Convert.ToInt32(result);
            }
        }

        /// <summary>
        /// Adds a new row on every call without looking for an existing UniqueId.
        /// </summary>
        public async Task InsertTableAsync(string uniqueId, int voucherType)
        {
            using (var conn = new SqlConnection(_connectionString))
            using (var comm = new SqlCommand("INSERT INTO WELRIDOR_VOUCHERTYPE (UniqueId, VoucherType) VALUES (@uniqueId, @voucherType)", conn))
            {
                comm.Parameters.AddWithValue("uniqueId", uniqueId);
                comm.Parameters.AddWithValue("voucherType", voucherType);
                await conn.OpenAsync().ConfigureAwait(false);
                await comm.ExecuteNonQueryAsync().ConfigureAwait(false);
            }
        }
    }
}
