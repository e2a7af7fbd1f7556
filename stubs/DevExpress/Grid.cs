// Stand-in for DevExpress's XtraGrid (GridControl, GridView, GridColumn and their options and
// events), drawn by a WinForms DataGridView. Own code. Row handles are the indexes of the bound
// list's rows in display order (SortInfo's order); cell values are read and written through the row object's
// property named by the column's FieldName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
    public class ViewCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (var v in views) if (!Contains(v)) Add(v); }
    }

    /// <summary>The grid control: hosts the DataGridView that its main view draws into.</summary>
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        object _dataSource;
        BaseView _mainView;
        internal readonly DataGridView Grid = new DataGridView { Dock = DockStyle.Fill };

        public GridControl()
        {
            Controls.Add(Grid);
            ContextMenuStripChanged += (s, e) => Grid.ContextMenuStrip = ContextMenuStrip;
        }

        public ViewCollection ViewCollection { get; } = new ViewCollection();

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                if (_mainView == value) return;
                _mainView = value;
                if (value != null && !ViewCollection.Contains(value)) ViewCollection.Add(value);
                if (value != null) value.GridControl = this;
            }
        }

        public object DataSource
        {
            get => _dataSource;
            set { _dataSource = value; (_mainView as GridView)?.OnDataSourceChanged(); }
        }

        public void BeginInit() { }
        public void EndInit() { (_mainView as GridView)?.Rebuild(); }
        protected override Size DefaultSize => new Size(400, 200);
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public DefaultBoolean Printable { get; set; } = DefaultBoolean.Default;
    }

    public class GridColumn : Component
    {
        bool _visible;
        int _visibleIndex = -1, _width = 75;

        public GridView View { get; internal set; }
        public string Name { get; set; }
        public string FieldName { get; set; } = string.Empty;
        public object Tag { get; set; }
        public int MinWidth { get; set; } = 20;
        public RepositoryItem ColumnEdit { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        /// <summary>The bound property's [DisplayName], else the field name split at its capitals.</summary>
        public string Caption => View?.FieldDisplayName(FieldName) ?? SplitName(FieldName);
        public bool Visible { get => _visible; set { _visible = value; View?.OnColumnChanged(this); } }
        /// <summary>
        /// Here VisibleIndex only orders columns, and Visible alone shows or hides them. In
        /// DevExpress, a VisibleIndex of -1 hides a column and a non-negative index shows it.
        /// </summary>
        public int VisibleIndex { get => _visibleIndex; set { _visibleIndex = value; View?.OnColumnChanged(this); } }
        public int Width { get => _width; set { _width = value; View?.OnColumnChanged(this); } }

        static string SplitName(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && char.IsUpper(s[i]) && (char.IsLower(s[i - 1]) || (i + 1 < s.Length && char.IsLower(s[i + 1])))) sb.Append(' ');
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly GridView _view;
        internal GridColumnCollection(GridView view) { _view = view; }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
        /// <summary>
        /// Only inserting a column rebuilds the view. Removing or replacing one leaves its
        /// DataGridView column in place until something else rebuilds, whereas DevExpress drops it
        /// from the view.
        /// </summary>
        protected override void InsertItem(int index, GridColumn item) { item.View = _view; base.InsertItem(index, item); _view.Rebuild(); }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        public void AddRange(GridColumnSortInfo[] items) { foreach (var i in items) Add(i); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ScrollVisibility { Always }
    public enum ShowFilterPanelMode { Never }

    public abstract class BaseView : Component, ISupportInitialize
    {
        GridControl _grid;
        public string Name { get; set; }
        public event EventHandler Click;
        protected void RaiseClick(EventArgs e) => Click?.Invoke(this, e);

        public GridControl GridControl
        {
            get => _grid;
            set { if (_grid == value) return; _grid = value; if (value != null) { value.MainView = this; OnGridControlSet(); } }
        }
        protected virtual void OnGridControlSet() { }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void PrintInitializeEventHandler(object sender, PrintInitializeEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
    }

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        internal RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle,
            GridColumn column, string displayText)
        {
            Cache = cache; Bounds = bounds; Appearance = appearance; RowHandle = rowHandle; Column = column;
            DisplayText = displayText;
        }
        public GraphicsCache Cache { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public string DisplayText { get; }
    }

    public class PrintInitializeEventArgs : EventArgs
    {
        public PrintInitializeEventArgs(IPrintingSystem printingSystem) { PrintingSystem = printingSystem; }
        public IPrintingSystem PrintingSystem { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridCellInfo
    {
        internal GridCellInfo(Rectangle bounds) { Bounds = bounds; }
        public Rectangle Bounds { get; }
    }

    public class GridViewInfo
    {
        readonly GridView _view;
        internal GridViewInfo(GridView view) { _view = view; }

        /// <summary>The on-screen cell, with bounds relative to the grid control; null when not shown.</summary>
        public GridCellInfo GetGridCellInfo(int rowHandle, GridColumn column)
        {
            var r = _view.GetCellBounds(rowHandle, column);
            return r.IsEmpty ? null : new GridCellInfo(r);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { CheckBoxRowSelect }

    public class GridViewAppearances
    {
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
    }

    public class GridOptionsPrint
    {
        public string RtfPageHeader { get; set; } = string.Empty;
        public bool EnableAppearanceOddRow { get; set; }
    }

    public class GridOptionsSelection
    {
        public int CheckBoxSelectorColumnWidth { get; set; } = 30;
        /// <summary>
        /// MultiSelect alone adds the check-box selector column, whatever MultiSelectMode holds,
        /// and it is read only when the view rebuilds. In DevExpress the check boxes appear only in
        /// CheckBoxRowSelect mode.
        /// </summary>
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public DefaultBoolean ShowCheckBoxSelectorInPrintExport { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>
    /// Only ColumnAutoWidth takes effect, turning on fill sizing at rebuild. No auto filter row,
    /// filter panel or group panel is ever drawn, though DevExpress shows the group panel by
    /// default and the filter row when asked.
    /// </summary>
    public class GridOptionsView
    {
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowAutoFilterRow { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
    }

    public class GridView : BaseView
    {
        const int ButtonWidth = 18;
        IList _rows = new object[0];
        IBindingList _watched;
        readonly HashSet<int> _selected = new HashSet<int>();
        int _focusedRow = GridControl.InvalidRowHandle;
        GridColumn _focusedColumn;
        bool _sync, _approvedEdit;
        DataGridView _hooked;

        public GridView() { Columns = new GridColumnCollection(this); }

        public GridColumnCollection Columns { get; }
        /// <summary>
        /// Changes to SortInfo are not watched. Rows are re-sorted only on the next load (a data
        /// source change, a rebuild or a list reset), whereas DevExpress re-sorts at once.
        /// </summary>
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public ScrollVisibility HorzScrollVisibility { get; set; }
        /// <summary>Kept and handed back; rows are not filtered by it.</summary>
        public string ActiveFilterString { get; set; } = string.Empty;
        public bool IsDefaultState => !(Grid?.IsCurrentCellInEditMode ?? false) && ActiveEditor == null;
        public BaseEdit ActiveEditor { get; private set; }

        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event SelectionChangedEventHandler SelectionChanged;
        public event CancelEventHandler ShowingEditor;
        public event CellValueChangedEventHandler CellValueChanged;
        public event PrintInitializeEventHandler PrintInitialize;

        DataGridView Grid => GridControl?.Grid;
        bool HasSelector => OptionsSelection.MultiSelect;

        // ---------- rows and values ----------
        public int DataRowCount => _rows.Count;
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < _rows.Count;
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? _rows[rowHandle] : null;

        public object GetRowCellValue(int rowHandle, string fieldName) => ValueOf(GetRow(rowHandle), fieldName);

        static object ValueOf(object row, string fieldName)
        {
            var pd = row == null ? null : TypeDescriptor.GetProperties(row)[fieldName ?? ""];
            return pd?.GetValue(row);
        }
        public object GetRowCellValue(int rowHandle, GridColumn column) => column == null ? null : GetRowCellValue(rowHandle, column.FieldName);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);

        /// <summary>Writes through the row object's property, repaints the row and raises CellValueChanged for a field that has a column.</summary>
        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            var row = GetRow(rowHandle);
            var pd = row == null ? null : TypeDescriptor.GetProperties(row)[fieldName ?? ""];
            if (pd == null || pd.IsReadOnly) return;
            var v = ConvertTo(value, pd.PropertyType);
            pd.SetValue(row, v);
            var col = Columns[fieldName];
            RefreshRowCell(rowHandle, col);
            InvalidateRow(rowHandle); // DevExpress repaints the whole row: its colours may follow the new value
            if (col != null) CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, col));
        }
        public void SetRowCellValue(int rowHandle, GridColumn column, object value) { if (column != null) SetRowCellValue(rowHandle, column.FieldName, value); }
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(FocusedRowHandle, fieldName, value);

        public string GetRowCellDisplayText(int rowHandle, GridColumn column) => FormatValue(GetRowCellValue(rowHandle, column), column);

        internal static string FormatValue(object v, GridColumn col)
        {
            if (v == null || v is DBNull) return string.Empty;
            var f = col?.DisplayFormat;
            // Dates always show in the current culture's short-date pattern, whatever
            // DisplayFormat holds. DevExpress would apply a DateTime FormatString.
            if (v is DateTime d) return d.ToString("d", CultureInfo.CurrentCulture);
            if (f != null && f.FormatType == FormatType.Numeric && f.FormatString != "" && v is IFormattable n && !(v is Enum))
                return n.ToString(f.FormatString, CultureInfo.CurrentCulture);
            return Convert.ToString(v, CultureInfo.CurrentCulture);
        }

        static object ConvertTo(object v, Type t)
        {
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (v == null || v is DBNull) return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (u.IsEnum) return v is string s ? Enum.Parse(u, s) : Enum.ToObject(u, v);
            if (v is string str && u != typeof(string) && str.Trim() == "") return t.IsValueType && u == t ? Activator.CreateInstance(t) : null;
            return Convert.ChangeType(v, u, CultureInfo.CurrentCulture);
        }

        public void RefreshRow(int rowHandle) { foreach (var c in Columns) RefreshRowCell(rowHandle, c); }
        public void RefreshRowCell(int rowHandle, GridColumn column)
        {
            var g = Grid;
            if (g == null || column == null || !IsValidRowHandle(rowHandle) || rowHandle >= g.Rows.Count) return;
            var dc = DgvColumn(column);
            if (dc == null) return;
            _sync = true;
            try { g.Rows[rowHandle].Cells[dc.Index].Value = GetRowCellDisplayText(rowHandle, column); }
            finally { _sync = false; }
            g.InvalidateCell(dc.Index, rowHandle);
        }
        public void ClearColumnsFilter() => ActiveFilterString = string.Empty;

        // ---------- selection ----------
        public int SelectedRowsCount => _selected.Count;
        public int[] GetSelectedRows() => _selected.OrderBy(h => h).ToArray();

        public void SelectRow(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle) || !_selected.Add(rowHandle)) return;
            InvalidateRow(rowHandle);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }
        public void UnselectRow(int rowHandle)
        {
            if (!_selected.Remove(rowHandle)) return;
            InvalidateRow(rowHandle);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }
        public void ClearSelection()
        {
            if (_selected.Count == 0) return;
            _selected.Clear();
            Grid?.Invalidate();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }
        public void SelectAll()
        {
            for (int i = 0; i < _rows.Count; i++) _selected.Add(i);
            Grid?.Invalidate();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        void InvalidateRow(int h) { var g = Grid; if (g != null && h < g.Rows.Count) g.InvalidateRow(h); }

        // ---------- focus and editors ----------
        public int FocusedRowHandle
        {
            get => _focusedRow;
            set { _focusedRow = IsValidRowHandle(value) ? value : GridControl.InvalidRowHandle; MoveCurrentCell(); }
        }
        public GridColumn FocusedColumn
        {
            get => _focusedColumn;
            set { _focusedColumn = value; MoveCurrentCell(); }
        }

        void MoveCurrentCell()
        {
            var g = Grid;
            if (g == null || _focusedRow < 0 || _focusedRow >= g.Rows.Count) return;
            var dc = DgvColumn(_focusedColumn) ?? g.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible && c.Tag is GridColumn);
            if (dc == null || !dc.Visible) return;
            var cell = g.Rows[_focusedRow].Cells[dc.Index];
            if (g.CurrentCell == cell) return;
            _sync = true;
            try { g.CurrentCell = cell; } catch (Exception) { } finally { _sync = false; }
            g.Invalidate();
        }

        /// <summary>Opens the focused cell's editor unless the column is read-only or ShowingEditor cancels.
        /// Button columns get a ButtonEdit in ActiveEditor whose PerformClick presses a button.</summary>
        public void ShowEditor()
        {
            var col = _focusedColumn;
            if (col == null || !IsValidRowHandle(_focusedRow) || !col.OptionsColumn.AllowEdit) return;
            var ce = new CancelEventArgs();
            ShowingEditor?.Invoke(this, ce);
            if (ce.Cancel) return;
            if (col.ColumnEdit is RepositoryItemButtonEdit rb)
            {
                var be = rb.CreateEditor();
                be.EditValue = GetRowCellValue(_focusedRow, col);
                ActiveEditor = be;
            }
            else if (Grid != null)
            {
                _approvedEdit = true;
                try { Grid.BeginEdit(true); } finally { _approvedEdit = false; }
            }
        }

        public void CloseEditor()
        {
            // A ButtonEdit's EditValue is dropped here, not written back to the cell as
            // DevExpress's CloseEditor does. Only a DataGridView edit in progress is committed.
            ActiveEditor = null;
            if (Grid != null && Grid.IsCurrentCellInEditMode) Grid.EndEdit();
        }

        public GridViewInfo GetViewInfo() => new GridViewInfo(this);

        internal Rectangle GetCellBounds(int rowHandle, GridColumn column)
        {
            var g = Grid;
            var dc = DgvColumn(column);
            if (g == null || dc == null || !IsValidRowHandle(rowHandle) || rowHandle >= g.Rows.Count) return Rectangle.Empty;
            var r = g.GetCellDisplayRectangle(dc.Index, rowHandle, false);
            if (r.IsEmpty) return r;
            r.Offset(g.Location);
            return r;
        }

        // ---------- export ----------
        internal IEnumerable<GridColumn> PrintableColumns =>
            Columns.Where(c => c.Visible && c.OptionsColumn.Printable != DefaultBoolean.False).OrderBy(c => c.VisibleIndex);

        internal PrintingSystemBase PreparePrinting()
        {
            var ps = new PrintingSystemBase();
            PrintInitialize?.Invoke(this, new PrintInitializeEventArgs(ps));
            return ps;
        }

        /// <summary>Writes every row's printable columns to a PDF, the page header on top of each page.</summary>
        public void ExportToPdf(string filePath) => GridExporter.ToPdf(this, filePath);
        /// <summary>Writes the page header, the column captions and every row's printable columns to an .xlsx sheet.</summary>
        public void ExportToXlsx(string filePath) => GridExporter.ToXlsx(this, filePath);

        // ---------- binding to the DataGridView ----------
        protected override void OnGridControlSet() => Rebuild();
        public override void EndInit() => Rebuild();

        internal void OnDataSourceChanged() => LoadRows();

        internal void OnColumnChanged(GridColumn col)
        {
            var dc = DgvColumn(col);
            if (dc == null) return;
            dc.HeaderText = col.Caption;
            dc.Width = Math.Max(col.Width, col.MinWidth);
            dc.Visible = col.Visible;
            int i = HasSelector ? 1 : 0;
            foreach (var c in DisplayOrder()) { var d = DgvColumn(c); if (d != null) d.DisplayIndex = i++; }
        }

        IEnumerable<GridColumn> DisplayOrder() => Columns.OrderBy(c => c.Visible && c.VisibleIndex >= 0 ? c.VisibleIndex : int.MaxValue).ToList();

        DataGridViewColumn DgvColumn(GridColumn col) =>
            col == null || Grid == null ? null : Grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == col);

        internal string FieldDisplayName(string field)
        {
            var ds = GridControl?.DataSource;
            var pd = ds == null ? null : ListBindingHelper.GetListItemProperties(ds).Find(field ?? "", false);
            return pd != null && pd.DisplayName != pd.Name ? pd.DisplayName : null;
        }

        static IList ResolveList(object ds)
        {
            if (ds is IList l) return l;
            if (ds is IListSource ls) return ls.GetList();
            if (ds is IEnumerable e) return e.Cast<object>().ToList();
            return new object[0];
        }

        internal void Rebuild()
        {
            var g = Grid;
            if (g == null) return;
            Hook(g);
            _sync = true;
            try
            {
                g.Columns.Clear();
                if (HasSelector)
                    g.Columns.Add(new DataGridViewTextBoxColumn { Name = "__selector", HeaderText = "", Width = OptionsSelection.CheckBoxSelectorColumnWidth, ReadOnly = true, Frozen = true, SortMode = DataGridViewColumnSortMode.NotSortable, Resizable = DataGridViewTriState.False });
                foreach (var col in DisplayOrder())
                {
                    // NotSortable means clicking a header never sorts, unlike DevExpress's
                    // default. Row order comes only from SortInfo when rows load.
                    var dc = new DataGridViewTextBoxColumn
                    {
                        Name = "col_" + col.FieldName, HeaderText = col.Caption, Tag = col, Visible = col.Visible,
                        Width = Math.Max(col.Width, col.MinWidth), SortMode = DataGridViewColumnSortMode.NotSortable,
                        ReadOnly = !col.OptionsColumn.AllowEdit || col.ColumnEdit is RepositoryItemButtonEdit,
                    };
                    if (col.ColumnEdit is RepositoryItemTextEdit te && te.MaxLength > 0) dc.MaxInputLength = te.MaxLength;
                    g.Columns.Add(dc);
                }
                g.ColumnHeadersDefaultCellStyle.Alignment = Appearance.HeaderPanel.TextOptions.HAlignment == HorzAlignment.Center
                    ? DataGridViewContentAlignment.MiddleCenter : DataGridViewContentAlignment.MiddleLeft;
                g.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            }
            finally { _sync = false; }
            LoadRows();
        }

        void LoadRows()
        {
            if (_watched != null) _watched.ListChanged -= OnListChanged;
            var source = ResolveList(GridControl?.DataSource);
            _rows = Sorted(source);
            _watched = source as IBindingList;
            if (_watched != null) _watched.ListChanged += OnListChanged;
            bool hadSelection = _selected.Count > 0;
            _selected.Clear();
            ActiveEditor = null;
            var g = Grid;
            if (g != null)
            {
                _sync = true;
                try
                {
                    g.Rows.Clear();
                    foreach (DataGridViewColumn dc in g.Columns) if (dc.Tag is GridColumn c) dc.HeaderText = c.Caption;
                    if (g.Columns.Count > 0 && _rows.Count > 0)
                    {
                        g.Rows.Add(_rows.Count);
                        foreach (DataGridViewColumn dc in g.Columns)
                            if (dc.Tag is GridColumn col)
                                for (int i = 0; i < _rows.Count; i++) g.Rows[i].Cells[dc.Index].Value = GetRowCellDisplayText(i, col);
                    }
                }
                finally { _sync = false; }
            }
            _focusedRow = _rows.Count > 0 ? 0 : GridControl.InvalidRowHandle;
            if (_focusedColumn == null) _focusedColumn = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault();
            MoveCurrentCell();
            if (hadSelection) SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        /// <summary>The rows in SortInfo order; the source itself when nothing sorts it.</summary>
        IList Sorted(IList source)
        {
            var sorts = SortInfo.Where(s => s.Column != null).ToList();
            if (sorts.Count == 0) return source;
            var rows = source.Cast<object>().OrderBy(r => 0);
            foreach (var s in sorts)
            {
                var field = s.Column.FieldName;
                // Every key sorts ascending. SortOrder is ignored, so a Descending entry still
                // sorts ascending, unlike DevExpress.
                rows = rows.ThenBy(r => ValueOf(r, field));
            }
            return rows.ToList();
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0) RefreshRow(_rows.IndexOf(((IList)sender)[e.NewIndex]));
            else if (e.ListChangedType != ListChangedType.PropertyDescriptorChanged) LoadRows();
        }

        void Hook(DataGridView g)
        {
            if (_hooked == g) return;
            _hooked = g;
            g.AllowUserToAddRows = false;
            g.AllowUserToDeleteRows = false;
            g.RowHeadersVisible = false;
            g.MultiSelect = false;
            g.SelectionMode = DataGridViewSelectionMode.CellSelect;
            g.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            g.BackgroundColor = Color.White;
            g.CellPainting += OnCellPainting;
            g.CurrentCellChanged += (s, e) =>
            {
                if (_sync || g.CurrentCell == null) return;
                _focusedRow = g.CurrentCell.RowIndex;
                if (g.Columns[g.CurrentCell.ColumnIndex].Tag is GridColumn c) _focusedColumn = c;
                g.Invalidate();
            };
            g.CellBeginEdit += (s, e) =>
            {
                if (_approvedEdit) return;
                var ce = new CancelEventArgs();
                ShowingEditor?.Invoke(this, ce);
                e.Cancel = ce.Cancel;
            };
            g.CellValueChanged += (s, e) =>
            {
                if (_sync || e.RowIndex < 0 || !(g.Columns[e.ColumnIndex].Tag is GridColumn col)) return;
                try { SetRowCellValue(e.RowIndex, col, g.Rows[e.RowIndex].Cells[e.ColumnIndex].Value); }
                catch (Exception) { RefreshRowCell(e.RowIndex, col); }
            };
            g.CellMouseDown += (s, e) =>
            {
                if (e.Button == MouseButtons.Right && e.RowIndex >= 0 && e.ColumnIndex >= 0) g.CurrentCell = g.Rows[e.RowIndex].Cells[e.ColumnIndex];
            };
            g.CellMouseClick += OnCellMouseClick;
            g.ColumnHeaderMouseClick += (s, e) =>
            {
                if (e.Button != MouseButtons.Left || g.Columns[e.ColumnIndex].Name != "__selector") return;
                if (_selected.Count == _rows.Count && _rows.Count > 0) ClearSelection(); else SelectAll();
            };
            g.Click += (s, e) => RaiseClick(e);
        }

        void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            var g = Grid;
            if (e.Button != MouseButtons.Left || e.ColumnIndex < 0) return;
            var dc = g.Columns[e.ColumnIndex];
            if (dc.Name == "__selector")
            {
                if (e.RowIndex >= 0) { if (_selected.Contains(e.RowIndex)) UnselectRow(e.RowIndex); else SelectRow(e.RowIndex); }
                return;
            }
            if (e.RowIndex < 0 || !(dc.Tag is GridColumn col) || !(col.ColumnEdit is RepositoryItemButtonEdit rb)) return;
            var cell = g.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            var hit = ButtonRects(rb, new Rectangle(0, 0, cell.Width - 1, cell.Height - 1)).FirstOrDefault(b => b.Value.Contains(e.Location)).Key;
            if (hit == null) return;
            FocusedRowHandle = e.RowIndex;
            FocusedColumn = col;
            ShowEditor();
            (ActiveEditor as ButtonEdit)?.PerformClick(hit);
        }

        static List<KeyValuePair<EditorButton, Rectangle>> ButtonRects(RepositoryItemButtonEdit rb, Rectangle cell)
        {
            var list = new List<KeyValuePair<EditorButton, Rectangle>>();
            int x = cell.Right;
            foreach (var b in rb.Buttons.Reverse())
            {
                x -= ButtonWidth;
                list.Insert(0, new KeyValuePair<EditorButton, Rectangle>(b, new Rectangle(x, cell.Y + 1, ButtonWidth, cell.Height - 2)));
            }
            return list;
        }

        void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            var g = Grid;
            if (e.ColumnIndex < 0) return;
            var dc = g.Columns[e.ColumnIndex];
            var bounds = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
            if (dc.Name == "__selector")
            {
                e.PaintBackground(e.ClipBounds, false);
                if (e.RowIndex < 0 || e.RowIndex < _rows.Count)
                {
                    bool on = e.RowIndex < 0 ? _rows.Count > 0 && _selected.Count == _rows.Count : _selected.Contains(e.RowIndex);
                    var box = new Rectangle(bounds.X + (bounds.Width - 13) / 2, bounds.Y + (bounds.Height - 13) / 2, 13, 13);
                    ControlPaint.DrawCheckBox(e.Graphics, box, on ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
                }
                e.Handled = true;
                return;
            }
            if (e.RowIndex < 0 || e.RowIndex >= _rows.Count || !(dc.Tag is GridColumn col)) return;

            int h = e.RowIndex;
            bool focusedRow = h == _focusedRow;
            var app = new AppearanceObject
            {
                BackColor = focusedRow ? Color.FromArgb(214, 230, 250) : _selected.Contains(h) ? Color.FromArgb(236, 244, 255) : Color.White,
                ForeColor = Color.Black,
                Font = g.Font,
            };
            app.TextOptions.HAlignment = col.AppearanceCell.TextOptions.HAlignment;
            var value = GetRowCellValue(h, col);
            var cache = new GraphicsCache(e.Graphics) { Deferred = true };
            var args = new RowCellCustomDrawEventArgs(cache, bounds, app, h, col, FormatValue(value, col));
            CustomDrawCell?.Invoke(this, args);
            // The cell is always painted after CustomDrawCell, using the appearance the handler
            // left. There is no Handled flag to skip default drawing, as DevExpress's arguments
            // offer.
            PaintCell(e.Graphics, bounds, args, col, focusedRow && col == _focusedColumn);
            cache.Flush();
            using (var grid = new Pen(g.GridColor))
            {
                e.Graphics.DrawLine(grid, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
                e.Graphics.DrawLine(grid, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
            }
            e.Handled = true;
        }

        void PaintCell(Graphics gr, Rectangle r, RowCellCustomDrawEventArgs a, GridColumn col, bool focusedCell)
        {
            using (var back = new SolidBrush(a.Appearance.BackColor)) gr.FillRectangle(back, r);
            var text = new Rectangle(r.X + 2, r.Y, r.Width - 4, r.Height);
            if (col.ColumnEdit is RepositoryItemButtonEdit rb && a.RowHandle == _focusedRow)
            {
                var buttons = ButtonRects(rb, r);
                foreach (var b in buttons) XPaint.DrawEditorButton(gr, b.Value, b.Key.Kind);
                if (buttons.Count > 0) text.Width = Math.Max(0, buttons[0].Value.X - text.X);
            }
            using (var fmt = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
            using (var fore = new SolidBrush(a.Appearance.ForeColor))
            {
                var ha = a.Appearance.TextOptions.HAlignment;
                fmt.Alignment = ha == HorzAlignment.Far ? StringAlignment.Far : ha == HorzAlignment.Center ? StringAlignment.Center : StringAlignment.Near;
                gr.DrawString(a.DisplayText ?? "", a.Appearance.Font ?? Control.DefaultFont, fore, text, fmt);
            }
            if (focusedCell) using (var p = new Pen(Color.FromArgb(90, 140, 210))) gr.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
        }
    }
}
