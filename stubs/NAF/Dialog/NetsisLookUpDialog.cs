// Stand-in for the ERP host's plug-in SDK (NAF): the lookup dialog the host opens for a
// NetsisNetLookUp. Lists the lookup's fields of its view on the ERP database, lets the user
// filter and pick a row, and hands back the ReturnIndex-th field as {"result_Data": ...}.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace NAF.Dialog
{
    public class NetsisLookUpDialog : Form
    {
        private readonly DataTable _table;
        private readonly DataView _view;
        private readonly DataGridView _grid;
        private readonly TextBox _filter;

        /// <summary>Index (into the loaded table) of the row the user chose, or null.</summary>
        private int? _chosenRow;

        /// <summary>Opens the lookup modally; returns {"result_Data": "value"} or null when nothing is chosen.</summary>
        public static string Show(NetsisNetLookUp lookUp, string connectionString)
        {
            if (lookUp == null) throw new ArgumentNullException(nameof(lookUp));
            if (lookUp.LookUpFields.Count == 0) throw new ArgumentException("The lookup has no fields.");
            if (lookUp.ReturnIndex < 1 || lookUp.ReturnIndex > lookUp.LookUpFields.Count)
                throw new ArgumentOutOfRangeException(nameof(lookUp), "ReturnIndex must name one of the lookup's fields (1-based).");

            var table = LoadRows(lookUp, connectionString);
            int? row;
            using (var dialog = new NetsisLookUpDialog(lookUp, table))
                row = dialog.ShowDialog() == DialogResult.OK ? dialog._chosenRow : null;

            if (row == null) return null;
            var value = table.Rows[row.Value][lookUp.ReturnIndex - 1];
            return "{\"result_Data\": " + (value == DBNull.Value ? "null" : JsonString(Convert.ToString(value))) + "}";
        }

        /// <summary>SELECT the lookup's fields FROM its view [WHERE its where-clause].</summary>
        private static DataTable LoadRows(NetsisNetLookUp lookUp, string connectionString)
        {
            var sql = "SELECT " + string.Join(", ", lookUp.LookUpFields.Select(f => f.FieldName.Trim()))
                      + " FROM " + lookUp.ViewName.Trim();
            if (!string.IsNullOrWhiteSpace(lookUp.WhereClause)) sql += " WHERE " + lookUp.WhereClause;

            var table = new DataTable();
            using (var conn = new SqlConnection(connectionString))
            using (var adapter = new SqlDataAdapter(sql, conn))
                adapter.Fill(table);
            return table;
        }

        private NetsisLookUpDialog(NetsisNetLookUp lookUp, DataTable table)
        {
            _table = table;
            _view = new DataView(table);
            Text = lookUp.LookUpCation;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(700, 450);
            MinimizeBox = false;
            ShowInTaskbar = false;

            _filter = new TextBox { Dock = DockStyle.Top };
            _filter.TextChanged += (s, e) => ApplyFilter();
            _filter.KeyDown += (s, e) => { if (e.KeyCode == Keys.Down) { _grid.Focus(); e.Handled = true; } };

            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoGenerateColumns = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            };
            for (var i = 0; i < table.Columns.Count && i < lookUp.LookUpFields.Count; i++)
                _grid.Columns.Add(new DataGridViewTextBoxColumn
                {
                    DataPropertyName = table.Columns[i].ColumnName,
                    HeaderText = lookUp.LookUpFields[i].FieldCaption,
                });
            _grid.DataSource = _view;
            _grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) Pick(); };

            var ok = new Button { Text = "Tamam", DialogResult = DialogResult.None };
            ok.Click += (s, e) => Pick();
            var cancel = new Button { Text = "Vazgeç", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36,
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            Controls.Add(_grid);
            Controls.Add(_filter);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ActiveControl = _filter;
        }

        private void ApplyFilter()
        {
            var text = _filter.Text.Trim();
            if (text.Length == 0) { _view.RowFilter = ""; return; }
            // Escape for a LIKE pattern inside a DataColumn expression string.
            var pattern = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '\'') pattern.Append("''");
                else if (c == '*' || c == '%' || c == '[' || c == ']') pattern.Append('[').Append(c).Append(']');
                else pattern.Append(c);
            }
            _view.RowFilter = string.Join(" OR ", _table.Columns.Cast<DataColumn>().Select(col =>
                "CONVERT([" + col.ColumnName + "], 'System.String') LIKE '%" + pattern + "%'"));
        }

        private void Pick()
        {
            var item = _grid.CurrentRow?.DataBoundItem as DataRowView;
            if (item == null) return;
            _chosenRow = _table.Rows.IndexOf(item.Row);
            DialogResult = DialogResult.OK;
        }

        private static string JsonString(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
