// Stand-in for DevExpress's XtraEditors (SimpleButton, LabelControl, DateEdit, ComboBoxEdit,
// ButtonEdit), their repository items and editor buttons, built on WinForms controls. Own code.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only three of DevExpress's predefined button kinds are defined here; the library's others,
    /// such as Plus, Close or Search, do not exist in this stub.
    /// </summary>
    public enum ButtonPredefines { Ellipsis, Delete, DropDown }
    public enum TextEditStyles { Standard, DisableTextEditor }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
    }

    public class ComboBoxItemCollection : Collection<object>
    {
        internal event EventHandler Changed;
        /// <summary>
        /// Only AddRange raises Changed. A single Add, Insert, Remove or Clear goes through
        /// Collection and raises nothing, so a ComboBoxEdit's list stays stale until the next
        /// AddRange, EndInit, TextEditStyle change or EditValue change. DevExpress's combo shows
        /// items added one at a time.
        /// </summary>
        public void AddRange(object[] items) { foreach (var i in items) base.InsertItem(Count, i); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor settings that a column or an editor shares.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        internal event EventHandler PropertiesChanged;
        protected void OnPropertiesChanged() => PropertiesChanged?.Invoke(this, EventArgs.Empty);
        public void BeginInit() { }
        public void EndInit() { OnPropertiesChanged(); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public int MaxLength { get; set; }
        TextEditStyles _style;
        public TextEditStyles TextEditStyle { get => _style; set { _style = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public event ButtonPressedEventHandler ButtonClick;

        /// <summary>Raises ButtonClick as the editor does when one of its buttons is pressed.</summary>
        protected internal virtual void RaiseButtonClick(object sender, ButtonPressedEventArgs e) => ButtonClick?.Invoke(sender, e);

        /// <summary>Makes the in-place editor that a grid cell opens with these settings.</summary>
        public virtual ButtonEdit CreateEditor() => new ButtonEdit(this);
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit { }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Items.Changed += (s, e) => OnPropertiesChanged(); }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>Base of the editors: a control holding an EditValue.</summary>
    public class BaseEdit : Control
    {
        object _value;
        public virtual object EditValue
        {
            get => _value;
            set { if (Equals(_value, value)) return; _value = value; OnEditValueChanged(); }
        }
        protected virtual void OnEditValueChanged() { base.Text = DisplayText; }
        protected virtual string DisplayText => _value == null ? string.Empty : Convert.ToString(_value, CultureInfo.CurrentCulture);
        public override string Text { get => DisplayText; set => EditValue = value; }
        protected override Size DefaultSize => new Size(100, 20);
    }

    /// <summary>Text box with editor buttons; in the grid it is the in-place editor of button columns.</summary>
    public class ButtonEdit : BaseEdit
    {
        public ButtonEdit(RepositoryItemButtonEdit properties) { Properties = properties; }
        public RepositoryItemButtonEdit Properties { get; }

        /// <summary>Presses the given button: raises ButtonClick of its repository item.</summary>
        public void PerformClick(EditorButton button)
        {
            if (button == null) return;
            Properties.RaiseButtonClick(this, new ButtonPressedEventArgs(button));
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { ImageOptions.Apply = img => { Image = img; ImageAlign = ContentAlignment.MiddleLeft; TextImageRelation = TextImageRelation.ImageBeforeText; }; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
    }

    public class LabelControl : Label
    {
        ToolTip _tip;
        string _toolTip;
        public LabelControl()
        {
            AutoSize = true;
            Appearance.Changed += (s, e) =>
            {
                if (Appearance.Font != null) Font = Appearance.Font;
                if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
                if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            };
            ImageOptions.Apply = img => Image = img;
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public string ToolTip
        {
            get => _toolTip;
            set { _toolTip = value; if (_tip == null) _tip = new ToolTip(); _tip.SetToolTip(this, value); }
        }
    }

    /// <summary>Date editor: a text box with a drop-down calendar; EditValue is a DateTime or null.</summary>
    public class DateEdit : BaseEdit
    {
        readonly TextBox _box = new TextBox { Dock = DockStyle.Fill };
        readonly Button _drop = new Button { Dock = DockStyle.Right, Width = 20, FlatStyle = FlatStyle.Flat };

        public DateEdit()
        {
            Controls.Add(_box);
            Controls.Add(_drop);
            _box.Validated += (s, e) => ParseBox();
            _box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) ParseBox(); };
            _drop.Click += (s, e) => ShowCalendar();
            _drop.Paint += (s, e) => DevExpress.Utils.Paint.XPaint.DrawEditorButton(e.Graphics, _drop.ClientRectangle, ButtonPredefines.DropDown);
        }

        /// <summary>
        /// DateEdit never reads these settings, so a TextEditStyle of DisableTextEditor still
        /// leaves the box open to typing here, unlike DevExpress.
        /// </summary>
        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();

        public DateTime DateTime
        {
            get => EditValue is DateTime d ? d : DateTime.MinValue;
            set => EditValue = value;
        }

        public override object EditValue
        {
            get => base.EditValue;
            set => base.EditValue = value is string s ? (DateTime.TryParse(s, out var d) ? (object)d : null) : value;
        }

        protected override string DisplayText => EditValue is DateTime d ? d.ToString("d", CultureInfo.CurrentCulture) : string.Empty;

        protected override void OnEditValueChanged() { _box.Text = DisplayText; base.OnEditValueChanged(); }

        void ParseBox()
        {
            var t = _box.Text.Trim();
            if (t.Length == 0) EditValue = null;
            else if (DateTime.TryParse(t, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d)) EditValue = d.Date;
            _box.Text = DisplayText;
        }

        void ShowCalendar()
        {
            var cal = new MonthCalendar { MaxSelectionCount = 1 };
            if (EditValue is DateTime d) cal.SetDate(d);
            var host = new ToolStripControlHost(cal) { Margin = Padding.Empty, Padding = Padding.Empty };
            var drop = new ToolStripDropDown { Padding = Padding.Empty };
            drop.Items.Add(host);
            cal.DateSelected += (s, e) => { EditValue = e.Start.Date; drop.Close(); };
            drop.Show(this, new Point(0, Height));
        }
    }

    /// <summary>Combo editor over Properties.Items; EditValue is the chosen item.</summary>
    public class ComboBoxEdit : BaseEdit
    {
        readonly ComboBox _combo = new ComboBox { Dock = DockStyle.Fill };
        bool _sync;

        public ComboBoxEdit()
        {
            Controls.Add(_combo);
            Properties.PropertiesChanged += (s, e) => SyncCombo();
            _combo.SelectedIndexChanged += (s, e) => { if (!_sync) EditValue = _combo.SelectedItem; };
            _combo.TextChanged += (s, e) => { if (!_sync && _combo.DropDownStyle == ComboBoxStyle.DropDown) EditValue = _combo.Text; };
        }

        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get => EditValue == null ? -1 : Properties.Items.IndexOf(EditValue);
            set => EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value] : null;
        }

        protected override void OnEditValueChanged()
        {
            SyncCombo();
            base.OnEditValueChanged();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void SyncCombo()
        {
            _sync = true;
            _combo.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            _combo.Items.Clear();
            foreach (var i in Properties.Items) _combo.Items.Add(i);
            _combo.SelectedIndex = SelectedIndex;
            if (_combo.DropDownStyle == ComboBoxStyle.DropDown) _combo.Text = DisplayText;
            _sync = false;
        }
    }
}
