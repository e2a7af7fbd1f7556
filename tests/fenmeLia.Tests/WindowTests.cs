using System;
using System.Linq;
using System.Windows.Forms;
using welriDor.Common.Models.Enums;
using welriDor.Common.Utility;
using Xunit;

namespace fenmeLia.Tests
{
    public class WindowTests
    {
        private static readonly string Ready = DataStatus.ReadyToRegister.GetDescription();
        private static readonly string Missing = DataStatus.MissingData.GetDescription();
        private static readonly string Saved = DataStatus.Saved.GetDescription();

        [Fact]
        public void OpeningShowsTheFirstAccountsRowsNewestFirstWithTheirStatus()
        {
            using (var window = new Window())
            {
                var rows = window.Rows;
                Assert.NotEmpty(rows);
                Assert.Equal(rows.OrderByDescending(r => r.Date).Select(r => r.UniqueId), rows.Select(r => r.UniqueId));
                Assert.All(rows, r => Assert.Contains(r.Status, new[] { Ready, Missing, Saved }));
                Assert.True(rows.Min(r => r.Date) >= new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
                Assert.Contains(rows, r => r.Status == Missing && r.MissingField.Length > 0);
                var selected = Ui.Call(() => window.Grid.GetSelectedRows());
                Assert.Equal(rows.Select((r, i) => new { r, i }).Where(x => x.r.Status == Ready).Select(x => x.i), selected);
                Assert.True(Ui.Call(() => window.Field<DevExpress.XtraGrid.Columns.GridColumn>("colProjectCode").Visible));
                Assert.Equal(1, Ui.Call(() => window.Field<DevExpress.XtraEditors.ComboBoxEdit>("comboAsGrouping").SelectedIndex));
            }
        }
    }
}
