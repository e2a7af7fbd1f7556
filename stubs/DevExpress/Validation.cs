// Stand-in for DevExpress's XtraEditors.DXErrorProvider: DXValidationProvider and its validation
// rules, showing failures through a WinForms ErrorProvider. Own code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { Critical }

    public enum ConditionOperator { IsNotBlank }

    public enum CompareControlOperator { GreaterOrEqual, LessOrEqual }

    public abstract class ValidationRuleBase
    {
        public string ErrorText { get; set; } = string.Empty;
        public ErrorType ErrorType { get; set; }
        public abstract bool Validate(Control control, object value);

        internal static bool IsBlank(object v) => v == null || v is DBNull || (v is string s && s.Trim().Length == 0);

        /// <summary>Compares two values (numbers and dates by value, others as text); null if either is blank.</summary>
        internal int? Compare(object a, object b)
        {
            if (IsBlank(a) || IsBlank(b)) return null;
            try
            {
                if (a is IComparable && a.GetType() != b.GetType() && !(a is string))
                    b = Convert.ChangeType(b, a.GetType(), CultureInfo.CurrentCulture);
                if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            }
            catch (Exception) { }
            return string.Compare(Convert.ToString(a), Convert.ToString(b), true, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Base of the rules a project writes itself: override Validate.</summary>
    public abstract class ValidationRule : ValidationRuleBase { }

    public class ConditionValidationRule : ValidationRule
    {
        public ConditionOperator ConditionOperator { get; set; }

        public override bool Validate(Control control, object value)
        {
            switch (ConditionOperator)
            {
                case ConditionOperator.IsNotBlank: return !IsBlank(value);
            }
            return true;
        }
    }

    /// <summary>Compares the validated editor's value with another control's value.</summary>
    public class CompareAgainstControlValidationRule : ValidationRule
    {
        public Control Control { get; set; }
        public CompareControlOperator CompareControlOperator { get; set; }

        public override bool Validate(Control control, object value)
        {
            if (Control == null) return true;
            var c = Compare(value, DXValidationProvider.ValueOf(Control));
            if (c == null) return true; // a blank side is the IsNotBlank rule's business
            switch (CompareControlOperator)
            {
                case CompareControlOperator.GreaterOrEqual: return c >= 0;
                case CompareControlOperator.LessOrEqual: return c <= 0;
            }
            return true;
        }
    }

    /// <summary>Holds a rule per control; Validate runs them and marks the failing controls with their ErrorText.</summary>
    public class DXValidationProvider : Component, ISupportInitialize
    {
        readonly Dictionary<Control, ValidationRuleBase> _rules = new Dictionary<Control, ValidationRuleBase>();
        readonly Dictionary<Control, ErrorIconAlignment> _align = new Dictionary<Control, ErrorIconAlignment>();
        readonly List<Control> _invalid = new List<Control>();
        ErrorProvider _errors;

        public DXValidationProvider(IContainer container) { container?.Add(this); }

        public void SetValidationRule(Control control, ValidationRuleBase rule)
        {
            if (control == null) return;
            if (rule == null) { _rules.Remove(control); RemoveControlError(control); }
            else _rules[control] = rule;
        }

        public ValidationRuleBase GetValidationRule(Control control) => control != null && _rules.TryGetValue(control, out var r) ? r : null;
        public void SetIconAlignment(Control control, ErrorIconAlignment alignment) { _align[control] = alignment; _errors?.SetIconAlignment(control, alignment); }

        public IList<Control> GetInvalidControls() => _invalid.ToList();

        public bool Validate()
        {
            bool ok = true;
            foreach (var c in _rules.Keys.ToList()) ok &= Validate(c);
            return ok;
        }

        public bool Validate(Control control)
        {
            var rule = GetValidationRule(control);
            if (rule == null) return true;
            bool ok = rule.Validate(control, ValueOf(control));
            if (ok) RemoveControlError(control);
            else
            {
                if (!_invalid.Contains(control)) _invalid.Add(control);
                if (_errors == null) _errors = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
                if (_align.TryGetValue(control, out var a)) _errors.SetIconAlignment(control, a);
                _errors.SetError(control, string.IsNullOrEmpty(rule.ErrorText) ? "Geçersiz değer" : rule.ErrorText);
            }
            return ok;
        }

        public void RemoveControlError(Control control) { _invalid.Remove(control); _errors?.SetError(control, ""); }

        internal static object ValueOf(Control c) => c is BaseEdit be ? be.EditValue : c.Text;

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing) { if (disposing) _errors?.Dispose(); base.Dispose(disposing); }
    }
}
