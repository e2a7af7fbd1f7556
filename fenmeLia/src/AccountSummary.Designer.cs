using DevExpress.Utils;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace fenmeLia
{
    public partial class AccountSummary : NAF.Plugin.UI.LogoBaseForm

    {



        private void InitializeComponent()

        {

            this.components = new System.ComponentModel.Container();

            DevExpress.XtraEditors.DXErrorProvider.CompareAgainstControlValidationRule compareAgainstControlValidationRule1 = new DevExpress.XtraEditors.DXErrorProvider.CompareAgainstControlValidationRule();

            DevExpress.XtraEditors.DXErrorProvider.CompareAgainstControlValidationRule compareAgainstControlValidationRule2 = new DevExpress.XtraEditors.DXErrorProvider.CompareAgainstControlValidationRule();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountSummary));

            this.dtEnd = new DevExpress.XtraEditors.DateEdit();

            this.dtStart = new DevExpress.XtraEditors.DateEdit();

            this.getErpBankCodeRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getErpCustomerCodeRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getErpAccountingCodeRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getErpCreditCardNoRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getProjectCodeRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getMuhRefCodeRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getPlasiyerCodeRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getErpCheckBillNoRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.getErpSafeDepositCodeRepoItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();

            this.colDekontNoRepoItemTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.grdAccountSummary = new DevExpress.XtraGrid.GridControl();

            this.gridContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);

            this.fisDegistirToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            this.fisInceleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeSlipTypeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewDekontPdfMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            this.remittalOrEftSlipMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.virementSlipMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bankSlipMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkSlipMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.billSlipMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.creditCardSlipMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.safeDepositSlipMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.accountSummaryDataBindingSource = new System.Windows.Forms.BindingSource(this.components);

            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colUniqueId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colStringAmount = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colTransactionCode = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colReceiverBankBranchCode = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colReceiverAccountIban = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colErpBankCode = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colErpCustomerCode = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colErpAccountingCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colErpCreditCardNo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colErpSafeDepositCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFicheType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colErpFicheNo = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colCustomerCodeManual = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colBankCodeManual = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colMissingField = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colProjectCode = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colMuhRefCode = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colPlasiyerCode = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colErpCheckBillNo = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colTransactionResult = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colDekontNo = new DevExpress.XtraGrid.Columns.GridColumn();

            this.colUserDescription = new DevExpress.XtraGrid.Columns.GridColumn();

            this.getDataButton = new DevExpress.XtraEditors.SimpleButton();

            this.saveButton = new DevExpress.XtraEditors.SimpleButton();
            this.requiredDateValidationProvider = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);

            this.dateOrderValidationProvider = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);

            this.dateRangeValidationProvider = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);

            this.notificationLabel = new DevExpress.XtraEditors.LabelControl();

            this.mainPanel = new System.Windows.Forms.Panel();

            this.bankBLabelControl = new DevExpress.XtraEditors.LabelControl();

            this.bankALabelControl = new DevExpress.XtraEditors.LabelControl();

            this.dateLabel = new System.Windows.Forms.Label();

            this.accountLabel = new System.Windows.Forms.Label();

            this.bankLabel = new System.Windows.Forms.Label();

            this.accountSelectorComboBox = new System.Windows.Forms.ComboBox();

            this.bankSelectorComboBox = new System.Windows.Forms.ComboBox();

            this.changeSlipTypeButton = new DevExpress.XtraEditors.SimpleButton();

            this.saveAsPdfButton = new DevExpress.XtraEditors.SimpleButton();

            this.saveAsExcelButton = new DevExpress.XtraEditors.SimpleButton();

            this.comboAsGrouping = new DevExpress.XtraEditors.ComboBoxEdit();

            this.comboLabelControl = new DevExpress.XtraEditors.LabelControl();

            this.comboInfolabelControl = new DevExpress.XtraEditors.LabelControl();

            this.chcShowErpRecords = new System.Windows.Forms.CheckBox();

            this.colStringBalance = new DevExpress.XtraGrid.Columns.GridColumn();

            this.chcShowBalanceColumn = new System.Windows.Forms.CheckBox();

            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties.CalendarTimeProperties)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties.CalendarTimeProperties)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpBankCodeRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpCustomerCodeRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpAccountingCodeRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpCreditCardNoRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getProjectCodeRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getMuhRefCodeRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getPlasiyerCodeRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpCheckBillNoRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpSafeDepositCodeRepoItemButtonEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.colDekontNoRepoItemTextEdit)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.grdAccountSummary)).BeginInit();

            this.gridContextMenuStrip.SuspendLayout();

            ((System.ComponentModel.ISupportInitialize)(this.accountSummaryDataBindingSource)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.requiredDateValidationProvider)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.dateOrderValidationProvider)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.dateRangeValidationProvider)).BeginInit();

            this.mainPanel.SuspendLayout();

            ((System.ComponentModel.ISupportInitialize)(this.comboAsGrouping.Properties)).BeginInit();

            this.SuspendLayout();

            // 

            // dtEnd

            // 

            this.dtEnd.EditValue = new System.DateTime(2022, 2, 7, 0, 0, 0, 0);

            this.dateOrderValidationProvider.SetIconAlignment(this.dtEnd, System.Windows.Forms.ErrorIconAlignment.MiddleRight);

            this.requiredDateValidationProvider.SetIconAlignment(this.dtEnd, System.Windows.Forms.ErrorIconAlignment.MiddleRight);

            this.dateRangeValidationProvider.SetIconAlignment(this.dtEnd, System.Windows.Forms.ErrorIconAlignment.MiddleRight);

            this.dtEnd.Location = new System.Drawing.Point(204, 89);

            this.dtEnd.Name = "dtEnd";

            this.dtEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton()});

            this.dtEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton()});

            this.dtEnd.Size = new System.Drawing.Size(143, 20);

            this.dtEnd.TabIndex = 3;

            // 

            // dateOrderValidationProvider

            // 

            compareAgainstControlValidationRule1.CompareControlOperator = DevExpress.XtraEditors.DXErrorProvider.CompareControlOperator.GreaterOrEqual;

            compareAgainstControlValidationRule1.Control = this.dtStart;

            compareAgainstControlValidationRule1.ErrorText = "Bitiş tarihi, başlangıç tarihinden küçük olamaz.";

            compareAgainstControlValidationRule1.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;

            this.dateOrderValidationProvider.SetValidationRule(this.dtEnd, compareAgainstControlValidationRule1);

            // 

            // dtStart

            // 

            this.dtStart.EditValue = new System.DateTime(2021, 12, 31, 0, 0, 0, 0);

            this.dateOrderValidationProvider.SetIconAlignment(this.dtStart, System.Windows.Forms.ErrorIconAlignment.MiddleRight);

            this.requiredDateValidationProvider.SetIconAlignment(this.dtStart, System.Windows.Forms.ErrorIconAlignment.MiddleRight);

            this.dateRangeValidationProvider.SetIconAlignment(this.dtStart, System.Windows.Forms.ErrorIconAlignment.MiddleRight);

            this.dtStart.Location = new System.Drawing.Point(52, 89);

            this.dtStart.Name = "dtStart";

            this.dtStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton()});

            this.dtStart.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton()});

            this.dtStart.Size = new System.Drawing.Size(143, 20);

            this.dtStart.TabIndex = 1;

            // 

            // dateOrderValidationProvider

            // 

            compareAgainstControlValidationRule2.CompareControlOperator = DevExpress.XtraEditors.DXErrorProvider.CompareControlOperator.LessOrEqual;

            compareAgainstControlValidationRule2.Control = this.dtEnd;

            compareAgainstControlValidationRule2.ErrorText = "Başlangıç tarihi, bitiş tarihinden büyük olamaz.";

            compareAgainstControlValidationRule2.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;

            this.dateOrderValidationProvider.SetValidationRule(this.dtStart, compareAgainstControlValidationRule2);

            // 

            // getErpBankCodeRepoItemButtonEdit

            // 

            this.getErpBankCodeRepoItemButtonEdit.AutoHeight = false;

            this.getErpBankCodeRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getErpBankCodeRepoItemButtonEdit.Name = "getErpBankCodeRepoItemButtonEdit";

            this.getErpBankCodeRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.getErpBankCodeRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetErpBankCodeRepoItemButtonEdit_ButtonClick);

            // 

            // getErpCustomerCodeRepoItemButtonEdit

            // 

            this.getErpCustomerCodeRepoItemButtonEdit.AutoHeight = false;

            this.getErpCustomerCodeRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getErpCustomerCodeRepoItemButtonEdit.Name = "getErpCustomerCodeRepoItemButtonEdit";

            this.getErpCustomerCodeRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.getErpCustomerCodeRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetErpCustomerCodeRepoItemButtonEdit_ButtonClick);

            // 

            // getErpAccountingCodeRepoItemButtonEdit

            // 

            this.getErpAccountingCodeRepoItemButtonEdit.AutoHeight = false;

            this.getErpAccountingCodeRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getErpAccountingCodeRepoItemButtonEdit.Name = "getErpAccountingCodeRepoItemButtonEdit";

            this.getErpAccountingCodeRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.getErpAccountingCodeRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetErpAccountingCodeRepoItemButtonEdit_ButtonClick);

            // 

            // getErpCreditCardNoRepoItemButtonEdit

            // 

            this.getErpCreditCardNoRepoItemButtonEdit.AutoHeight = false;

            this.getErpCreditCardNoRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getErpCreditCardNoRepoItemButtonEdit.Name = "getErpCreditCardNoRepoItemButtonEdit";

            this.getErpCreditCardNoRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.getErpCreditCardNoRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.getErpCreditCardNoRepoItemButtonEdit_ButtonClick);

            // 

            // getProjectCodeRepoItemButtonEdit

            // 

            this.getProjectCodeRepoItemButtonEdit.AutoHeight = false;

            this.getProjectCodeRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getProjectCodeRepoItemButtonEdit.Name = "getProjectCodeRepoItemButtonEdit";

            this.getProjectCodeRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.getProjectCodeRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetProjectCodeRepoItemButtonEdit_ButtonClick);

            // 

            // getMuhRefCodeRepoItemButtonEdit

            // 

            this.getMuhRefCodeRepoItemButtonEdit.AutoHeight = false;

            this.getMuhRefCodeRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getMuhRefCodeRepoItemButtonEdit.Name = "getMuhRefCodeRepoItemButtonEdit";

            this.getMuhRefCodeRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;



            this.getMuhRefCodeRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetMuhRefCodeRepoItemButtonEdit_ButtonClick);

            // 

            // getPlasiyerCodeRepoItemButtonEdit

            // 

            this.getPlasiyerCodeRepoItemButtonEdit.AutoHeight = false;

            this.getPlasiyerCodeRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getPlasiyerCodeRepoItemButtonEdit.Name = "getPlasiyerCodeRepoItemButtonEdit";

            this.getPlasiyerCodeRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;



            this.getPlasiyerCodeRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetPlasiyerCodeRepoItemButtonEdit_ButtonClick);

            // 

            // getErpCheckBillNoRepoItemButtonEdit

            // 

            this.getErpCheckBillNoRepoItemButtonEdit.AutoHeight = false;

            this.getErpCheckBillNoRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getErpCheckBillNoRepoItemButtonEdit.Name = "getErpCheckBillNoRepoItemButtonEdit";

            this.getErpCheckBillNoRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;



            this.getErpCheckBillNoRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetErpCheckBillNoRepoItemButtonEdit_ButtonClick);

            // 

            // getErpSafeDepositCodeRepoItemButtonEdit

            // 

            this.getErpSafeDepositCodeRepoItemButtonEdit.AutoHeight = false;

            this.getErpSafeDepositCodeRepoItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {

            new DevExpress.XtraEditors.Controls.EditorButton(),

            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});

            this.getErpSafeDepositCodeRepoItemButtonEdit.Name = "getErpSafeDepositCodeRepoItemButtonEdit";

            this.getErpSafeDepositCodeRepoItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.getErpSafeDepositCodeRepoItemButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.GetErpSafeDepositCodeRepoItemButtonEdit_ButtonClick);


            // colDekontNoRepoItemTextEdit
            // 
            this.colDekontNoRepoItemTextEdit.MaxLength = 15;
            // 
            // grdAccountSummary

            // 
            this.grdAccountSummary.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top |
             System.Windows.Forms.AnchorStyles.Bottom) |
            System.Windows.Forms.AnchorStyles.Left) |
            System.Windows.Forms.AnchorStyles.Right)));

            this.grdAccountSummary.ContextMenuStrip = this.gridContextMenuStrip;

            this.grdAccountSummary.DataSource = this.accountSummaryDataBindingSource;

            this.grdAccountSummary.Location = new System.Drawing.Point(3, 90);

            this.grdAccountSummary.MainView = this.gridView;

            this.grdAccountSummary.Name = "grdAccountSummary";

            this.grdAccountSummary.Size = new System.Drawing.Size(1534, 353);

            this.grdAccountSummary.TabIndex = 2;

            this.grdAccountSummary.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {

            this.gridView});

            // 

            // gridContextMenuStrip

            // 

            this.gridContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);

            this.gridContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {

            this.fisDegistirToolStripMenuItem,

            this.fisInceleToolStripMenuItem,

                        this.changeSlipTypeMenuItem,

            this.viewDekontPdfMenuItem});

            this.gridContextMenuStrip.Name = "gridContextMenuStrip";

            this.gridContextMenuStrip.Size = new System.Drawing.Size(159, 70);

            this.gridContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.gridContextMenuStrip_Opening);

            // 

            // fisDegistirToolStripMenuItem

            // 

            this.fisDegistirToolStripMenuItem.Name = "fisDegistirToolStripMenuItem";

            this.fisDegistirToolStripMenuItem.Size = new System.Drawing.Size(158, 22);

            this.fisDegistirToolStripMenuItem.Text = "Fiş Değiştir";

            this.fisDegistirToolStripMenuItem.Click += new System.EventHandler(this.fisDegistirToolStripMenuItem_Click);

            // 

            // fisInceleToolStripMenuItem

            // 

            this.fisInceleToolStripMenuItem.Name = "fisInceleToolStripMenuItem";

            this.fisInceleToolStripMenuItem.Size = new System.Drawing.Size(158, 22);

            this.fisInceleToolStripMenuItem.Text = "Fiş İncele";

            this.fisInceleToolStripMenuItem.Click += new System.EventHandler(this.fisInceleToolStripMenuItem_Click);
            // 
            // changeSlipTypeMenuItem
            // 
            this.changeSlipTypeMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.remittalOrEftSlipMenuItem,
            this.virementSlipMenuItem,
            this.bankSlipMenuItem,
            this.checkSlipMenuItem,
            this.billSlipMenuItem,
            this.creditCardSlipMenuItem,
            this.safeDepositSlipMenuItem});
            this.changeSlipTypeMenuItem.Name = "changeSlipTypeMenuItem";
            this.changeSlipTypeMenuItem.Size = new System.Drawing.Size(158, 22);
            this.changeSlipTypeMenuItem.Text = "Fiş Türü Değiştir";
            // 
            // viewDekontPdfMenuItem
            // 
            this.viewDekontPdfMenuItem.Name = "viewDekontPdfMenuItem";
            this.viewDekontPdfMenuItem.Size = new System.Drawing.Size(158, 22);
            this.viewDekontPdfMenuItem.Text = "Dekont Görüntüle";
            this.viewDekontPdfMenuItem.Click += new System.EventHandler(this.ViewDekontPdfMenuItem_Click);
            // 
            // remittalOrEftSlipMenuItem
            // 
            this.remittalOrEftSlipMenuItem.Name = "remittalOrEftSlipMenuItem";
            this.remittalOrEftSlipMenuItem.Size = new System.Drawing.Size(199, 22);
            this.remittalOrEftSlipMenuItem.Text = "Havale/EFT Fişi";
            this.remittalOrEftSlipMenuItem.Click += new System.EventHandler(this.RemittalOrEftSlipMenuItem_Click);
            // 
            // virementSlipMenuItem
            // 
            this.virementSlipMenuItem.Name = "virementSlipMenuItem";
            this.virementSlipMenuItem.Size = new System.Drawing.Size(199, 22);
            this.virementSlipMenuItem.Text = "Virman Fişi";
            this.virementSlipMenuItem.Click += new System.EventHandler(this.VirementSlipMenuItem_Click);
            // 
            // bankSlipMenuItem
            // 
            this.bankSlipMenuItem.Name = "bankSlipMenuItem";
            this.bankSlipMenuItem.Size = new System.Drawing.Size(199, 22);
            this.bankSlipMenuItem.Text = "Banka İşlem Fişi";
            this.bankSlipMenuItem.Click += new System.EventHandler(this.BankSlipMenuItem_Click);
            // 
            // checkSlipMenuItem
            // 
            this.checkSlipMenuItem.Name = "checkSlipMenuItem";
            this.checkSlipMenuItem.Size = new System.Drawing.Size(199, 22);
            this.checkSlipMenuItem.Text = "Çek Tahsil/Ödeme Fişi";
            this.checkSlipMenuItem.Click += new System.EventHandler(this.CheckSlipMenuItem_Click);
            // 
            // billSlipMenuItem
            // 
            this.billSlipMenuItem.Name = "billSlipMenuItem";
            this.billSlipMenuItem.Size = new System.Drawing.Size(199, 22);
            this.billSlipMenuItem.Text = "Senet Tahsil/Ödeme Fişi";
            this.billSlipMenuItem.Click += new System.EventHandler(this.BillSlipMenuItem_Click);
            // 
            // creditCardSlipMenuItem
            // 
            this.creditCardSlipMenuItem.Name = "creditCardSlipMenuItem";
            this.creditCardSlipMenuItem.Size = new System.Drawing.Size(199, 22);
            this.creditCardSlipMenuItem.Text = "Kredi Kartı Fişi";
            this.creditCardSlipMenuItem.Click += new System.EventHandler(this.creditCardSlipMenuItem_Click);
            // 
            // safeDepositSlipMenuItem
            // 
            this.safeDepositSlipMenuItem.Name = "safeDepositSlipMenuItem";
            this.safeDepositSlipMenuItem.Size = new System.Drawing.Size(199, 22);
            this.safeDepositSlipMenuItem.Text = "Kasa İşlem Fişi";
            this.safeDepositSlipMenuItem.Click += new System.EventHandler(this.SafeDepositSlipMenuItem_Click);

            // 
            // accountSummaryDataBindingSource
            // 
            this.accountSummaryDataBindingSource.DataSource = typeof(fenmeLia.Models.NetsisAccountSummaryData);
            // 
            // gridView
            // 
            this.gridView.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.gridView.Appearance.HeaderPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colUniqueId,
            this.colDate,
            this.colDescription,
            this.colStringAmount,
            this.colStringBalance, 
            this.colTransactionCode,
            this.colReceiverBankBranchCode,
            this.colReceiverAccountIban,
            this.colErpBankCode,
            this.colErpCustomerCode,
            this.colErpAccountingCode,
            this.colErpCreditCardNo,
            this.colErpSafeDepositCode,
            this.colFicheType,
            this.colStatus,
            this.colErpFicheNo,
            this.colCustomerCodeManual,
            this.colBankCodeManual,
            this.colMissingField,
            this.colProjectCode,
            this.colMuhRefCode,
            this.colPlasiyerCode,
            this.colErpCheckBillNo,
            this.colTransactionResult,
            this.colDekontNo,
            
                        this.colUserDescription
            });
            this.gridView.GridControl = this.grdAccountSummary;
            this.gridView.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            this.gridView.Name = "gridView";
            this.gridView.OptionsPrint.RtfPageHeader = resources.GetString("gridView.OptionsPrint.RtfPageHeader");
            this.gridView.OptionsSelection.CheckBoxSelectorColumnWidth = 30;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.gridView.OptionsView.ColumnAutoWidth = false;
            this.gridView.OptionsView.ShowAutoFilterRow = true;
            this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colDate, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colUniqueId, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.GridView_CustomDrawCell);
            this.gridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.GridView_SelectionChanged);
            this.gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.GridView_ShowingEditor);
            this.gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.GridView_CellValueChanged);
            this.gridView.PrintInitialize += new DevExpress.XtraGrid.Views.Base.PrintInitializeEventHandler(this.GridView_PrintInitialize);
            this.gridView.Click += new System.EventHandler(this.GridView_Click);
            // 
            // colUniqueId
            // 
            this.colUniqueId.FieldName = "UniqueId";
            this.colUniqueId.Name = "colUniqueId";
            // 
            // colDate
            // 
            this.colDate.FieldName = "Date";
            this.colDate.Name = "colDate";
            this.colDate.OptionsColumn.AllowEdit = false;
            this.colDate.Visible = true;
            this.colDate.VisibleIndex = 1;
            this.colDate.Width = 80;
            // 
            // colDescription
            // 
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.OptionsColumn.AllowEdit = false;
            this.colDescription.Visible = true;
            this.colDescription.VisibleIndex = 2;
            this.colDescription.Width = 250;
            // 
            // colStringAmount
            // 
            this.colStringAmount.AppearanceCell.Options.UseTextOptions = true;
            this.colStringAmount.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.colStringAmount.FieldName = "StringAmount";
            this.colStringAmount.Name = "colStringAmount";
            this.colStringAmount.OptionsColumn.AllowEdit = false;
            this.colStringAmount.Visible = true;
            this.colStringAmount.VisibleIndex = 3;
            this.colStringAmount.Width = 100;
            // 
            // colStringBalance
            // 
            this.colStringBalance.AppearanceCell.Options.UseTextOptions = true;
            this.colStringBalance.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.colStringBalance.FieldName = "StringBalance"; 
            this.colStringBalance.Name = "colStringBalance";
            this.colStringBalance.OptionsColumn.AllowEdit = false;
            this.colStringBalance.Visible = false;
            this.colStringBalance.VisibleIndex = 4;
            this.colStringBalance.Width = 100;


            // 
            // colTransactionCode
            // 
            this.colTransactionCode.FieldName = "TransactionCode";
            this.colTransactionCode.Name = "colTransactionCode";
            this.colTransactionCode.OptionsColumn.AllowEdit = false;
            this.colTransactionCode.Visible = true;
            this.colTransactionCode.VisibleIndex = 5;
            this.colTransactionCode.Width = 60;
            // 
            // colReceiverBankBranchCode
            // 
            this.colReceiverBankBranchCode.FieldName = "ReceiverBankBranchCode";
            this.colReceiverBankBranchCode.Name = "colReceiverBankBranchCode";
            this.colReceiverBankBranchCode.OptionsColumn.AllowEdit = false;
            this.colReceiverBankBranchCode.Visible = true;
            this.colReceiverBankBranchCode.VisibleIndex = 6;
            this.colReceiverBankBranchCode.Width = 150;
            // 
            // colReceiverAccountIban
            // 
            this.colReceiverAccountIban.FieldName = "ReceiverAccountIban";
            this.colReceiverAccountIban.Name = "colReceiverAccountIban";
            this.colReceiverAccountIban.OptionsColumn.AllowEdit = false;
            this.colReceiverAccountIban.Visible = true;
            this.colReceiverAccountIban.VisibleIndex = 7;
            this.colReceiverAccountIban.Width = 150;
            // 
            // colErpBankCode
            // 
            this.colErpBankCode.ColumnEdit = this.getErpBankCodeRepoItemButtonEdit;
            this.colErpBankCode.FieldName = "ErpBankCode";
            this.colErpBankCode.Name = "colErpBankCode";
            this.colErpBankCode.Visible = true;
            this.colErpBankCode.VisibleIndex = 9;
            this.colErpBankCode.Width = 120;
            // 
            // colErpCustomerCode
            // 
            this.colErpCustomerCode.ColumnEdit = this.getErpCustomerCodeRepoItemButtonEdit;
            this.colErpCustomerCode.FieldName = "ErpCustomerCode";
            this.colErpCustomerCode.Name = "colErpCustomerCode";
            this.colErpCustomerCode.Visible = true;
            this.colErpCustomerCode.VisibleIndex = 10;
            this.colErpCustomerCode.Width = 120;
            // 
            // colErpAccountingCode
            // 
            this.colErpAccountingCode.ColumnEdit = this.getErpAccountingCodeRepoItemButtonEdit;
            this.colErpAccountingCode.FieldName = "AccountingCode";
            this.colErpAccountingCode.Name = "colErpAccountingCode";
            this.colErpAccountingCode.Visible = true;
            this.colErpAccountingCode.VisibleIndex = 13;
            this.colErpAccountingCode.Width = 120;
            // 
            // colErpCreditCardNo
            // 
            this.colErpCreditCardNo.ColumnEdit = this.getErpCreditCardNoRepoItemButtonEdit;
            this.colErpCreditCardNo.FieldName = "ErpCreditCardNo";
            this.colErpCreditCardNo.Name = "colErpCreditCardNo";
            this.colErpCreditCardNo.Visible = true;
            this.colErpCreditCardNo.VisibleIndex = 11;
            this.colErpCreditCardNo.Width = 150;
            // 
            // colErpSafeDepositCode
            // 
            this.colErpSafeDepositCode.ColumnEdit = this.getErpSafeDepositCodeRepoItemButtonEdit;
            this.colErpSafeDepositCode.FieldName = "ErpSafeDepositCode";
            this.colErpSafeDepositCode.Name = "colErpSafeDepositCode";
            this.colErpSafeDepositCode.Visible = true;
            this.colErpSafeDepositCode.VisibleIndex = 14;
            this.colErpSafeDepositCode.Width = 120;
            // 
            // colFicheType
            // 
            this.colFicheType.DisplayFormat.FormatString = "c2";
            this.colFicheType.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colFicheType.FieldName = "FicheType";
            this.colFicheType.Name = "colFicheType";
            this.colFicheType.OptionsColumn.AllowEdit = false;
            this.colFicheType.Visible = true;
            this.colFicheType.VisibleIndex = 8;
            this.colFicheType.Width = 120;
            // 
            // colStatus
            // 
            this.colStatus.FieldName = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.OptionsColumn.AllowEdit = false;
            this.colStatus.Visible = true;
            this.colStatus.VisibleIndex = 20;
            this.colStatus.Width = 100;
            // 
            // colErpFicheNo
            // 
            this.colErpFicheNo.FieldName = "ErpFicheNo";
            this.colErpFicheNo.Name = "colErpFicheNo";
            this.colErpFicheNo.OptionsColumn.AllowEdit = false;
            this.colErpFicheNo.Visible = true;
            this.colErpFicheNo.VisibleIndex = 21;
            this.colErpFicheNo.Width = 150;
            // 
            // colCustomerCodeManual
            // 
            this.colCustomerCodeManual.FieldName = "CustomerCodeManual";
            this.colCustomerCodeManual.Name = "colCustomerCodeManual";
            // 
            // colBankCodeManual
            // 
            this.colBankCodeManual.FieldName = "BankCodeManual";
            this.colBankCodeManual.Name = "colBankCodeManual";
            // 
            // colMissingField
            // 
            this.colMissingField.FieldName = "MissingField";
            this.colMissingField.Name = "colMissingField";
            this.colMissingField.Visible = false;
            // 
            // colProjectCode
            // 
            this.colProjectCode.ColumnEdit = this.getProjectCodeRepoItemButtonEdit;
            this.colProjectCode.FieldName = "ProjectCode";
            this.colProjectCode.MinWidth = 30;
            this.colProjectCode.Name = "colProjectCode";
            this.colProjectCode.Tag = "<Null>";
            this.colProjectCode.Visible = true;
            this.colProjectCode.VisibleIndex = 15;
            this.colProjectCode.Width = 100;
            // 
            // colMuhRefCode
            // 
            this.colMuhRefCode.ColumnEdit = this.getMuhRefCodeRepoItemButtonEdit;

            this.colMuhRefCode.FieldName = "MuhRefCode";

            this.colMuhRefCode.MinWidth = 30;

            this.colMuhRefCode.Name = "colMuhRefCode";

            this.colMuhRefCode.Visible = true;

            this.colMuhRefCode.VisibleIndex = 16;

            this.colMuhRefCode.Width = 100;

            // 

            // colPlasiyerCode

            // 

            this.colPlasiyerCode.ColumnEdit = this.getPlasiyerCodeRepoItemButtonEdit;

            this.colPlasiyerCode.FieldName = "PlasiyerCode";

            this.colPlasiyerCode.MinWidth = 30;

            this.colPlasiyerCode.Name = "colPlasiyerCode";

            this.colPlasiyerCode.Visible = true;

            this.colPlasiyerCode.VisibleIndex = 17;

            this.colPlasiyerCode.Width = 100;

            // 

            // colErpCheckBillNo

            // 

            this.colErpCheckBillNo.ColumnEdit = this.getErpCheckBillNoRepoItemButtonEdit;

            this.colErpCheckBillNo.FieldName = "ErpCheckBillNo";

            this.colErpCheckBillNo.Name = "colErpCheckBillNo";

            this.colErpCheckBillNo.Visible = true;

            this.colErpCheckBillNo.VisibleIndex = 12;

            this.colErpCheckBillNo.Width = 120;

            // 

            // colTransactionResult

            // 

            this.colTransactionResult.FieldName = "TransactionResult";

            this.colTransactionResult.MinWidth = 30;

            this.colTransactionResult.Name = "colTransactionResult";

            this.colTransactionResult.OptionsColumn.AllowEdit = false;

            this.colTransactionResult.Visible = true;

            this.colTransactionResult.VisibleIndex = 22;

            this.colTransactionResult.Width = 130;

            // 

            // colDekontNo

            // 

            this.colDekontNo.FieldName = "DekontNo";

            this.colDekontNo.MinWidth = 30;

            this.colDekontNo.Name = "colDekontNo";

            this.colDekontNo.Visible = true;

            this.colDekontNo.VisibleIndex = 18;

            this.colDekontNo.Width = 120;

            this.colDekontNo.ColumnEdit = this.colDekontNoRepoItemTextEdit;

            // 

            // colUserDescription

            // 

            this.colUserDescription.FieldName = "GeneralExplanation";

            this.colUserDescription.MinWidth = 30;

            this.colUserDescription.Name = "colUserDescription";

            this.colUserDescription.Visible = true;

            this.colUserDescription.VisibleIndex = 19;

            this.colUserDescription.Width = 120;
            // 
            // getDataButton
            // 
            this.getDataButton.Location = new System.Drawing.Point(355, 89);

            this.getDataButton.Name = "getDataButton";

            this.getDataButton.Size = new System.Drawing.Size(75, 20);

            this.getDataButton.TabIndex = 5;

            this.getDataButton.Text = "Listele";

            this.getDataButton.Click += new System.EventHandler(this.GetDataButton_Click);

            // 

            // saveButton

            // 

            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));

            this.saveButton.Location = new System.Drawing.Point(1462, 487);

            this.saveButton.Name = "saveButton";

            this.saveButton.Size = new System.Drawing.Size(75, 20);

            this.saveButton.TabIndex = 6;

            this.saveButton.Text = "Kaydet";

            this.saveButton.Click += new System.EventHandler(this.SaveButton_Click);

            // 

            // notificationLabel

            // 

            this.notificationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));

            this.notificationLabel.Appearance.BackColor = System.Drawing.Color.White;

            this.notificationLabel.Appearance.Options.UseBackColor = true;

            this.notificationLabel.Location = new System.Drawing.Point(4, 449);

            this.notificationLabel.Name = "notificationLabel";

            this.notificationLabel.Size = new System.Drawing.Size(701, 13);

            this.notificationLabel.TabIndex = 7;

            this.notificationLabel.Text = "Karşı hesap olarak manuel seçilen Cari Hesap/Banka ERP banka kartındaki banka bil" +

    "gileri, hesap ekstresinde tanımlı bilgilere göre güncellenmektedir.";

            // 

            // mainPanel

            // 

            this.mainPanel.BackColor = System.Drawing.Color.White;

            this.mainPanel.Controls.Add(this.chcShowBalanceColumn);

            this.mainPanel.Controls.Add(this.chcShowErpRecords);

            this.mainPanel.Controls.Add(this.bankBLabelControl);

            this.mainPanel.Controls.Add(this.bankALabelControl);

            this.mainPanel.Controls.Add(this.dateLabel);

            this.mainPanel.Controls.Add(this.accountLabel);

            this.mainPanel.Controls.Add(this.bankLabel);

            this.mainPanel.Controls.Add(this.accountSelectorComboBox);

            this.mainPanel.Controls.Add(this.bankSelectorComboBox);

            this.mainPanel.Controls.Add(this.changeSlipTypeButton);

            this.mainPanel.Controls.Add(this.saveAsPdfButton);

            this.mainPanel.Controls.Add(this.saveAsExcelButton);

            this.mainPanel.Controls.Add(this.comboAsGrouping);

            this.mainPanel.Controls.Add(this.comboLabelControl);

            this.mainPanel.Controls.Add(this.comboInfolabelControl);

            this.mainPanel.Controls.Add(this.saveButton);

            this.mainPanel.Controls.Add(this.notificationLabel);

            this.mainPanel.Controls.Add(this.grdAccountSummary);

            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;

            this.mainPanel.Location = new System.Drawing.Point(5, 26);

            this.mainPanel.Name = "mainPanel";

            this.mainPanel.Size = new System.Drawing.Size(1540, 520);

            this.mainPanel.TabIndex = 8;

            // 

            // bankBLabelControl

            // 

            this.bankBLabelControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));

            this.bankBLabelControl.Appearance.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);

            this.bankBLabelControl.Appearance.Options.UseFont = true;

            this.bankBLabelControl.Location = new System.Drawing.Point(4, 489);

            this.bankBLabelControl.Name = "bankBLabelControl";

            this.bankBLabelControl.Size = new System.Drawing.Size(295, 11);

            this.bankBLabelControl.TabIndex = 14;

            this.bankBLabelControl.Text = "(B): Banka hesabına para giriş hareketini ifade etmektedir.";

            // 

            // bankALabelControl

            // 

            this.bankALabelControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));

            this.bankALabelControl.Appearance.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);

            this.bankALabelControl.Appearance.Options.UseFont = true;

            this.bankALabelControl.Location = new System.Drawing.Point(4, 471);

            this.bankALabelControl.Name = "bankALabelControl";

            this.bankALabelControl.Size = new System.Drawing.Size(308, 11);

            this.bankALabelControl.TabIndex = 13;

            this.bankALabelControl.Text = "(A): Banka hesabından para çıkış hareketini ifade etmektedir.";

            // 

            // dateLabel

            // 

            this.dateLabel.AutoSize = true;

            this.dateLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);

            this.dateLabel.Location = new System.Drawing.Point(0, 65);

            this.dateLabel.Name = "dateLabel";

            this.dateLabel.Size = new System.Drawing.Size(39, 13);

            this.dateLabel.TabIndex = 18;

            this.dateLabel.Text = "Tarih:";

            // 

            // accountLabel

            // 

            this.accountLabel.AutoSize = true;

            this.accountLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);

            this.accountLabel.Location = new System.Drawing.Point(0, 37);

            this.accountLabel.Name = "accountLabel";

            this.accountLabel.Size = new System.Drawing.Size(45, 13);

            this.accountLabel.TabIndex = 17;

            this.accountLabel.Text = "Hesap:";

            // 

            // bankLabel

            // 

            this.bankLabel.AutoSize = true;

            this.bankLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);

            this.bankLabel.Location = new System.Drawing.Point(0, 9);

            this.bankLabel.Name = "bankLabel";

            this.bankLabel.Size = new System.Drawing.Size(45, 13);

            this.bankLabel.TabIndex = 16;

            this.bankLabel.Text = "Banka:";

            // 

            // accountSelectorComboBox

            // 

            this.accountSelectorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;

            this.accountSelectorComboBox.Font = new System.Drawing.Font("Tahoma", 8F);

            this.accountSelectorComboBox.Location = new System.Drawing.Point(48, 34);

            this.accountSelectorComboBox.Name = "accountSelectorComboBox";

            this.accountSelectorComboBox.Size = new System.Drawing.Size(295, 21);

            this.accountSelectorComboBox.TabIndex = 12;

            // 

            // bankSelectorComboBox

            // 

            this.bankSelectorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;

            this.bankSelectorComboBox.Font = new System.Drawing.Font("Tahoma", 8F);

            this.bankSelectorComboBox.Location = new System.Drawing.Point(48, 6);

            this.bankSelectorComboBox.Name = "bankSelectorComboBox";

            this.bankSelectorComboBox.Size = new System.Drawing.Size(295, 21);

            this.bankSelectorComboBox.TabIndex = 11;

            this.bankSelectorComboBox.SelectedIndexChanged += new System.EventHandler(this.bankSelectorComboBox_SelectedIndexChanged);

            // 

            // changeSlipTypeButton

            // 

            this.changeSlipTypeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));

            this.changeSlipTypeButton.Location = new System.Drawing.Point(1312, 487);

            this.changeSlipTypeButton.Name = "changeSlipTypeButton";

            this.changeSlipTypeButton.Size = new System.Drawing.Size(128, 20);

            this.changeSlipTypeButton.TabIndex = 10;

            this.changeSlipTypeButton.Text = "Fiş Türü Değiştir";

            this.changeSlipTypeButton.Click += new System.EventHandler(this.ChangeSlipTypeButton_Click);

            // 

            // saveAsPdfButton

            // 

            this.saveAsPdfButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.saveAsPdfButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("saveAsPdfButton.ImageOptions.Image")));

            this.saveAsPdfButton.Location = new System.Drawing.Point(1427, 5);

            this.saveAsPdfButton.Name = "saveAsPdfButton";

            this.saveAsPdfButton.Size = new System.Drawing.Size(110, 20);

            this.saveAsPdfButton.TabIndex = 9;

            this.saveAsPdfButton.Text = "PDF\'e Aktar";

            this.saveAsPdfButton.Click += new System.EventHandler(this.SaveAsPdfButton_Click);

            // 

            // saveAsExcelButton

            // 

            this.saveAsExcelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.saveAsExcelButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("saveAsExcelButton.ImageOptions.Image")));

            this.saveAsExcelButton.Location = new System.Drawing.Point(1307, 5);

            this.saveAsExcelButton.Name = "saveAsExcelButton";

            this.saveAsExcelButton.Size = new System.Drawing.Size(110, 20);

            this.saveAsExcelButton.TabIndex = 8;

            this.saveAsExcelButton.Text = "Excel\'e Aktar";

            this.saveAsExcelButton.Click += new System.EventHandler(this.SaveAsExcel_Click);

            // 

            // comboAsGrouping

            // 

            this.comboAsGrouping.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));

            this.comboAsGrouping.EditValue = "Hayır";
            this.comboAsGrouping.Location = new System.Drawing.Point(1217, 5);

            this.comboAsGrouping.Name = "comboAsGrouping";
            this.comboAsGrouping.Properties.Items.AddRange(new object[]{
            "Evet",
            "Hayır"});

            this.comboAsGrouping.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.comboAsGrouping.Size = new System.Drawing.Size(80, 20);

            this.comboAsGrouping.TabIndex = 15;

            // 

            // comboLabelControl
            // 
            this.comboLabelControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboLabelControl.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.comboLabelControl.Appearance.Options.UseFont = true;

            this.comboLabelControl.Location = new System.Drawing.Point(1088, 7);

            this.comboLabelControl.Name = "comboLabelControl";

            this.comboLabelControl.Size = new System.Drawing.Size(105, 13);

            this.comboLabelControl.TabIndex = 16;

            this.comboLabelControl.Text = "Gruplayarak Aktar";

            // 

            // comboInfolabelControl

            // 

            comboInfolabelControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));

            comboInfolabelControl.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F, System.Drawing.FontStyle.Bold);

            comboInfolabelControl.Appearance.Options.UseFont = true;
            comboInfolabelControl.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("comboInfolabelControl.ImageOptions.Image")));

            comboInfolabelControl.Location = new System.Drawing.Point(1195, 6);

            comboInfolabelControl.Name = "comboInfolabelControl";

            comboInfolabelControl.Size = new System.Drawing.Size(16, 16);

            comboInfolabelControl.TabIndex = 17;

            comboInfolabelControl.ToolTip = "\'Evet\' seçimi yapıldığında gruplayarak aktarma işlemi Tarih, Fiş Türü alanlarına göre yapılır.";

            // chcShowErpRecords

            this.chcShowErpRecords.AutoSize = true;
            this.chcShowErpRecords.Location = new System.Drawing.Point(443, 66);
            this.chcShowErpRecords.Name = "chcShowErpRecords";
            this.chcShowErpRecords.Size = new System.Drawing.Size(198, 17);
            this.chcShowErpRecords.TabIndex = 19;
            this.chcShowErpRecords.Text = "Erp ye aktarılan kayıtlar gösterilmesin";
            this.chcShowErpRecords.UseVisualStyleBackColor = true;

            // chcShowBalanceColumn

            this.chcShowBalanceColumn.AutoSize = true;
            this.chcShowBalanceColumn.Location = new System.Drawing.Point(673, 66);
            this.chcShowBalanceColumn.Name = "chcShowBalanceColumn";
            this.chcShowBalanceColumn.Size = new System.Drawing.Size(198, 17);
            this.chcShowBalanceColumn.TabIndex = 20;
            this.chcShowBalanceColumn.Text = "İşlem sonrası hesap bakiyesi gösterilsin";
            this.chcShowBalanceColumn.UseVisualStyleBackColor = true;
            this.chcShowBalanceColumn.CheckedChanged += new System.EventHandler(this.ChcShowBalanceColumn_CheckedChanged);

            // AccountSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1550, 551);
            this.Controls.Add(this.getDataButton);
            this.Controls.Add(this.dtStart);
            this.Controls.Add(this.dtEnd);
            this.Controls.Add(this.mainPanel);
            this.KeyPreview = true;
            this.Name = "AccountSummary";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AccountSummary_FormClosed);
            this.Load += new System.EventHandler(this.AccountSummary_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.AccountSummary_KeyUp);
            this.Controls.SetChildIndex(this.mainPanel, 0);
            this.Controls.SetChildIndex(this.dtEnd, 0);
            this.Controls.SetChildIndex(this.dtStart, 0);
            this.Controls.SetChildIndex(this.getDataButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties.CalendarTimeProperties)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties.CalendarTimeProperties)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpBankCodeRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpCustomerCodeRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpAccountingCodeRepoItemButtonEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.getErpCreditCardNoRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getProjectCodeRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getMuhRefCodeRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getPlasiyerCodeRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpCheckBillNoRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.getErpSafeDepositCodeRepoItemButtonEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.colDekontNoRepoItemTextEdit)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.grdAccountSummary)).EndInit();

            this.gridContextMenuStrip.ResumeLayout(false);

            ((System.ComponentModel.ISupportInitialize)(this.accountSummaryDataBindingSource)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.requiredDateValidationProvider)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.dateOrderValidationProvider)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.dateRangeValidationProvider)).EndInit();

            this.mainPanel.ResumeLayout(false);

            this.mainPanel.PerformLayout();

            ((System.ComponentModel.ISupportInitialize)(this.comboAsGrouping.Properties)).EndInit();

            this.ResumeLayout(false);



        }
    }
}
