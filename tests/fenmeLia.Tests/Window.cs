using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using fenmeLia.Models;
using fenmeLia.Process;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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

        public Window(bool erpFlagsOff = false, Action<JObject> settings = null)
        {
            Environment.SetEnvironmentVariable("ERPDB_FLAGS", erpFlagsOff ? "off" : null);
            Erp = new ErpServer();
            Bank = new BankServer();
            var dir = Path.GetDirectoryName(typeof(AccountSummary).Assembly.Location);
            var json = JObject.Parse(File.ReadAllText(Path.Combine(dir, "fenmeLia.settings.json")));
            json["LoginSettings"]["Connection"] = Bank.BaseUrl;
            json["DbInfo"]["Connection"] = Erp.ConnectionString;
            settings?.Invoke(json);
            File.WriteAllText(Path.Combine(dir, "fenmeLia.settings.json"), json.ToString());
            Environment.SetEnvironmentVariable("NETOPENX50_CONNECTION", Erp.ConnectionString);
            ProcessHelper.IsFirstAttempt = true;
            ProcessHelper.AccessToken = string.Empty;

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

        public int Handle(Func<NetsisAccountSummaryData, bool> which) =>
            Rows.FindIndex(r => which(r));

        public void Click(string button) => Ui.Post(() => Field<Button>(button).PerformClick());

        public void Menu(string item) => Ui.Post(() => Field<ToolStripMenuItem>(item).PerformClick());

        public void Dispose()
        {
            Ui.Call(() => { if (!Form.IsDisposed) Form.Close(); });
            Bank.Dispose();
            Erp.Dispose();
        }
    }
}
