/*
 * Sets up a DevExpress-based Windows Forms screen that summarises one bank account's transactions
 * in a grid. The constructor first has InitializeComponent build the controls declared below. It
 * then stores the transaction request and response, the account the screen opens on and the
 * caller's list of accounts, and finally calls InitializeScreen. InitializeScreen fits the grid to
 * the current run: it shows or hides three code columns according to ProcessHelper checks, and it
 * resolves the code matched to the account. It also loads the stored settings rows, restores the
 * grouping combo's selection from them and hides the balance column.
 */
namespace fenmeLia
{
    using welriDor.Common.ExternalTables;
    using welriDor.Common.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    public partial class AccountSummary : NAF.Plugin.UI.LogoBaseForm
    {
        /// <summary>
        /// The request and response handed to the constructor are kept as they are;
        /// InitializeScreen does not read either of them.
        /// </summary>
        BankAccountTransactionRequest _bankAccountTransactionRequest;
        BankAccountTransactionResponse _bankAccountTransactionResponse;
        /// <summary>
        /// InitializeScreen reads this account's Iban, AccountNo and Currency, so a null account
        /// passed to the constructor ends in a NullReferenceException there.
        /// </summary>
        AccountInformation _accountInfo;
        /// <summary>
        /// Being readonly, this reference can be assigned only in the constructor; it points at the
        /// caller's list rather than a copy, so changes the caller makes to that list show here
        /// too.
        /// </summary>
        readonly List<AccountInformation> _accountInformationList;
        FirmSettings _firmSettings;
        /// <summary>
        /// This holds every row of the settings table, loaded once in InitializeScreen. When the
        /// list is empty, the grouping combo keeps the index it had after InitializeComponent.
        /// </summary>
        List<EhoSettingsModel> _ehoSettingsModels;
        /// <summary>
        /// The field starts as an empty string and is overwritten in InitializeScreen with the code
        /// ProcessHelper matches from the account's IBAN, account number and currency.
        /// </summary>
        string _netHesCode = string.Empty;
        /// <summary>
        /// Set by a click on the grid outside its default state (the header check box); the next
        /// SelectionChanged reads it, and count alternates between keeping and clearing the selection.
        /// </summary>
        bool IsHeaderClicked;
        int count;

        /// <summary>
        /// The designer fields below stay null until InitializeComponent runs. That is why the
        /// constructor calls it before InitializeScreen sets column visibility and the combo index.
        /// </summary>
        public DevExpress.XtraGrid.GridControl grdAccountSummary;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Columns.GridColumn colUniqueId;
        private DevExpress.XtraGrid.Columns.GridColumn colDate;
        private DevExpress.XtraGrid.Columns.GridColumn colDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colStringAmount;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionCode;
        private DevExpress.XtraGrid.Columns.GridColumn colReceiverBankBranchCode;
        private DevExpress.XtraGrid.Columns.GridColumn colReceiverAccountIban;
        private DevExpress.XtraGrid.Columns.GridColumn colErpBankCode;
        private DevExpress.XtraGrid.Columns.GridColumn colErpCustomerCode;
        private DevExpress.XtraGrid.Columns.GridColumn colFicheType;
        private DevExpress.XtraGrid.Columns.GridColumn colStatus;
        private DevExpress.XtraGrid.Columns.GridColumn colErpFicheNo;
        private DevExpress.XtraGrid.Columns.GridColumn colErpSafeDepositCode;
        private DevExpress.XtraEditors.DateEdit dtEnd;
        private DevExpress.XtraEditors.DateEdit dtStart;
        private DevExpress.XtraEditors.SimpleButton getDataButton;
        private DevExpress.XtraEditors.SimpleButton saveButton;
        private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider requiredDateValidationProvider;
        private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider dateOrderValidationProvider;
        private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider dateRangeValidationProvider;
        private ContextMenuStrip gridContextMenuStrip;
        private ToolStripMenuItem fisDegistirToolStripMenuItem;
        private ToolStripMenuItem fisInceleToolStripMenuItem;
        private ToolStripMenuItem changeSlipTypeMenuItem;
        private ToolStripMenuItem viewDekontPdfMenuItem;
        private ToolStripMenuItem remittalOrEftSlipMenuItem;
        private ToolStripMenuItem virementSlipMenuItem;
        private ToolStripMenuItem creditCardSlipMenuItem;
        private ToolStripMenuItem safeDepositSlipMenuItem;
        private ToolStripMenuItem bankSlipMenuItem;
        private ToolStripMenuItem checkSlipMenuItem;
        private ToolStripMenuItem billSlipMenuItem;
        private DevExpress.XtraEditors.LabelControl notificationLabel;
        private Panel mainPanel;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerCodeManual;
        private DevExpress.XtraGrid.Columns.GridColumn colBankCodeManual;
        private DevExpress.XtraGrid.Columns.GridColumn colMissingField;
        private DevExpress.XtraEditors.SimpleButton saveAsExcelButton;
        private DevExpress.XtraEditors.SimpleButton saveAsPdfButton;
        private DevExpress.XtraEditors.SimpleButton changeSlipTypeButton;
        private DevExpress.XtraGrid.Columns.GridColumn colProjectCode;
        private BindingSource accountSummaryDataBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colMuhRefCode;
        private DevExpress.XtraGrid.Columns.GridColumn colPlasiyerCode;
        private DevExpress.XtraGrid.Columns.GridColumn colErpAccountingCode;
        private DevExpress.XtraGrid.Columns.GridColumn colErpCreditCardNo;
        private DevExpress.XtraGrid.Columns.GridColumn colErpCheckBillNo;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionResult;
        private DevExpress.XtraGrid.Columns.GridColumn colUserDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colDekontNo;
        private DevExpress.XtraEditors.LabelControl bankBLabelControl;
        private DevExpress.XtraEditors.LabelControl bankALabelControl;
        private DevExpress.XtraEditors.ComboBoxEdit comboAsGrouping;
        private DevExpress.XtraEditors.LabelControl comboLabelControl;
        private DevExpress.XtraEditors.LabelControl comboInfolabelControl;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getErpBankCodeRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getErpCustomerCodeRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getErpAccountingCodeRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getErpCreditCardNoRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getProjectCodeRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getMuhRefCodeRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getPlasiyerCodeRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getErpCheckBillNoRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit getErpSafeDepositCodeRepoItemButtonEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit colDekontNoRepoItemTextEdit;
        private ComboBox bankSelectorComboBox;
        private ComboBox accountSelectorComboBox;
        private Label accountLabel;
        private Label bankLabel;
        private Label dateLabel;
        private CheckBox chcShowErpRecords;
        private CheckBox chcShowBalanceColumn;
        private DevExpress.XtraGrid.Columns.GridColumn colStringBalance;
        private System.ComponentModel.IContainer components = null;

        public AccountSummary(BankAccountTransactionRequest bankAccountTransactionRequest, BankAccountTransactionResponse bankAccountTransactionResponse,
            AccountInformation accountInfo, List<AccountInformation> accountInformationList)
        {
            FormCaption = "Hesap Özeti";
            InitializeComponent();
            // The fields are filled before InitializeScreen is called because it reads
            // _accountInfo; calling it first would meet a null field.
            _bankAccountTransactionRequest = bankAccountTransactionRequest;
            _bankAccountTransactionResponse = bankAccountTransactionResponse;
            _accountInfo = accountInfo;
            _accountInformationList = accountInformationList;
            InitializeScreen();
        }

        private void InitializeScreen()
        {
            // Each of these three columns is visible only when its ProcessHelper check returns
            // true. All other columns keep the visibility they were given when the controls were
            // built.
            colProjectCode.Visible            = Process.ProcessHelper.IsOpenProjectApp();
            colMuhRefCode.Visible             = Process.ProcessHelper.IsOpenMuhRefApp();
            colPlasiyerCode.Visible           = Process.ProcessHelper.IsOpenPlasiyerApp();

            // ProcessHelper receives the IBAN, the account number and the currency together, so
            // the result depends on all three values of the account passed in.
            _netHesCode = Process.ProcessHelper.GetMatchedNetHesCodeByIbanOrAccountNo(_accountInfo.Iban, _accountInfo.AccountNo, _accountInfo.Currency);

            _ehoSettingsModels = Process.ProcessHelper.EhoSettingsTable.SelectAll();

            // The combo is changed only when at least one settings row exists. With no rows at
            // all, even the fallback index 1 below is not applied.
            if (_ehoSettingsModels.Count > 0)
            {
                // The row is picked with an exact, case-sensitive comparison on SettingKey. If
                // several rows share that key, FirstOrDefault takes the first one in list order
                // and ignores the rest.
                EhoSettingsModel settingsModel = _ehoSettingsModels.Where(w => w.SettingKey == "TransactionAsGroupComboIndex").FirstOrDefault();
                // Convert.ToInt32 turns the stored value into the index. For example, a stored "0"
                // selects the first item, while settings that hold no TransactionAsGroupComboIndex
                // row give index 1, the second item.
                comboAsGrouping.SelectedIndex  = settingsModel != null ? Convert.ToInt32(settingsModel.SettingValue) : 1;
            }

            // The balance column is hidden here whatever visibility it had when the controls were
            // built, so the grid always opens without it.
            colStringBalance.Visible = false;
        }
    }
}
