/*
 * Drives the account-statement window end to end through its real controls. Each test builds a
 * Window, works its combos, buttons, menu items, grid cells and dialogs, then asserts on the rows
 * read back through window.Rows and window.Row. Message boxes, notifications and dialogs are
 * awaited and answered through Ui, and effects that land later, such as posting results or written
 * files, are polled with Ui.Until. Many tests first load a range with window.List before selecting
 * rows or pressing cells, since the edits act on listed rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraGrid.Columns;
using NAF.Dialog;
using Newtonsoft.Json.Linq;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;
using Xunit;

namespace fenmeLia.Tests
{
    /// <summary>
    /// The jobs of the statement window, driven through its controls on the demo firm's first
    /// account (TX1001-TX1020 of the bank service stand-in).
    /// </summary>
    public class WindowTests
    {
        /// <summary>
        /// Statuses are compared as display text, so the expected values come from the enum
        /// descriptions rather than literals.
        /// </summary>
        private static readonly string Ready = DataStatus.ReadyToRegister.GetDescription();
        private static readonly string Missing = DataStatus.MissingData.GetDescription();
        private static readonly string Saved = DataStatus.Saved.GetDescription();

        [Fact]
        public void OpeningShowsTheFirstAccountsRowsOldestFirstWithTheirStatus()
        {
            using (var window = new Window())
            {
                var rows = window.Rows;
                Assert.NotEmpty(rows);
                // Order is checked by comparing the listed ids with the same rows re-sorted by
                // date, then id; any row out of place makes the two sequences differ.
                Assert.Equal(rows.OrderBy(r => r.Date).ThenBy(r => r.UniqueId).Select(r => r.UniqueId), rows.Select(r => r.UniqueId));
                Assert.All(rows, r => Assert.Contains(r.Status, new[] { Ready, Missing, Saved }));
                // The opening range starts on the first day of the current month; for example, on
                // any day in March, only rows dated March 1 or later pass.
                Assert.True(rows.Min(r => r.Date) >= new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
                var selected = Ui.Call(() => window.Grid.GetSelectedRows());
                // Selection must equal exactly the indices of ready rows, so a ready row left
                // unselected or a non-ready row selected both fail.
                Assert.Equal(rows.Select((r, i) => new { r, i }).Where(x => x.r.Status == Ready).Select(x => x.i), selected);
                Assert.True(Ui.Call(() => window.Field<GridColumn>("colProjectCode").Visible && window.Field<GridColumn>("colMuhRefCode").Visible && window.Field<GridColumn>("colPlasiyerCode").Visible));
                // Grouping opens on index 1 by default; the closing test shows that a stored 0
                // overrides this on the next start.
                Assert.Equal(1, Ui.Call(() => window.Field<ComboBoxEdit>("comboAsGrouping").SelectedIndex));
            }
        }

        [Fact]
        public void OpeningOnAnAccountTheServiceRefusesShowsAnEmptyList()
        {
            // The settings callback rewrites the first account's id before the window loads, so
            // the first listing asks for an account that yields no rows.
            using (var window = new Window(settings: s => s["Accounts"][0]["AccountId"] = "ACC99"))
            {
                Assert.Empty(window.Rows);
            }
        }

        [Fact]
        public void OpeningWithTheErpModulesOffHidesTheirColumns()
        {
            using (var window = new Window(erpFlagsOff: true))
            {
                // These are the same three ERP columns that the opening test requires to be
                // visible when the flags are on.
                Assert.False(Ui.Call(() => window.Field<GridColumn>("colProjectCode").Visible || window.Field<GridColumn>("colMuhRefCode").Visible || window.Field<GridColumn>("colPlasiyerCode").Visible));
            }
        }

        [Fact]
        public void ListingLoadsTheChosenAccountsRangeWithMissingCellsAndBalance()
        {
            using (var window = new Window())
            {
                // The argument is the number of days back from today; the export test finds today
                // minus 89 days in the sheet after List(89).
                window.List(89);
                // Ids are sorted before comparison, so only the set TX1001 to TX1020 matters here,
                // not the display order.
                Assert.Equal(Enumerable.Range(1, 20).Select(i => $"TX{1000 + i}"), window.Rows.Select(r => r.UniqueId).OrderBy(id => id));
                var kira = window.Row("TX1004");
                Assert.Equal(Missing, kira.Status);
                // MissingField names the empty required fields as one comma-joined string, in this
                // order.
                Assert.Equal("ErpCustomerCode,ErpBankCode", kira.MissingField);
                Assert.Equal(Ready, window.Row("TX1001").Status);

                Ui.Call(() => window.Field<CheckBox>("chcShowBalanceColumn").Checked = true);
                Assert.True(Ui.Call(() => window.Field<GridColumn>("colStringBalance").Visible));

                // Choosing another bank rebinds the account combo to a list holding only that
                // bank's one IBAN.
                Ui.Call(() => window.Field<ComboBox>("bankSelectorComboBox").SelectedItem = "Akbank");
                Assert.Equal(new[] { "TR560004600000000087654321" }, Ui.Call(() => ((List<string>)window.Field<ComboBox>("accountSelectorComboBox").DataSource).ToArray()));
                window.List(10);
                // Here the order is asserted as listed, with ids descending, rather than re-sorted
                // as in the opening test.
                Assert.Equal(new[] { "TX2004", "TX2003", "TX2002", "TX2001" }, window.Rows.Select(r => r.UniqueId));
            }
        }

        [Fact]
        public void ListingRefusesEmptyReversedAndLongRangesAndLoadsNothing()
        {
            using (var window = new Window())
            {
                var dtStart = window.Field<DateEdit>("dtStart");
                var dtEnd = window.Field<DateEdit>("dtEnd");
                var source = Ui.Call(() => window.Field<DevExpress.XtraGrid.GridControl>("grdAccountSummary").DataSource);
                // Sets both dates, clicks the list button and returns the given provider's error
                // text if it marks its date control invalid, otherwise an empty string.
                Func<string, DateTime?, DateTime?, string> list = (provider, start, end) => Ui.Call(() =>
                {
                    dtStart.EditValue = start;
                    dtEnd.EditValue = end;
                    window.Field<Button>("getDataButton").PerformClick();
                    var validation = window.Field<DXValidationProvider>(provider);
                    // The required-date provider is checked on the start date; the order and range
                    // providers are checked on the end date.
                    var control = provider == "requiredDateValidationProvider" ? (Control)dtStart : dtEnd;
                    return validation.GetInvalidControls().Contains(control) ? validation.GetValidationRule(control).ErrorText : "";
                });

                Assert.Equal("Başlangıç ve bitiş tarihi girişi zorunludur.", list("requiredDateValidationProvider", null, DateTime.Today));
                Assert.Equal("Bitiş tarihi, başlangıç tarihinden küçük olamaz.", list("dateOrderValidationProvider", DateTime.Today, DateTime.Today.AddDays(-5)));
                // A span of 181 days back to today is over the six-month limit that this message
                // states.
                Assert.Equal("Başlangıç - bitiş tarih aralığı 6 aydan fazla seçilemez", list("dateRangeValidationProvider", DateTime.Today.AddDays(-181), DateTime.Today));
                // The grid must still hold the very same data-source object, showing that none of
                // the three refused clicks loaded anything.
                Assert.Same(source, Ui.Call(() => window.Field<DevExpress.XtraGrid.GridControl>("grdAccountSummary").DataSource));
            }
        }

        [Fact]
        public void ListingReportsAnAccountUnknownToTheErpAndAServiceFailure()
        {
            var unknown = "TR110004600000000000000099";
            // Appends an account whose IBAN is absent from the ERP bank cards to the settings
            // before the window loads.
            using (var window = new Window(settings: s => ((JArray)s["Accounts"]).Add(JObject.FromObject(new { BankName = "Akbank", BankId = "x", AccountId = "ACC99", Iban = unknown, AccountNo = "99", Currency = "TL" }))))
            {
                Ui.Call(() =>
                {
                    window.Field<ComboBox>("bankSelectorComboBox").SelectedItem = "Akbank";
                    window.Field<ComboBox>("accountSelectorComboBox").SelectedItem = unknown;
                });
                window.Click("getDataButton");
                // Only the message prefix is fixed; any text after it is not checked.
                Assert.StartsWith("Seçmiş olduğunuz hesaba ait IBAN veya Hesap Numarası tanımı ERP banka hesapları arasında bulunamamıştır.", Ui.Answer());
                // The warning does not stop the listing: rows still load, and the first row's
                // receipt is fetched to prove they are usable.
                var listed = window.Rows[0].UniqueId;
                // GetTempPath ends with a separator, so the folder is the temp path with
                // "welriDor" appended directly.
                var receipt = Path.Combine(Path.GetTempPath() + "welriDor", $"Dekont-{listed}.pdf");
                // Deleting first means the wait below can pass only on a freshly written file.
                File.Delete(receipt);
                Ui.Call(() => window.Grid.FocusedRowHandle = 0);
                window.Menu("viewDekontPdfMenuItem");
                Ui.Until(() => File.Exists(receipt), "the listed row's receipt");

                // Disposing the bank side makes the next listing fail, which brings up the generic
                // failure message.
                window.Bank.Dispose();
                Ui.Call(() => window.Field<ComboBox>("accountSelectorComboBox").SelectedIndex = 0);
                window.Click("getDataButton");
                Assert.Equal("İşleminizi gerçekleştiremiyoruz. Lütfen daha sonra tekrar deneyiniz. ", Ui.Answer());
            }
        }

        [Fact]
        public void ChangingTheSlipTypeMatchesCodesAgainAndTheCardTypeTakesOnlyMoneyOut()
        {
            using (var window = new Window())
            {
                window.List(89);
                window.Select("TX1005", "TX1004");
                window.Click("changeSlipTypeButton");
                var dialog = Ui.Dialog<ChangeSlipTypeForm>();
                // The button opens the dialog on the transfer type HavaleEft.
                Assert.Equal(TransactionVoucherType.HavaleEft, Ui.Call(() => dialog.SlipType));
                Ui.Call(() => dialog.DialogResult = DialogResult.Yes);
                Assert.Equal("Seçilen kayıtların fiş türü başarıyla değiştirilmiştir.", Ui.Notification());
                var virman = window.Row("TX1005");
                // After the change, TX1005 becomes type 1 with bank code BNK04, no customer code,
                // series "H" and ready status, while TX1004 takes type 1 but stays missing data.
                Assert.Equal((1, "BNK04", (string)null, Ready, "H"), (virman.VoucherType, virman.ErpBankCode, virman.ErpCustomerCode, virman.Status, virman.DekontSeriNo));
                Assert.Equal((1, Missing), (window.Row("TX1004").VoucherType, window.Row("TX1004").Status));

                window.Select("TX1008", "TX1007");
                // The credit-card item presets the dialog on CreditCard, as the next assertion
                // checks.
                window.Menu("creditCardSlipMenuItem");
                dialog = Ui.Dialog<ChangeSlipTypeForm>();
                Assert.Equal(TransactionVoucherType.CreditCard, Ui.Call(() => dialog.SlipType));
                Ui.Call(() => dialog.DialogResult = DialogResult.Yes);
                // This message names only rows in debt ("Borç") as changed.
                Assert.Equal("\"Borç\" durumunda olan kayıtların fiş türü başarıyla değiştirilmiştir.", Ui.Notification());
                Assert.Equal((6, "770.01.001", "KK01", Ready), (window.Row("TX1007").VoucherType, window.Row("TX1007").AccountingCode, window.Row("TX1007").ErpCreditCardNo, window.Row("TX1007").Status));
                // TX1008 keeps type 3 and its own accounting code, which shows the card type was
                // applied only to the money-out row TX1007.
                Assert.Equal((3, "780.01.001"), (window.Row("TX1008").VoucherType, window.Row("TX1008").AccountingCode));
            }
        }

        [Fact]
        public void EachSlipTypeMenuItemOpensTheDialogOnItsType()
        {
            using (var window = new Window())
            {
                var items = new Dictionary<string, TransactionVoucherType>
                {
                    ["remittalOrEftSlipMenuItem"] = TransactionVoucherType.HavaleEft, ["virementSlipMenuItem"] = TransactionVoucherType.Transfer,
                    ["bankSlipMenuItem"] = TransactionVoucherType.Other, ["checkSlipMenuItem"] = TransactionVoucherType.Check,
                    ["billSlipMenuItem"] = TransactionVoucherType.Bill, ["creditCardSlipMenuItem"] = TransactionVoucherType.CreditCard,
                    ["safeDepositSlipMenuItem"] = TransactionVoucherType.SafeDeposit,
                };
                // Each menu item must open the dialog preset to its mapped type; answering No
                // leaves the rows unchanged.
                foreach (var item in items)
                {
                    window.Menu(item.Key);
                    var dialog = Ui.Dialog<ChangeSlipTypeForm>();
                    Assert.Equal(item.Value, Ui.Call(() => dialog.SlipType));
                    Ui.Call(() => dialog.DialogResult = DialogResult.No);
                    // Waits for the dialog to close so the next item's dialog is the only one
                    // open.
                    Ui.Until(() => !dialog.Visible, "the dialog to close");
                }
            }
        }

        [Fact]
        public void CodePickersWriteTheChosenCodeDeleteClearsAndRefusedTypesStayAsTheyAre()
        {
            using (var window = new Window())
            {
                window.List(89);
                // Press opens the named cell's button on the row; the last argument is the code
                // chosen in the picker that opens.
                window.Press("TX1004", "ErpCustomerCode", ButtonPredefines.Ellipsis, "120.01.004");
                var kira = window.Row("TX1004");
                // Picking a customer code marks it as manual, empties the bank code and makes the
                // row ready.
                Assert.Equal(("120.01.004", true, "", Ready), (kira.ErpCustomerCode, kira.CustomerCodeManual, kira.ErpBankCode, kira.Status));
                window.Press("TX1004", "ErpBankCode", ButtonPredefines.Ellipsis, "BNK02");
                // A bank code picked afterwards empties the customer code, so on this row the two
                // codes are kept mutually exclusive.
                Assert.Equal(("BNK02", true, ""), (kira.ErpBankCode, kira.BankCodeManual, kira.ErpCustomerCode));
                window.Press("TX1004", "ErpBankCode", ButtonPredefines.Delete);
                // Delete clears the code, and with both codes empty the row falls back to missing
                // data.
                Assert.Equal(("", Missing), (kira.ErpBankCode, kira.Status));

                window.Press("TX1005", "ErpCustomerCode", ButtonPredefines.Ellipsis, "120.01.001");
                window.Press("TX1004", "AccountingCode", ButtonPredefines.Ellipsis, "689.01.001");
                window.Press("TX1009", "ProjectCode", ButtonPredefines.Ellipsis, "PRJ02");
                window.Press("TX1007", "ErpBankCode", ButtonPredefines.Ellipsis, "BNK02");
                // All four of these picks are refused, so each row keeps its earlier value: TX1005
                // stays "", TX1004's accounting code stays null, TX1009 stays PRJ01 and TX1007
                // stays "".
                Assert.Equal(("", null, "PRJ01", ""), (window.Row("TX1005").ErpCustomerCode, kira.AccountingCode, window.Row("TX1009").ProjectCode, window.Row("TX1007").ErpBankCode));

                window.Press("TX1007", "AccountingCode", ButtonPredefines.Ellipsis, "689.01.001");
                window.Press("TX1014", "ErpCreditCardNo", ButtonPredefines.Delete);
                window.Press("TX1014", "ErpCreditCardNo", ButtonPredefines.Ellipsis, "KK01");
                window.Press("TX1016", "ErpSafeDepositCode", ButtonPredefines.Delete);
                window.Press("TX1016", "ErpSafeDepositCode", ButtonPredefines.Ellipsis, "02");
                // Safe-deposit code "02" is refused and leaves the cleared cell empty; "01" below
                // is accepted.
                Assert.Equal("", window.Row("TX1016").ErpSafeDepositCode);
                window.Press("TX1016", "ErpSafeDepositCode", ButtonPredefines.Ellipsis, "01");
                window.Press("TX1001", "ProjectCode", ButtonPredefines.Ellipsis, "PRJ02");
                window.Press("TX1001", "MuhRefCode", ButtonPredefines.Ellipsis, "R02");
                window.Press("TX1001", "PlasiyerCode", ButtonPredefines.Delete);
                Assert.Equal(("689.01.001", "KK01", "01"), (window.Row("TX1007").AccountingCode, window.Row("TX1014").ErpCreditCardNo, window.Row("TX1016").ErpSafeDepositCode));
                var yildiz = window.Row("TX1001");
                // Clearing the plasiyer code alone is enough to turn a ready row into missing
                // data.
                Assert.Equal(("PRJ02", "R02", "", Missing), (yildiz.ProjectCode, yildiz.MuhRefCode, yildiz.PlasiyerCode, yildiz.Status));
                window.Press("TX1001", "PlasiyerCode", ButtonPredefines.Ellipsis, "P02");
                // Picking a plasiyer code again restores ready status.
                Assert.Equal(("P02", Ready), (yildiz.PlasiyerCode, yildiz.Status));
            }
        }

        [Fact]
        public void ChequePickerRefusesAnotherCurrencyAndAnotherAmountElseWritesTheCheques()
        {
            using (var window = new Window())
            {
                window.List(89);
                window.Press("TX1009", "ErpCheckBillNo", ButtonPredefines.Delete);
                // With its cheque number deleted, the row becomes missing data.
                Assert.Equal(("", Missing), (window.Row("TX1009").ErpCheckBillNo, window.Row("TX1009").Status));

                Pick(window, "TX1009", "MC0002");
                // MC0002 does not match the movement's amount, so this message comes up instead of
                // writing the cheque.
                Assert.Equal("Hareket tutarı ile Çek/Senet tutarı uyuşmamaktadır.", Ui.Answer());
                var picker = Pick(window, "TX1009", "MC0001");
                // The picker form closes after an accepted pick, so this wait passes only once
                // MC0001 is taken.
                Ui.Until(() => picker.IsDisposed, "the picked cheque");
                var row = window.Row("TX1009");
                // Taking the cheque also fills project, plasiyer and reference codes from it, and
                // the row becomes ready.
                Assert.Equal(("MC0001", "PRJ01", "P01", "R01", Ready), (row.ErpCheckBillNo, row.ProjectCode, row.PlasiyerCode, row.MuhRefCode, row.Status));

                Ui.Call(() => window.Field<ComboBox>("accountSelectorComboBox").SelectedItem = "TR980006200000000055555555");
                window.List(20);
                Pick(window, "TX3004", "MC0001");
                // On this account the movement's currency differs from MC0001's, which brings up
                // the currency message.
                Assert.Equal("Hareket para birimi ile Çek/Senet para birimi uyuşmamaktadır.", Ui.Answer());
            }
        }

        /// <summary>
        /// Opens the cheque picker on a row, ticks the first entry starting with the given number,
        /// clicks the form's one button and returns the form for waiting on.
        /// </summary>
        private static CheckBillForm Pick(Window window, string uniqueId, string checkBillNo)
        {
            window.Press(uniqueId, "ErpCheckBillNo", ButtonPredefines.Ellipsis);
            // Each handled form is tagged below, so a later call waits for a fresh picker instead
            // of taking one already used.
            var form = Ui.Dialog<CheckBillForm>(f => f.Tag == null);
            Ui.Call(() =>
            {
                form.Tag = "picked";
                var list = (CheckedListBox)form.Controls.Find("checkBillListBox", true)[0];
                // If no entry starts with the number, FindIndex returns -1 and SetItemChecked
                // throws.
                list.SetItemChecked(list.Items.Cast<string>().ToList().FindIndex(i => i.StartsWith(checkBillNo)), true);
                // Single requires the form to have exactly one button.
                form.Controls.OfType<Button>().Single().PerformClick();
            });
            return form;
        }

        [Fact]
        public void SavingPostsEachReadyRowByItsTypeAndUpdatesTheManualCards()
        {
            using (var window = new Window())
            {
                window.List(89);
                window.Press("TX1004", "ErpCustomerCode", ButtonPredefines.Ellipsis, "120.01.004");
                window.Press("TX1006", "ErpBankCode", ButtonPredefines.Ellipsis, "BNK04");
                // Blanking the series number leaves TX1008 ready in the grid but makes its posting
                // fail.
                window.Row("TX1008").DekontSeriNo = string.Empty;
                var posted = new[] { "TX1001", "TX1004", "TX1006", "TX1007", "TX1009", "TX1012", "TX1014", "TX1016" };
                // TX1019 is added to the selection without being ready, to show that rows not
                // ready for saving are skipped.
                window.Select(posted.Concat(new[] { "TX1008", "TX1019" }).ToArray());
                Assert.All(posted.Concat(new[] { "TX1008" }), id => Assert.Equal(Ready, window.Row(id).Status));

                window.Click("saveButton");
                // The confirmation states that only rows ready for saving are processed; Yes
                // continues.
                Assert.Equal("Sadece Kaydedilebilir durumdaki kayıtlar için işlem yapılacaktır. Onaylıyor musunuz?", Ui.Answer(DialogResult.Yes));
                Assert.StartsWith("Hesap ekstresi kayıtlarına ait fiş oluşturma süreci tamamlandı.", Ui.Answer());
                // Statuses are polled because they can change after the completion message has
                // been answered.
                Ui.Until(() => posted.All(id => window.Row(id).Status == Saved), "the posted rows");
                Assert.All(posted, id => Assert.Equal("Aktarım Yapıldı", window.Row(id).TransactionResult));
                Assert.All(posted, id => Assert.False(string.IsNullOrEmpty(window.Row(id).ErpFicheNo)));
                // TX1008's failure is reported in its own result text and does not stop the other
                // rows from posting.
                Assert.StartsWith("Dekont Seri No bilgisi zorunludur.", window.Row("TX1008").TransactionResult);
                // No result text means TX1019 was never attempted.
                Assert.Null(window.Row("TX1019").TransactionResult);

                using (var conn = new SqlConnection(window.Erp.ConnectionString))
                {
                    conn.Open();
                    // The manually picked customer code TX1004 received now has exactly one bank
                    // card carrying that row's IBAN.
                    Assert.Equal(1, Convert.ToInt32(new SqlCommand("SELECT COUNT(*) FROM TBLCABNKSABIT WHERE CARIKODU='120.01.004' AND IBANNO='TR120001200000000012121212'", conn).ExecuteScalar()));
                    // Bank card BNK04, picked for TX1006, now holds this IBAN.
                    Assert.Equal("TR680004600000000011110000", new SqlCommand("SELECT IBANNO FROM TBLBNKHESSABIT WHERE NETHESKODU='BNK04'", conn).ExecuteScalar());
                }

                Ui.Call(() => window.Field<CheckBox>("chcShowErpRecords").Checked = true);
                window.List(89);
                // After relisting with this box ticked, none of the posted rows appear again.
                Assert.DoesNotContain(window.Rows, r => posted.Contains(r.UniqueId));
            }
        }

        [Fact]
        public void SavingGroupedPostsOneDekontPerTypeAndDay()
        {
            using (var window = new Window())
            {
                window.List(89);
                window.Select("TX1001", "TX1002");
                window.Menu("bankSlipMenuItem");
                // TX1001 and TX1002 are switched to the Other type first, so they share a type and
                // a day.
                Ui.Call(() => Ui.Dialog<ChangeSlipTypeForm>().DialogResult = DialogResult.Yes);
                Ui.Notification();
                // Index 0 turns grouping on; the default of 1 posts each row alone.
                Ui.Call(() => window.Field<ComboBoxEdit>("comboAsGrouping").SelectedIndex = 0);
                window.Select("TX1001", "TX1002", "TX1007", "TX1014");

                window.Click("saveButton");
                Ui.Answer(DialogResult.Yes);
                Ui.Answer();
                Ui.Until(() => new[] { "TX1001", "TX1002", "TX1007", "TX1014" }.All(id => window.Row(id).Status == Saved), "the posted rows");
                var fiche = new[] { "TX1001", "TX1002", "TX1007", "TX1014" }.Select(id => window.Row(id).ErpFicheNo).ToArray();
                Assert.Equal(fiche[0], fiche[1]);
                // Four rows give three fiche numbers: TX1001 and TX1002 share one, while TX1007
                // and TX1014 each get their own.
                Assert.Equal(3, fiche.Distinct().Count());
            }
        }

        [Fact]
        public void InspectingAPostedSlipOpensItsErpFormAndIsOffForUnpostedAndTillRows()
        {
            using (var window = new Window())
            {
                window.List(89);
                window.Select("TX1005", "TX1016");
                window.Click("saveButton");
                Ui.Answer(DialogResult.Yes);
                Ui.Answer();
                Ui.Until(() => window.Row("TX1005").Status == Saved && window.Row("TX1016").Status == Saved, "the posted rows");

                // Focuses the row, calls the form's private KeyUp handler with F9 through
                // reflection to bring up the context menu, reads whether both slip items are
                // enabled, then closes the menu.
                Func<string, bool> menuOn = id => Ui.Call(() =>
                {
                    window.Grid.FocusedRowHandle = window.Handle(id);
                    typeof(AccountSummary).GetMethod("AccountSummary_KeyUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(window.Form, new object[] { window.Form, new KeyEventArgs(Keys.F9) });
                    var on = window.Field<ToolStripMenuItem>("fisInceleToolStripMenuItem").Enabled && window.Field<ToolStripMenuItem>("fisDegistirToolStripMenuItem").Enabled;
                    window.Field<ContextMenuStrip>("gridContextMenuStrip").Close();
                    return on;
                });
                Assert.False(menuOn("TX1001"));
                // TX1016 was saved too, yet its slip items stay off, unlike TX1005.
                Assert.False(menuOn("TX1016"));
                Assert.True(menuOn("TX1005"));

                window.Menu("fisDegistirToolStripMenuItem");
                var erpForm = Ui.Dialog<NetsisFormWindow>();
                // The ERP form lists its form code, type, mode and parameters, the last of which
                // is the row's fiche number.
                Assert.Equal(new[] { "Form kodu: 37", "Tip: 15", "Mod: ChangeRecord", "Parametreler:", "  1", "  BNK01", "  " + window.Row("TX1005").ErpFicheNo },
                    Ui.Call(() => erpForm.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray()));
                Ui.Call(() => erpForm.Close());

                // After relisting with the two-argument range, opening the menu straight on the
                // grid must leave the inspect item off.
                window.List(120, 90);
                Assert.False(Ui.Call(() =>
                {
                    var menu = window.Field<ContextMenuStrip>("gridContextMenuStrip");
                    menu.Show(window.Form.grdAccountSummary, System.Drawing.Point.Empty);
                    var on = window.Field<ToolStripMenuItem>("fisInceleToolStripMenuItem").Enabled;
                    menu.Close();
                    return on;
                }));
            }
        }

        [Fact]
        public void ReceiptMergesTheBanksPdfsAndOtherBanksGetTheirMessage()
        {
            var path = Path.Combine(Path.GetTempPath() + "welriDor", "Dekont-TX1009.pdf");
            File.Delete(path);
            using (var window = new Window())
            {
                window.List(89);
                Ui.Call(() => window.Grid.FocusedRowHandle = window.Handle("TX1009"));
                window.Menu("viewDekontPdfMenuItem");
                Ui.Until(() => File.Exists(path), "the receipt file");
                // The receipt for TX1009 merges the bank's documents into a two-page PDF.
                Assert.Equal(2, PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount);

                Ui.Call(() => window.Field<ComboBox>("bankSelectorComboBox").SelectedItem = "Akbank");
                window.List(5);
                window.Menu("viewDekontPdfMenuItem");
                // On the second bank the same menu item brings up this message instead of writing
                // a file.
                Assert.Equal("Seçtiğiniz banka pdf olarak dekont vermemektedir.", Ui.Answer());
            }
        }

        [Fact]
        public void ExportWritesThePdfAndTheExcelFileChosenInTheSaveDialog()
        {
            var pdf = Path.Combine(Path.GetTempPath(), "fenmeLia-export.pdf");
            var xlsx = Path.ChangeExtension(pdf, "xlsx");
            // Both targets are deleted so that the File.Exists waits only pass on new output.
            File.Delete(pdf);
            File.Delete(xlsx);
            using (var window = new Window())
            {
                window.List(89);
                window.Click("saveAsPdfButton");
                Ui.SaveAs(pdf);
                Ui.Until(() => File.Exists(pdf), "the PDF");
                var page = PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Pages[0];
                // A page wider than it is tall shows the export is laid out in landscape.
                Assert.True(page.Width.Point > page.Height.Point);

                // Exports to the given path, waits for the file, then returns the raw XML of the
                // workbook's first sheet read out of the xlsx zip.
                Func<string, string> exportExcel = path =>
                {
                    window.Click("saveAsExcelButton");
                    Ui.SaveAs(path);
                    Ui.Until(() => File.Exists(path), "the workbook");
                    using (var zip = System.IO.Compression.ZipFile.OpenRead(path))
                    using (var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                        return sheet.ReadToEnd();
                };
                var xml = exportExcel(xlsx);
                Assert.All(window.Rows, r => Assert.Contains(r.Description, xml));
                // The start of the listed range, formatted as dd.MM.yyyy, appears in the sheet.
                Assert.Contains(DateTime.Today.AddDays(-89).ToString("dd.MM.yyyy"), xml);

                // A new file name keeps the wait from passing on the earlier workbook.
                var again = Path.Combine(Path.GetTempPath(), "fenmeLia-export-30.xlsx");
                File.Delete(again);
                window.List(30);
                // After relisting 30 days back, the new start date shows up, so each export
                // follows the current range.
                Assert.Contains(DateTime.Today.AddDays(-30).ToString("dd.MM.yyyy"), exportExcel(again));
            }
        }

        [Fact]
        public void ClosingStoresTheGroupingChoiceAndTheNextStartShowsIt()
        {
            using (var window = new Window())
            {
                Ui.Call(() =>
                {
                    window.Field<ComboBoxEdit>("comboAsGrouping").SelectedIndex = 0;
                    // Closing the form is what stores the grouping choice; window.Open then starts
                    // a new form that reads it back.
                    window.Form.Close();
                });
                window.Open();
                Assert.Equal(0, Ui.Call(() => window.Field<ComboBoxEdit>("comboAsGrouping").SelectedIndex));
            }
        }
    }
}
