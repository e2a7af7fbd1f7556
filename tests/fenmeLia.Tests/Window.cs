using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using fenmeLia.Models;
using fenmeLia.Process;
using NAF.Dialog;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace fenmeLia.Tests
{
    /// <summary>
    /// The UI thread of the tests: one message loop for the whole run; tests call into it and
    /// wait on it the way a person waits for the window.
    /// </summary>
    public static class Ui
    {
        private static readonly Lazy<Control> Loop = new Lazy<Control>(() =>
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        });

        /// <summary>
        /// WinForms under Mono binds its synchronization context to the thread that first
        /// creates a control, so the UI thread starts before any test can touch a window.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start() => Loop.Value.GetType();

        public static T Call<T>(Func<T> func) => (T)Loop.Value.Invoke(func);

        public static void Call(Action action) => Loop.Value.Invoke(action);

        /// <summary>
        /// Starts an action that may open a modal window, without waiting for it.
        /// </summary>
        public static void Post(Action action) => Loop.Value.BeginInvoke(action);

        public static void Until(Func<bool> condition, string what, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            while (!Call(condition))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited in vain for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Closes the newest notification window and returns its message.
        /// </summary>
        public static string Notification()
        {
            Form form = null;
            Until(() => (form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Name == "NotificationScreen" && !f.InvokeRequired)) != null, "a notification");
            return Call(() =>
            {
                var text = form.Controls.OfType<Label>().First().Text;
                form.Close();
                return text;
            });
        }

        /// <summary>
        /// Types the file name into the open save dialog and presses Save.
        /// </summary>
        public static void SaveAs(string path)
        {
            var dialog = Dialog<Form>(f => f.GetType().Name == "DialogForm");
            Call(() =>
            {
                dialog.Controls.OfType<ComboBox>().Single(c => c.Text == "" && c.GetType() == typeof(ComboBox)).Text = path;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
            });
        }

        public static T Dialog<T>(Func<T, bool> which = null) where T : Form
        {
            T form = null;
            Until(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)))) != null, typeof(T).Name);
            return form;
        }

        /// <summary>
        /// Answers the open InfoMessage with the given button and returns its text.
        /// </summary>
        public static string Answer(DialogResult answer = DialogResult.OK)
        {
            var box = Dialog<InfoMessage>();
            return Call(() =>
            {
                var text = box.Controls.Find("messageLabel", true)[0].Text;
                box.DialogResult = answer;
                return text;
            });
        }
    }

    /// <summary>
    /// The statement window opened from the plug-in's start on fresh stand-ins, with the
    /// settings file pointing at them.
    /// </summary>
    public sealed class Window : IDisposable
    {
        public readonly ErpServer Erp;
        public readonly BankServer Bank;
        public AccountSummary Form;
        private readonly string settingsFile;
        private readonly string shippedSettings;

        public Window(bool erpFlagsOff = false, Action<JObject> settings = null)
        {
            Environment.SetEnvironmentVariable("ERPDB_FLAGS", erpFlagsOff ? "off" : null);
            Erp = new ErpServer();
            Bank = new BankServer();
            var dir = Path.GetDirectoryName(new Uri(typeof(AccountSummary).Assembly.CodeBase).LocalPath);
            var json = JObject.Parse(File.ReadAllText(Path.Combine(StandIn.Root.FullName, "fenmeLia", "fenmeLia.settings.json")));
            json["LoginSettings"]["Connection"] = Bank.BaseUrl;
            json["DbInfo"]["Connection"] = Erp.ConnectionString;
            settings?.Invoke(json);
            settingsFile = Path.Combine(dir, "fenmeLia.settings.json");
            shippedSettings = File.ReadAllText(settingsFile);
            File.WriteAllText(settingsFile, json.ToString());
            Environment.SetEnvironmentVariable("NETOPENX50_CONNECTION", Erp.ConnectionString);
            ProcessHelper.IsFirstAttempt = true;
            ProcessHelper.AccessToken = string.Empty;

            Open();
        }

        /// <summary>
        /// Starts the plug-in as the host does and waits until its window has loaded its rows.
        /// </summary>
        public void Open()
        {
            Form = Ui.Call(() =>
            {
                var form = (AccountSummary)PluginEntry.Run("test-upkey");
                form.Show();
                return form;
            });
            WaitLoaded();
        }

        public void WaitLoaded() =>
            Ui.Until(() => Field<DevExpress.XtraGrid.GridControl>("grdAccountSummary").DataSource != null && Application.OpenForms["LoadingScreen"] == null, "the rows");

        public T Field<T>(string name) =>
            (T)typeof(AccountSummary).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(Form);

        public GridView Grid => Field<GridView>("gridView");

        public List<NetsisAccountSummaryData> Rows =>
            Ui.Call(() => Enumerable.Range(0, Grid.DataRowCount).Select(i => (NetsisAccountSummaryData)Grid.GetRow(i)).ToList());

        /// <summary>
        /// Sets the date range (days back from today) and presses "Listele", then waits for the rows.
        /// </summary>
        public void List(int daysBack, int endDaysBack = 0)
        {
            var source = Ui.Call(() =>
            {
                Field<DevExpress.XtraEditors.DateEdit>("dtStart").DateTime = DateTime.Today.AddDays(-daysBack);
                Field<DevExpress.XtraEditors.DateEdit>("dtEnd").DateTime = DateTime.Today.AddDays(-endDaysBack);
                return Field<DevExpress.XtraGrid.GridControl>("grdAccountSummary").DataSource;
            });
            Click("getDataButton");
            Ui.Until(() => Field<DevExpress.XtraGrid.GridControl>("grdAccountSummary").DataSource != source && Application.OpenForms["LoadingScreen"] == null, "the listed rows");
        }

        public NetsisAccountSummaryData Row(string uniqueId) => Rows.Single(r => r.UniqueId == uniqueId);

        public int Handle(string uniqueId) => Rows.FindIndex(r => r.UniqueId == uniqueId);

        /// <summary>
        /// Leaves exactly the given rows selected, as ticking their boxes does.
        /// </summary>
        public void Select(params string[] uniqueIds) => Ui.Call(() =>
        {
            Grid.ClearSelection();
            foreach (var id in uniqueIds)
                Grid.SelectRow(Handle(id));
        });

        /// <summary>
        /// Presses a button of a code cell's editor. In a lookup it opens, picks the row whose
        /// first field is the given code and presses OK, or presses Cancel when no row has it.
        /// </summary>
        public void Press(string uniqueId, string field, ButtonPredefines kind, string pick = null)
        {
            var handle = Handle(uniqueId);
            var done = false;
            Ui.Post(() =>
            {
                Grid.FocusedRowHandle = handle;
                Grid.FocusedColumn = Grid.Columns[field];
                Grid.ShowEditor();
                var editor = Grid.ActiveEditor as ButtonEdit;
                editor?.PerformClick(editor.Properties.Buttons.First(b => b.Kind == kind));
                done = true;
            });
            if (pick == null)
            {
                Ui.Call(() => { });
                return;
            }
            NetsisLookUpDialog lookUp = null;
            Ui.Until(() => done || (lookUp = Application.OpenForms.OfType<NetsisLookUpDialog>().FirstOrDefault(f => f.Visible)) != null, "the lookup");
            if (lookUp != null)
                Ui.Call(() =>
                {
                    var grid = lookUp.Controls.OfType<DataGridView>().Single();
                    var row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells[0].Value?.ToString() == pick);
                    if (row != null) grid.CurrentCell = row.Cells[0];
                    ((Button)(row != null ? lookUp.AcceptButton : lookUp.CancelButton)).PerformClick();
                });
            Ui.Until(() => done, "the pressed button");
        }

        public void Click(string button) => Ui.Post(() => Field<Button>(button).PerformClick());

        public void Menu(string item) => Ui.Post(() => Field<ToolStripMenuItem>(item).PerformClick());

        public void Dispose()
        {
            Ui.Call(() => { if (!Form.IsDisposed) Form.Close(); });
            Bank.Dispose();
            Erp.Dispose();
            File.WriteAllText(settingsFile, shippedSettings);
        }
    }
}
