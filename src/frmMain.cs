/*
 * Main form of a process monitor for the local or a chosen remote host, with tabs for processes,
 * reserved process names, services and stress tests. clsProcListMng owns the process list: during
 * Refresh it raises Inc, Dec, Modify and Empty notifications, and the form turns them into
 * ListView rows keyed by the process ID as text. Column layout comes from three parallel clsConfig
 * arrays (name, order, visibility), filled with defaults in Load before saved settings are read.
 * Service and stress callbacks may arrive off the form's thread, so they post their UI updates
 * through BeginInvoke. Closing saves settings and stops any running stress and idle checks.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ProcessViewWinApp
{
	/// <summary>
	/// プロセス一覧のメインフォーム
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuChangeHost;
		private System.Windows.Forms.MenuItem mnuColumnSetting;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuProcess;
		private System.Windows.Forms.MenuItem mnuRefresh;
		private System.Windows.Forms.MenuItem mnuDetail;
		private System.Windows.Forms.MenuItem mnuStartLogging;
		private System.Windows.Forms.MenuItem mnuStopLogging;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuVersion;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabProcess;
		private System.Windows.Forms.TabPage tabReserve;
		private System.Windows.Forms.TabPage tabService;
		private System.Windows.Forms.TabPage tabStress;
		private System.Windows.Forms.ListView lvwProcess;
		private System.Windows.Forms.GroupBox grpIdle;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cboIdleMethod;
		private System.Windows.Forms.TextBox txIdleFilename;
		private System.Windows.Forms.TextBox txIdleArguments;
		private System.Windows.Forms.NumericUpDown nudIdleInterval;
		private System.Windows.Forms.CheckBox chkIdleRepeat;
		private System.Windows.Forms.Button cbIdleStart;
		private System.Windows.Forms.Button cbIdleStop;
		private System.Windows.Forms.DataGridView dgvReserve;
		private System.Windows.Forms.Button cbResvApply;
		private System.Windows.Forms.Panel pnlReserve;
		private System.Windows.Forms.ListView lvwService;
		private System.Windows.Forms.Button cbSvcRefresh;
		private System.Windows.Forms.Button cbSvcStart;
		private System.Windows.Forms.Button cbSvcStop;
		private System.Windows.Forms.Panel pnlService;
		private System.Windows.Forms.GroupBox grpMemStress;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox cboMemMethod;
		private System.Windows.Forms.NumericUpDown nudMemMB;
		private System.Windows.Forms.NumericUpDown nudMemInterval;
		private System.Windows.Forms.Button cbMemStart;
		private System.Windows.Forms.Button cbMemStop;
		private System.Windows.Forms.GroupBox grpFileStress;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox txFileName;
		private System.Windows.Forms.NumericUpDown nudFileMB;
		private System.Windows.Forms.NumericUpDown nudFileInterval;
		private System.Windows.Forms.Button cbFileStart;
		private System.Windows.Forms.Button cbFileStop;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel sbpHost;
		private System.Windows.Forms.StatusBarPanel sbpMessage;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		// 設定・プロセス管理
		private clsConfig config = null;
		/// <summary>
		/// Holds the target host and per-process info; its four notifications keep lvwProcess in
		/// step with the real process list.
		/// </summary>
		private clsProcListMng procListMng = null;
		// ストレス
		private clsStressRunCtl memStress = null;
		/// <summary>
		/// Two independent controllers. Whether each one is running is shown only by its Stop
		/// button being enabled, and frmMain_Closing relies on that.
		/// </summary>
		private clsStressRunCtl fileStress = null;
		// 予約プロセスの一覧
		private DataTable reserveListDataTable = null;

		/// <summary>
		/// アプリケーションのメイン エントリ ポイント
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the message loop until the form closes.
			Application.Run(new frmMain());
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public frmMain()
		{
			// Controls must exist before anything else touches them; no processes are listed until
			// frmMain_Load.
			InitializeComponent();
			this.config = new clsConfig();
			this.procListMng = new clsProcListMng();
			// These handlers run inside procListMng.Refresh, so refreshProcList can wrap all row
			// changes in one BeginUpdate/EndUpdate pair.
			this.procListMng.IncNotify += new clsProcListMng.IncNotifyDelegate(this.procListMng_IncNotify);
			this.procListMng.DecNotify += new clsProcListMng.DecNotifyDelegate(this.procListMng_DecNotify);
			this.procListMng.ModifyNotify += new clsProcListMng.ModifyNotifyDelegate(this.procListMng_ModifyNotify);
			this.procListMng.EmptyNotify += new clsProcListMng.EmptyNotifyDelegate(this.procListMng_EmptyNotify);
			this.memStress = new clsStressRunCtl();
			this.fileStress = new clsStressRunCtl();
			// Both controllers share the same three handlers; the StressMethod argument tells them
			// apart in the status text.
			foreach (clsStressRunCtl stress in new clsStressRunCtl[] { this.memStress, this.fileStress })
			{
				stress.OnStartedNotify += new clsStressRunCtl.OnStartedNotifyDelegate(this.stress_OnStartedNotify);
				stress.OnBusy += new clsStressRunCtl.OnBusyDelegate(this.stress_OnBusy);
				stress.OnIdle += new clsStressRunCtl.OnIdleDelegate(this.stress_OnIdle);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuChangeHost = new System.Windows.Forms.MenuItem();
			this.mnuColumnSetting = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.mnuProcess = new System.Windows.Forms.MenuItem();
			this.mnuRefresh = new System.Windows.Forms.MenuItem();
			this.mnuDetail = new System.Windows.Forms.MenuItem();
			this.mnuStartLogging = new System.Windows.Forms.MenuItem();
			this.mnuStopLogging = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuVersion = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabProcess = new System.Windows.Forms.TabPage();
			this.tabReserve = new System.Windows.Forms.TabPage();
			this.tabService = new System.Windows.Forms.TabPage();
			this.tabStress = new System.Windows.Forms.TabPage();
			this.lvwProcess = new System.Windows.Forms.ListView();
			this.grpIdle = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cboIdleMethod = new System.Windows.Forms.ComboBox();
			this.txIdleFilename = new System.Windows.Forms.TextBox();
			this.txIdleArguments = new System.Windows.Forms.TextBox();
			this.nudIdleInterval = new System.Windows.Forms.NumericUpDown();
			this.chkIdleRepeat = new System.Windows.Forms.CheckBox();
			this.cbIdleStart = new System.Windows.Forms.Button();
			this.cbIdleStop = new System.Windows.Forms.Button();
			this.dgvReserve = new System.Windows.Forms.DataGridView();
			this.cbResvApply = new System.Windows.Forms.Button();
			this.pnlReserve = new System.Windows.Forms.Panel();
			this.lvwService = new System.Windows.Forms.ListView();
			this.cbSvcRefresh = new System.Windows.Forms.Button();
			this.cbSvcStart = new System.Windows.Forms.Button();
			this.cbSvcStop = new System.Windows.Forms.Button();
			this.pnlService = new System.Windows.Forms.Panel();
			this.grpMemStress = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.cboMemMethod = new System.Windows.Forms.ComboBox();
			this.nudMemMB = new System.Windows.Forms.NumericUpDown();
			this.nudMemInterval = new System.Windows.Forms.NumericUpDown();
			this.cbMemStart = new System.Windows.Forms.Button();
			this.cbMemStop = new System.Windows.Forms.Button();
			this.grpFileStress = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.txFileName = new System.Windows.Forms.TextBox();
			this.nudFileMB = new System.Windows.Forms.NumericUpDown();
			this.nudFileInterval = new System.Windows.Forms.NumericUpDown();
			this.cbFileStart = new System.Windows.Forms.Button();
			this.cbFileStop = new System.Windows.Forms.Button();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbpHost = new System.Windows.Forms.StatusBarPanel();
			this.sbpMessage = new System.Windows.Forms.StatusBarPanel();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.tabControl1.SuspendLayout();
			this.tabProcess.SuspendLayout();
			this.tabReserve.SuspendLayout();
			this.tabService.SuspendLayout();
			this.tabStress.SuspendLayout();
			this.pnlReserve.SuspendLayout();
			this.pnlService.SuspendLayout();
			this.grpIdle.SuspendLayout();
			this.grpMemStress.SuspendLayout();
			this.grpFileStress.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudIdleInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvReserve)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMemMB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMemInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudFileMB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudFileInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpHost)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpMessage)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuFile,
				this.mnuProcess,
				this.mnuHelp});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuChangeHost,
				this.mnuColumnSetting,
				this.mnuExit});
			this.mnuFile.Text = "File";
			// 
			// mnuChangeHost
			// 
			this.mnuChangeHost.Index = 0;
			this.mnuChangeHost.Text = "Change Host...";
			this.mnuChangeHost.Click += new System.EventHandler(this.mnuChangeHost_Click);
			// 
			// mnuColumnSetting
			// 
			this.mnuColumnSetting.Index = 1;
			this.mnuColumnSetting.Text = "Column Setting...";
			this.mnuColumnSetting.Click += new System.EventHandler(this.mnuColumnSetting_Click);
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 2;
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// mnuProcess
			// 
			this.mnuProcess.Index = 1;
			this.mnuProcess.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuRefresh,
				this.mnuDetail,
				this.mnuStartLogging,
				this.mnuStopLogging});
			this.mnuProcess.Text = "Process";
			// 
			// mnuRefresh
			// 
			this.mnuRefresh.Index = 0;
			this.mnuRefresh.Text = "Refresh";
			this.mnuRefresh.Click += new System.EventHandler(this.mnuRefresh_Click);
			// 
			// mnuDetail
			// 
			this.mnuDetail.Index = 1;
			this.mnuDetail.Text = "Detail...";
			this.mnuDetail.Click += new System.EventHandler(this.mnuDetail_Click);
			// 
			// mnuStartLogging
			// 
			this.mnuStartLogging.Index = 2;
			this.mnuStartLogging.Text = "Start Logging";
			this.mnuStartLogging.Click += new System.EventHandler(this.mnuStartLogging_Click);
			// 
			// mnuStopLogging
			// 
			this.mnuStopLogging.Index = 3;
			this.mnuStopLogging.Text = "Stop Logging";
			this.mnuStopLogging.Click += new System.EventHandler(this.mnuStopLogging_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 2;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuVersion});
			this.mnuHelp.Text = "Help";
			// 
			// mnuVersion
			// 
			this.mnuVersion.Index = 0;
			this.mnuVersion.Text = "Version...";
			this.mnuVersion.Click += new System.EventHandler(this.mnuVersion_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabProcess);
			this.tabControl1.Controls.Add(this.tabReserve);
			this.tabControl1.Controls.Add(this.tabService);
			this.tabControl1.Controls.Add(this.tabStress);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(640, 438);
			this.tabControl1.TabIndex = 0;
			// 
			// tabProcess
			// 
			this.tabProcess.Controls.Add(this.lvwProcess);
			this.tabProcess.Controls.Add(this.grpIdle);
			this.tabProcess.Location = new System.Drawing.Point(4, 21);
			this.tabProcess.Name = "tabProcess";
			this.tabProcess.Size = new System.Drawing.Size(632, 413);
			this.tabProcess.TabIndex = 0;
			this.tabProcess.Text = "Process";
			// 
			// lvwProcess
			// 
			this.lvwProcess.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwProcess.FullRowSelect = true;
			this.lvwProcess.GridLines = true;
			this.lvwProcess.HideSelection = false;
			this.lvwProcess.Location = new System.Drawing.Point(0, 0);
			this.lvwProcess.MultiSelect = false;
			this.lvwProcess.Name = "lvwProcess";
			this.lvwProcess.Size = new System.Drawing.Size(632, 317);
			this.lvwProcess.TabIndex = 0;
			this.lvwProcess.View = System.Windows.Forms.View.Details;
			this.lvwProcess.DoubleClick += new System.EventHandler(this.lvwProcess_DoubleClick);
			// 
			// grpIdle
			// 
			this.grpIdle.Controls.Add(this.label1);
			this.grpIdle.Controls.Add(this.cboIdleMethod);
			this.grpIdle.Controls.Add(this.label2);
			this.grpIdle.Controls.Add(this.txIdleFilename);
			this.grpIdle.Controls.Add(this.label3);
			this.grpIdle.Controls.Add(this.txIdleArguments);
			this.grpIdle.Controls.Add(this.label4);
			this.grpIdle.Controls.Add(this.nudIdleInterval);
			this.grpIdle.Controls.Add(this.chkIdleRepeat);
			this.grpIdle.Controls.Add(this.cbIdleStart);
			this.grpIdle.Controls.Add(this.cbIdleStop);
			this.grpIdle.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.grpIdle.Location = new System.Drawing.Point(0, 317);
			this.grpIdle.Name = "grpIdle";
			this.grpIdle.Size = new System.Drawing.Size(632, 96);
			this.grpIdle.TabIndex = 1;
			this.grpIdle.TabStop = false;
			this.grpIdle.Text = "Idle";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Method";
			// 
			// cboIdleMethod
			// 
			this.cboIdleMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboIdleMethod.Items.AddRange(new object[] {
				ProcExecuteMethod.RunExe,
				ProcExecuteMethod.OSShutdown,
				ProcExecuteMethod.Logoff,
				ProcExecuteMethod.CheckProcExited});
			this.cboIdleMethod.Location = new System.Drawing.Point(64, 16);
			this.cboIdleMethod.Name = "cboIdleMethod";
			this.cboIdleMethod.Size = new System.Drawing.Size(120, 20);
			this.cboIdleMethod.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(192, 20);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "File";
			// 
			// txIdleFilename
			// 
			this.txIdleFilename.Location = new System.Drawing.Point(232, 16);
			this.txIdleFilename.Name = "txIdleFilename";
			this.txIdleFilename.Size = new System.Drawing.Size(160, 19);
			this.txIdleFilename.TabIndex = 3;
			this.txIdleFilename.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(400, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Arguments";
			// 
			// txIdleArguments
			// 
			this.txIdleArguments.Location = new System.Drawing.Point(464, 16);
			this.txIdleArguments.Name = "txIdleArguments";
			this.txIdleArguments.Size = new System.Drawing.Size(160, 19);
			this.txIdleArguments.TabIndex = 5;
			this.txIdleArguments.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 52);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Interval(msec)";
			// 
			// nudIdleInterval
			// 
			this.nudIdleInterval.Increment = new decimal(new int[] {
				1000,
				0,
				0,
				0});
			this.nudIdleInterval.Location = new System.Drawing.Point(96, 48);
			this.nudIdleInterval.Maximum = new decimal(new int[] {
				86400000,
				0,
				0,
				0});
			this.nudIdleInterval.Name = "nudIdleInterval";
			this.nudIdleInterval.Size = new System.Drawing.Size(88, 19);
			this.nudIdleInterval.TabIndex = 7;
			this.nudIdleInterval.Value = new decimal(new int[] {
				5000,
				0,
				0,
				0});
			// 
			// chkIdleRepeat
			// 
			this.chkIdleRepeat.Location = new System.Drawing.Point(200, 48);
			this.chkIdleRepeat.Name = "chkIdleRepeat";
			this.chkIdleRepeat.Size = new System.Drawing.Size(72, 20);
			this.chkIdleRepeat.TabIndex = 8;
			this.chkIdleRepeat.Text = "Repeat";
			// 
			// cbIdleStart
			// 
			this.cbIdleStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbIdleStart.Location = new System.Drawing.Point(464, 46);
			this.cbIdleStart.Name = "cbIdleStart";
			this.cbIdleStart.Size = new System.Drawing.Size(72, 24);
			this.cbIdleStart.TabIndex = 9;
			this.cbIdleStart.Text = "Start";
			this.cbIdleStart.Click += new System.EventHandler(this.cbIdleStart_Click);
			// 
			// cbIdleStop
			// 
			this.cbIdleStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbIdleStop.Location = new System.Drawing.Point(552, 46);
			this.cbIdleStop.Name = "cbIdleStop";
			this.cbIdleStop.Size = new System.Drawing.Size(72, 24);
			this.cbIdleStop.TabIndex = 10;
			this.cbIdleStop.Text = "Stop";
			this.cbIdleStop.Click += new System.EventHandler(this.cbIdleStop_Click);
			// 
			// tabReserve
			// 
			this.tabReserve.Controls.Add(this.dgvReserve);
			this.tabReserve.Controls.Add(this.pnlReserve);
			this.tabReserve.Location = new System.Drawing.Point(4, 21);
			this.tabReserve.Name = "tabReserve";
			this.tabReserve.Size = new System.Drawing.Size(632, 413);
			this.tabReserve.TabIndex = 1;
			this.tabReserve.Text = "Reserve";
			// 
			// dgvReserve
			// 
			this.dgvReserve.AllowUserToAddRows = false;
			this.dgvReserve.AllowUserToDeleteRows = false;
			this.dgvReserve.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvReserve.Location = new System.Drawing.Point(0, 0);
			this.dgvReserve.Name = "dgvReserve";
			this.dgvReserve.Size = new System.Drawing.Size(632, 373);
			this.dgvReserve.TabIndex = 0;
			// 
			// pnlReserve
			// 
			this.pnlReserve.Controls.Add(this.cbResvApply);
			this.pnlReserve.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlReserve.Location = new System.Drawing.Point(0, 373);
			this.pnlReserve.Name = "pnlReserve";
			this.pnlReserve.Size = new System.Drawing.Size(632, 40);
			this.pnlReserve.TabIndex = 1;
			// 
			// cbResvApply
			// 
			this.cbResvApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbResvApply.Location = new System.Drawing.Point(8, 8);
			this.cbResvApply.Name = "cbResvApply";
			this.cbResvApply.Size = new System.Drawing.Size(72, 24);
			this.cbResvApply.TabIndex = 1;
			this.cbResvApply.Text = "Apply";
			this.cbResvApply.Click += new System.EventHandler(this.cbResvApply_Click);
			// 
			// tabService
			// 
			this.tabService.Controls.Add(this.lvwService);
			this.tabService.Controls.Add(this.pnlService);
			this.tabService.Location = new System.Drawing.Point(4, 21);
			this.tabService.Name = "tabService";
			this.tabService.Size = new System.Drawing.Size(632, 413);
			this.tabService.TabIndex = 2;
			this.tabService.Text = "Service";
			// 
			// lvwService
			// 
			this.lvwService.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwService.Columns.Add("DisplayName", 400, HorizontalAlignment.Left);
			this.lvwService.Columns.Add("Status", 120, HorizontalAlignment.Left);
			this.lvwService.FullRowSelect = true;
			this.lvwService.GridLines = true;
			this.lvwService.HideSelection = false;
			this.lvwService.Location = new System.Drawing.Point(0, 0);
			this.lvwService.MultiSelect = false;
			this.lvwService.Name = "lvwService";
			this.lvwService.Size = new System.Drawing.Size(632, 373);
			this.lvwService.TabIndex = 0;
			this.lvwService.View = System.Windows.Forms.View.Details;
			// 
			// pnlService
			// 
			this.pnlService.Controls.Add(this.cbSvcRefresh);
			this.pnlService.Controls.Add(this.cbSvcStart);
			this.pnlService.Controls.Add(this.cbSvcStop);
			this.pnlService.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlService.Location = new System.Drawing.Point(0, 373);
			this.pnlService.Name = "pnlService";
			this.pnlService.Size = new System.Drawing.Size(632, 40);
			this.pnlService.TabIndex = 1;
			// 
			// cbSvcRefresh
			// 
			this.cbSvcRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSvcRefresh.Location = new System.Drawing.Point(8, 8);
			this.cbSvcRefresh.Name = "cbSvcRefresh";
			this.cbSvcRefresh.Size = new System.Drawing.Size(72, 24);
			this.cbSvcRefresh.TabIndex = 1;
			this.cbSvcRefresh.Text = "Refresh";
			this.cbSvcRefresh.Click += new System.EventHandler(this.cbSvcRefresh_Click);
			// 
			// cbSvcStart
			// 
			this.cbSvcStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSvcStart.Location = new System.Drawing.Point(88, 8);
			this.cbSvcStart.Name = "cbSvcStart";
			this.cbSvcStart.Size = new System.Drawing.Size(72, 24);
			this.cbSvcStart.TabIndex = 2;
			this.cbSvcStart.Text = "Start";
			this.cbSvcStart.Click += new System.EventHandler(this.cbSvcStart_Click);
			// 
			// cbSvcStop
			// 
			this.cbSvcStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSvcStop.Location = new System.Drawing.Point(168, 8);
			this.cbSvcStop.Name = "cbSvcStop";
			this.cbSvcStop.Size = new System.Drawing.Size(72, 24);
			this.cbSvcStop.TabIndex = 3;
			this.cbSvcStop.Text = "Stop";
			this.cbSvcStop.Click += new System.EventHandler(this.cbSvcStop_Click);
			// 
			// tabStress
			// 
			this.tabStress.Controls.Add(this.grpMemStress);
			this.tabStress.Controls.Add(this.grpFileStress);
			this.tabStress.Location = new System.Drawing.Point(4, 21);
			this.tabStress.Name = "tabStress";
			this.tabStress.Size = new System.Drawing.Size(632, 413);
			this.tabStress.TabIndex = 3;
			this.tabStress.Text = "Stress";
			// 
			// grpMemStress
			// 
			this.grpMemStress.Controls.Add(this.label5);
			this.grpMemStress.Controls.Add(this.cboMemMethod);
			this.grpMemStress.Controls.Add(this.label6);
			this.grpMemStress.Controls.Add(this.nudMemMB);
			this.grpMemStress.Controls.Add(this.label7);
			this.grpMemStress.Controls.Add(this.nudMemInterval);
			this.grpMemStress.Controls.Add(this.cbMemStart);
			this.grpMemStress.Controls.Add(this.cbMemStop);
			this.grpMemStress.Location = new System.Drawing.Point(8, 8);
			this.grpMemStress.Name = "grpMemStress";
			this.grpMemStress.Size = new System.Drawing.Size(616, 88);
			this.grpMemStress.TabIndex = 0;
			this.grpMemStress.TabStop = false;
			this.grpMemStress.Text = "Memory";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 16);
			this.label5.TabIndex = 0;
			this.label5.Text = "Method";
			// 
			// cboMemMethod
			// 
			this.cboMemMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboMemMethod.Items.AddRange(new object[] {
				MemoryStressMethod.ManagedMemory,
				MemoryStressMethod.UnmanagedMemory});
			this.cboMemMethod.Location = new System.Drawing.Point(64, 20);
			this.cboMemMethod.Name = "cboMemMethod";
			this.cboMemMethod.Size = new System.Drawing.Size(136, 20);
			this.cboMemMethod.TabIndex = 1;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(216, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(32, 16);
			this.label6.TabIndex = 2;
			this.label6.Text = "MB";
			// 
			// nudMemMB
			// 
			this.nudMemMB.Location = new System.Drawing.Point(248, 20);
			this.nudMemMB.Maximum = new decimal(new int[] {
				1024,
				0,
				0,
				0});
			this.nudMemMB.Minimum = new decimal(new int[] {
				1,
				0,
				0,
				0});
			this.nudMemMB.Name = "nudMemMB";
			this.nudMemMB.Size = new System.Drawing.Size(72, 19);
			this.nudMemMB.TabIndex = 3;
			this.nudMemMB.Value = new decimal(new int[] {
				10,
				0,
				0,
				0});
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(336, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(80, 16);
			this.label7.TabIndex = 4;
			this.label7.Text = "Interval(sec)";
			// 
			// nudMemInterval
			// 
			this.nudMemInterval.Location = new System.Drawing.Point(416, 20);
			this.nudMemInterval.Maximum = new decimal(new int[] {
				3600,
				0,
				0,
				0});
			this.nudMemInterval.Minimum = new decimal(new int[] {
				1,
				0,
				0,
				0});
			this.nudMemInterval.Name = "nudMemInterval";
			this.nudMemInterval.Size = new System.Drawing.Size(56, 19);
			this.nudMemInterval.TabIndex = 5;
			this.nudMemInterval.Value = new decimal(new int[] {
				1,
				0,
				0,
				0});
			// 
			// cbMemStart
			// 
			this.cbMemStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMemStart.Location = new System.Drawing.Point(456, 52);
			this.cbMemStart.Name = "cbMemStart";
			this.cbMemStart.Size = new System.Drawing.Size(72, 24);
			this.cbMemStart.TabIndex = 6;
			this.cbMemStart.Text = "Start";
			this.cbMemStart.Click += new System.EventHandler(this.cbMemStart_Click);
			// 
			// cbMemStop
			// 
			this.cbMemStop.Enabled = false;
			this.cbMemStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMemStop.Location = new System.Drawing.Point(536, 52);
			this.cbMemStop.Name = "cbMemStop";
			this.cbMemStop.Size = new System.Drawing.Size(72, 24);
			this.cbMemStop.TabIndex = 7;
			this.cbMemStop.Text = "Stop";
			this.cbMemStop.Click += new System.EventHandler(this.cbMemStop_Click);
			// 
			// grpFileStress
			// 
			this.grpFileStress.Controls.Add(this.label8);
			this.grpFileStress.Controls.Add(this.txFileName);
			this.grpFileStress.Controls.Add(this.label9);
			this.grpFileStress.Controls.Add(this.nudFileMB);
			this.grpFileStress.Controls.Add(this.label10);
			this.grpFileStress.Controls.Add(this.nudFileInterval);
			this.grpFileStress.Controls.Add(this.cbFileStart);
			this.grpFileStress.Controls.Add(this.cbFileStop);
			this.grpFileStress.Location = new System.Drawing.Point(8, 104);
			this.grpFileStress.Name = "grpFileStress";
			this.grpFileStress.Size = new System.Drawing.Size(616, 88);
			this.grpFileStress.TabIndex = 1;
			this.grpFileStress.TabStop = false;
			this.grpFileStress.Text = "File";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 24);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.TabIndex = 0;
			this.label8.Text = "File";
			// 
			// txFileName
			// 
			this.txFileName.Location = new System.Drawing.Point(64, 20);
			this.txFileName.Name = "txFileName";
			this.txFileName.Size = new System.Drawing.Size(136, 19);
			this.txFileName.TabIndex = 1;
			this.txFileName.Text = "stress.txt";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(216, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(32, 16);
			this.label9.TabIndex = 2;
			this.label9.Text = "MB";
			// 
			// nudFileMB
			// 
			this.nudFileMB.Location = new System.Drawing.Point(248, 20);
			this.nudFileMB.Maximum = new decimal(new int[] {
				1024,
				0,
				0,
				0});
			this.nudFileMB.Minimum = new decimal(new int[] {
				1,
				0,
				0,
				0});
			this.nudFileMB.Name = "nudFileMB";
			this.nudFileMB.Size = new System.Drawing.Size(72, 19);
			this.nudFileMB.TabIndex = 3;
			this.nudFileMB.Value = new decimal(new int[] {
				1,
				0,
				0,
				0});
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(336, 24);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(80, 16);
			this.label10.TabIndex = 4;
			this.label10.Text = "Interval(sec)";
			// 
			// nudFileInterval
			// 
			this.nudFileInterval.Location = new System.Drawing.Point(416, 20);
			this.nudFileInterval.Maximum = new decimal(new int[] {
				3600,
				0,
				0,
				0});
			this.nudFileInterval.Minimum = new decimal(new int[] {
				1,
				0,
				0,
				0});
			this.nudFileInterval.Name = "nudFileInterval";
			this.nudFileInterval.Size = new System.Drawing.Size(56, 19);
			this.nudFileInterval.TabIndex = 5;
			this.nudFileInterval.Value = new decimal(new int[] {
				1,
				0,
				0,
				0});
			// 
			// cbFileStart
			// 
			this.cbFileStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbFileStart.Location = new System.Drawing.Point(456, 52);
			this.cbFileStart.Name = "cbFileStart";
			this.cbFileStart.Size = new System.Drawing.Size(72, 24);
			this.cbFileStart.TabIndex = 6;
			this.cbFileStart.Text = "Start";
			this.cbFileStart.Click += new System.EventHandler(this.cbFileStart_Click);
			// 
			// cbFileStop
			// 
			this.cbFileStop.Enabled = false;
			this.cbFileStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbFileStop.Location = new System.Drawing.Point(536, 52);
			this.cbFileStop.Name = "cbFileStop";
			this.cbFileStop.Size = new System.Drawing.Size(72, 24);
			this.cbFileStop.TabIndex = 7;
			this.cbFileStop.Text = "Stop";
			this.cbFileStop.Click += new System.EventHandler(this.cbFileStop_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 438);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.sbpHost,
				this.sbpMessage});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(640, 22);
			this.statusBar1.TabIndex = 1;
			// 
			// sbpHost
			// 
			this.sbpHost.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sbpHost.Text = "";
			// 
			// sbpMessage
			// 
			this.sbpMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpMessage.Text = "";
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(640, 460);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.statusBar1);
			this.Menu = this.mainMenu1;
			this.Name = "frmMain";
			this.Text = "Process Info Viewer";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.tabControl1.ResumeLayout(false);
			this.tabProcess.ResumeLayout(false);
			this.tabReserve.ResumeLayout(false);
			this.tabService.ResumeLayout(false);
			this.pnlReserve.ResumeLayout(false);
			this.pnlService.ResumeLayout(false);
			this.tabStress.ResumeLayout(false);
			this.grpIdle.ResumeLayout(false);
			this.grpMemStress.ResumeLayout(false);
			this.grpFileStress.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudIdleInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvReserve)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMemMB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMemInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudFileMB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudFileInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpHost)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpMessage)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Form Event
		/// <summary>
		/// フォームオープン時に設定を読み込み、一覧を作る
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// Columnの初期値(LoadSettingsの前に設定しておく)
			this.config.ProcColumnName = new string[] {
				"ID", "ProcessName", "PrivateMemorySize", "HandleCount", "ThreadCount",
				"PrivateMemorySizeDelta", "HandleCountDelta", "ThreadCountDelta" };
			// The order and visibility arrays are sized to the name list. The defaults are
			// identity order with every column visible, so with 8 names ProcColumnOrder becomes
			// {0,1,...,7}.
			this.config.ProcColumnOrder = new int[this.config.ProcColumnName.Length];
			this.config.ProcColumnVisible = new bool[this.config.ProcColumnName.Length];
			for (int i = 0; i < this.config.ProcColumnName.Length; i++)
			{
				this.config.ProcColumnOrder[i] = i;
				this.config.ProcColumnVisible[i] = true;
			}
			this.config.LoadSettings();
			this.TopMost = this.config.FormTopMost;

			// Selecting the first entry means SelectedItem is never null, so the enum casts in
			// cbIdleStart_Click and cbMemStart_Click succeed even if the user never opens the
			// combo box.
			this.cboIdleMethod.SelectedIndex = 0;
			this.cboMemMethod.SelectedIndex = 0;

			// 予約一覧(FindResvProcInfoByNameのため最初の一覧を適用しておく)
			this.reserveListDataTable = this.procListMng.MakeReserveListDataTable();
			// The grid edits this same DataTable. The table is read back into procListMng only
			// here and on Apply.
			this.dgvReserve.DataSource = this.reserveListDataTable;
			this.procListMng.MakeResvProcInfoListFromDataTable(this.reserveListDataTable);

			// The list is built once before auto refresh starts, so the first timer tick only
			// applies changes.
			this.makeProcList();
			this.makeServiceList();

			// 自動更新
			if (this.config.UpdateDispValue > 0)
			{
				// UpdateDispValue is used directly as the Timer interval in milliseconds. Zero or
				// a negative value leaves auto refresh off, and only the Refresh menu updates the
				// list.
				this.timer1.Interval = this.config.UpdateDispValue;
				this.timer1.Enabled = true;
			}
		}
		/// <summary>
		/// 終了時に設定を保存し、動作中のストレスとアイドル監視を止める
		/// </summary>
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The timer is stopped first so that no tick refreshes the list while shutdown is in
			// progress.
			this.timer1.Enabled = false;
			// The running version is stored so that SaveSettings writes it along with the other
			// settings.
			this.config.ProductVersion = Application.ProductVersion;
			this.config.SaveSettings();
			// ストレスのスレッドはフォアグラウンドなので止めておく
			if (this.cbMemStop.Enabled)
			{
				// Calling the Stop handler reuses its stop logic and button reset. It runs only
				// when Stop is enabled, which means that stress is currently running.
				this.cbMemStop_Click(this, EventArgs.Empty);
			}
			if (this.cbFileStop.Enabled)
			{
				this.cbFileStop_Click(this, EventArgs.Empty);
			}
			// 各プロセスのアイドル監視を止める
			this.procListMng.Reset();
		}
		#endregion

		#region Menu Event
		private void mnuChangeHost_Click(object sender, System.EventArgs e)
		{
			// The dialog is disposed whether the user confirms or cancels; only OK changes the
			// host.
			frmHostNameSelect dlg = new frmHostNameSelect();
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				this.changeHost(dlg.HostResult);
			}
			dlg.Dispose();
		}
		private void mnuColumnSetting_Click(object sender, System.EventArgs e)
		{
			frmColumnSetting dlg = new frmColumnSetting();
			// キャンセル時に設定を変えないよう複製を渡す
			dlg.ColumnName = this.config.ProcColumnName;
			// On OK the edited copies replace the config arrays, then the list is rebuilt and the
			// settings are saved at once.
			dlg.ColumnVisible = (bool[])this.config.ProcColumnVisible.Clone();
			dlg.ColumnOrder = (int[])this.config.ProcColumnOrder.Clone();
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				this.config.ProcColumnVisible = dlg.ColumnVisible;
				this.config.ProcColumnOrder = dlg.ColumnOrder;
				this.makeProcList();
				this.config.SaveSettings();
			}
			dlg.Dispose();
		}
		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			// Close raises frmMain_Closing, which does all of the shutdown work.
			this.Close();
		}
		private void mnuRefresh_Click(object sender, System.EventArgs e)
		{
			this.refreshProcList();
		}
		private void mnuDetail_Click(object sender, System.EventArgs e)
		{
			this.showProcInfoView();
		}
		private void mnuStartLogging_Click(object sender, System.EventArgs e)
		{
			clsProcInfo pi = this.getSelectedProcInfo();
			if (pi != null)
			{
				this.startLogging(pi);
			}
		}
		private void mnuStopLogging_Click(object sender, System.EventArgs e)
		{
			clsProcInfo pi = this.getSelectedProcInfo();
			if (pi != null)
			{
				// Only the flag is cleared; LogFilename is kept so the status message can name the
				// file.
				pi.LoggingStarted = false;
				this.sbpMessage.Text = string.Format("Logging stopped: {0}", pi.LogFilename);
			}
		}
		private void mnuVersion_Click(object sender, System.EventArgs e)
		{
			frmVersionDlg dlg = new frmVersionDlg();
			dlg.ShowDialog(this);
			dlg.Dispose();
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			this.refreshProcList();
		}
		private void lvwProcess_DoubleClick(object sender, System.EventArgs e)
		{
			this.showProcInfoView();
		}
		#endregion

		#region プロセス一覧
		/// <summary>
		/// 列を作り直して、今のプロセス一覧を表示する
		/// </summary>
		private void makeProcList()
		{
			// Both the columns and the rows are rebuilt, because a column change shifts the
			// meaning of every subitem index.
			this.lvwProcess.BeginUpdate();
			this.lvwProcess.Items.Clear();
			this.lvwProcess.Columns.Clear();
			// 左からi番目の列はProcColumnOrder[i]の列
			for (int i = 0; i < this.config.ProcColumnName.Length; i++)
			{
				// ProcColumnOrder[i] is an index into the name array. For example, order
				// {1,0,2,...} puts ProcessName left of ID. Hidden columns are skipped, so ListView
				// column indices stop matching name indices; this is why each header stores its
				// name in Tag.
				int nPos = this.config.ProcColumnOrder[i];
				if (this.config.ProcColumnVisible[nPos])
				{
					ColumnHeader ch = this.lvwProcess.Columns.Add(this.config.ProcColumnName[nPos], 80, HorizontalAlignment.Left);
					ch.Tag = this.config.ProcColumnName[nPos];
				}
			}
			Process[] procs = this.procListMng.CurrentList();
			if (procs != null)
			{
				foreach (Process proc in procs)
				{
					this.addProcItem(proc);
				}
			}
			this.lvwProcess.EndUpdate();
			// An empty HostName means the local machine and is displayed as "localhost".
			this.sbpHost.Text = (this.procListMng.HostName == "") ? "localhost" : this.procListMng.HostName;
		}
		/// <summary>
		/// 一覧を更新する(Inc/Dec/Modify/Emptyの通知で一覧が変わる)
		/// </summary>
		private void refreshProcList()
		{
			this.lvwProcess.BeginUpdate();
			// Refresh raises the notifications synchronously, so every row change happens inside
			// this update block.
			this.procListMng.Refresh();
			this.lvwProcess.EndUpdate();
		}
		/// <summary>
		/// 対象ホストを変えて一覧を読み直す
		/// </summary>
		private void changeHost(string hostName)
		{
			this.procListMng.HostName = hostName;
			// Reset clears the per-process state of the previous host, including idle monitoring,
			// before both lists are rebuilt for the new one.
			this.procListMng.Reset();
			this.makeProcList();
			this.makeServiceList();
		}
		private void addProcItem(Process proc)
		{
			ListViewItem item = new ListViewItem();
			// Without this, per-subitem ForeColor is ignored and the red highlight in setProcItem
			// would not show.
			item.UseItemStyleForSubItems = false;
			// A new item already has one subitem (its own text), so Count-1 more are added to make
			// SubItems[i] valid for every column.
			for (int i = 1; i < this.lvwProcess.Columns.Count; i++)
			{
				item.SubItems.Add("");
			}
			// 終了済などで値を読めないプロセスは表示しない
			if (this.setProcItem(item, proc))
			{
				// The PID string is the key used by RemoveByKey, Items[key] and
				// getSelectedProcInfo.
				item.Name = proc.Id.ToString();
				this.lvwProcess.Items.Add(item);
			}
		}
		/// <summary>
		/// 行の各列に値を設定し、変化した値を赤で表示する
		/// </summary>
		private bool setProcItem(ListViewItem item, Process proc)
		{
			// pi may be null. In that case the Delta columns stay blank and no cell is
			// highlighted.
			clsProcInfo pi = this.procListMng.GetProcInfoById(proc.Id);
			try
			{
				for (int i = 0; i < this.lvwProcess.Columns.Count; i++)
				{
					string text = "";
					bool changed = false;
					// The switch works on the column name stored in Tag, not on the index. A name
					// not listed here leaves the cell empty.
					switch ((string)this.lvwProcess.Columns[i].Tag)
					{
						case "ID":
							text = proc.Id.ToString();
							break;
						case "ProcessName":
							text = proc.ProcessName;
							break;
						case "PrivateMemorySize":
							text = proc.PrivateMemorySize.ToString();
							changed = (pi != null && pi.PrivateMemorySizeChanged);
							break;
						case "HandleCount":
							text = proc.HandleCount.ToString();
							changed = (pi != null && pi.HandleCountChanged);
							break;
						case "ThreadCount":
							text = proc.Threads.Count.ToString();
							changed = (pi != null && pi.ThreadCountChanged);
							break;
						case "PrivateMemorySizeDelta":
							// Delta columns show the values held in clsProcInfo rather than in
							// Process. Each raw column and its Delta column is highlighted by the
							// same Changed flag.
							text = (pi != null) ? pi.PrivateMemorySize.ToString() : "";
							changed = (pi != null && pi.PrivateMemorySizeChanged);
							break;
						case "HandleCountDelta":
							text = (pi != null) ? pi.HandleCount.ToString() : "";
							changed = (pi != null && pi.HandleCountChanged);
							break;
						case "ThreadCountDelta":
							text = (pi != null) ? pi.ThreadCount.ToString() : "";
							changed = (pi != null && pi.ThreadCountChanged);
							break;
					}
					item.SubItems[i].Text = text;
					// Cells that are no longer changed go back to the list's normal color, so red
					// marks only the latest change.
					item.SubItems[i].ForeColor = changed ? Color.Red : this.lvwProcess.ForeColor;
				}
			}
			catch (Exception ex)
			{
				// If any property read throws, the method returns false and addProcItem drops the
				// row. ModifyNotify ignores the result, so the row keeps whatever cells were set
				// before the throw.
				Console.WriteLine("{0}", ex);
				return false;
			}
			return true;
		}
		private void procListMng_IncNotify(Process proc)
		{
			// The row is added before the reservation check, so logging starts for a process that
			// is already shown.
			this.addProcItem(proc);
			// 予約プロセスならロギングを開始する
			clsResvProcInfo resv = this.procListMng.FindResvProcInfoByName(proc.ProcessName);
			clsProcInfo pi = this.procListMng.GetProcInfoById(proc.Id);
			if (resv != null && pi != null)
			{
				this.startLogging(pi);
				if (resv.ResvDeleteOnStarted)
				{
					// 後のApplyでも無効のままになるよう、一覧の行も外す
					resv.ResvEnabled = false;
					// Only the first enabled row with a matching name is unchecked. A null or
					// DBNull name becomes null through "as" and never matches.
					foreach (DataRow row in this.reserveListDataTable.Rows)
					{
						if ((bool)row["chkResvEnabled"] && (row["txResvProcName"] as string) == resv.ResvProcName)
						{
							row["chkResvEnabled"] = false;
							break;
						}
					}
				}
			}
		}
		private void procListMng_DecNotify(Process proc)
		{
			// If the process never got a row (setProcItem failed), no row has that key and nothing
			// is removed.
			this.lvwProcess.Items.RemoveByKey(proc.Id.ToString());
		}
		private void procListMng_ModifyNotify(Process proc)
		{
			// The indexer returns null when no row has this PID key.
			ListViewItem item = this.lvwProcess.Items[proc.Id.ToString()];
			if (item != null)
			{
				this.setProcItem(item, proc);
			}
		}
		private void procListMng_EmptyNotify()
		{
			// Only the rows are cleared; the columns built by makeProcList remain.
			this.lvwProcess.Items.Clear();
		}
		private clsProcInfo getSelectedProcInfo()
		{
			if (this.lvwProcess.SelectedItems.Count == 0)
			{
				return null;
			}
			// Passes the selected row's key, which is the PID as text.
			return this.procListMng.GetProcInfoById(this.lvwProcess.SelectedItems[0].Name);
		}
		#endregion

		#region 詳細・ロギング・アイドル
		/// <summary>
		/// 選択したプロセスの詳細フォームを開く(開いていればアクティブにする)
		/// </summary>
		private void showProcInfoView()
		{
			clsProcInfo pi = this.getSelectedProcInfo();
			if (pi == null)
			{
				return;
			}
			// Each process has at most one detail form. Its reference lives on clsProcInfo and is
			// cleared by procInfoView_OnClose.
			if (pi.ProcInfoView != null)
			{
				pi.ProcInfoView.Activate();
				return;
			}
			frmProcInfoView view = new frmProcInfoView();
			view.procInfo = pi;
			view.OnClose += new frmProcInfoView.OnCloseDelegate(this.procInfoView_OnClose);
			pi.ProcInfoView = view;
			view.Show(this);
		}
		private void procInfoView_OnClose(clsProcInfo procInfo)
		{
			// Clearing the reference lets the next Detail request open a new form instead of
			// activating a closed one.
			procInfo.ProcInfoView = null;
		}
		/// <summary>
		/// ログファイル名を決めてロギングを開始する
		/// </summary>
		private void startLogging(clsProcInfo pi)
		{
			string name = this.config.LogFilename;
			// With CreateByPID set, or no configured name, each process gets its own file: PID
			// 1234 gives "1234.log" under LogSavePath. Otherwise every process logs to the same
			// configured name.
			if (this.config.CreateByPID || name == "")
			{
				name = pi.ProcID.ToString() + ".log";
			}
			pi.LogFilename = Path.Combine(this.config.LogSavePath, name);
			pi.LoggingStarted = true;
			this.sbpMessage.Text = string.Format("Logging: {0}", pi.LogFilename);
		}
		private void cbIdleStart_Click(object sender, System.EventArgs e)
		{
			clsProcInfo pi = this.getSelectedProcInfo();
			if (pi == null)
			{
				return;
			}
			// The current Idle panel settings are copied onto this process before idleCheckStart.
			// The interval is in milliseconds, up to 86,400,000 (one day).
			pi.ProcExecuteMethod = (ProcExecuteMethod)this.cboIdleMethod.SelectedItem;
			pi.ProcExecuteFilename = this.txIdleFilename.Text;
			pi.ProcExecuteArgements = this.txIdleArguments.Text;
			pi.IdleInterval = (int)this.nudIdleInterval.Value;
			pi.ProcExecuteRepeat = this.chkIdleRepeat.Checked;
			pi.idleCheckStart();
			this.sbpMessage.Text = string.Format("Idle check started: [{0}]", pi.ProcID);
		}
		private void cbIdleStop_Click(object sender, System.EventArgs e)
		{
			clsProcInfo pi = this.getSelectedProcInfo();
			if (pi != null)
			{
				pi.idleCheckStop();
				this.sbpMessage.Text = string.Format("Idle check stopped: [{0}]", pi.ProcID);
			}
		}
		#endregion

		#region 予約
		private void cbResvApply_Click(object sender, System.EventArgs e)
		{
			// EndEdit commits a pending cell edit into the DataTable; without it the value being
			// edited would be missed by the rebuild.
			this.dgvReserve.EndEdit();
			this.procListMng.MakeResvProcInfoListFromDataTable(this.reserveListDataTable);
		}
		#endregion

		#region サービス
		/// <summary>
		/// 対象ホストのサービス一覧を表示する
		/// </summary>
		private void makeServiceList()
		{
			this.lvwService.Items.Clear();
			// A null result leaves the service list empty, for example on a host whose services
			// cannot be listed.
			ServiceController[] scAry = clsSvcRunCtl.GetServiceControllerList(this.procListMng.HostName);
			if (scAry == null)
			{
				return;
			}
			foreach (ServiceController sc in scAry)
			{
				ListViewItem item = new ListViewItem(sc.DisplayName);
				// The display name is the row key that svcRunCtl_OnStatusNotify uses to find the
				// row; Tag keeps the controller for runService.
				item.Name = sc.DisplayName;
				item.SubItems.Add(sc.Status.ToString());
				item.Tag = sc;
				this.lvwService.Items.Add(item);
			}
		}
		private void cbSvcRefresh_Click(object sender, System.EventArgs e)
		{
			this.makeServiceList();
		}
		private void cbSvcStart_Click(object sender, System.EventArgs e)
		{
			this.runService(ServiceControllerStatus.Running, "started");
		}
		private void cbSvcStop_Click(object sender, System.EventArgs e)
		{
			this.runService(ServiceControllerStatus.Stopped, "stopped");
		}
		private void runService(ServiceControllerStatus toStatus, string verb)
		{
			if (this.lvwService.SelectedItems.Count == 0)
			{
				return;
			}
			ServiceController sc = (ServiceController)this.lvwService.SelectedItems[0].Tag;
			// Each click creates a new controller. When Run returns false the status bar says the
			// change isn't possible; otherwise progress arrives through OnStatusNotify.
			clsSvcRunCtl svcRunCtl = new clsSvcRunCtl();
			svcRunCtl.OnStatusNotify += new clsSvcRunCtl.OnStatusNotifyDelegate(this.svcRunCtl_OnStatusNotify);
			if (!svcRunCtl.Run(sc, toStatus))
			{
				this.sbpMessage.Text = string.Format("{0} can't be {1} now.", sc.DisplayName, verb);
			}
		}
		/// <summary>
		/// 監視スレッドから呼ばれるので、一覧の更新はフォームのスレッドで行う
		/// </summary>
		private void svcRunCtl_OnStatusNotify(ServiceController scNow)
		{
			// BeginInvoke needs a window handle. Without one, as after the form is closed, the
			// notification is dropped.
			if (!this.IsHandleCreated)
			{
				return;
			}
			this.BeginInvoke(new MethodInvoker(delegate
			{
				ListViewItem item = this.lvwService.Items[scNow.DisplayName];
				if (item != null)
				{
					// Subitem 1 is the Status column added in InitializeComponent.
					item.SubItems[1].Text = scNow.Status.ToString();
				}
			}));
		}
		#endregion

		#region ストレス
		private void cbMemStart_Click(object sender, System.EventArgs e)
		{
			this.memStress.StressMethod = StressMethod.MemoryStress;
			this.memStress.MemoryStressMethod = (MemoryStressMethod)this.cboMemMethod.SelectedItem;
			// Megabytes and seconds go straight from the controls, limited to 1–1024 MB and 1–3600
			// s.
			this.memStress.AllocMemMB = (double)this.nudMemMB.Value;
			this.memStress.Interval = (int)this.nudMemInterval.Value;
			this.memStress.Start();
			// Toggling the buttons is what marks this stress as running; frmMain_Closing reads
			// cbMemStop.Enabled.
			this.cbMemStart.Enabled = false;
			this.cbMemStop.Enabled = true;
		}
		private void cbMemStop_Click(object sender, System.EventArgs e)
		{
			this.memStress.Stop();
			this.cbMemStart.Enabled = true;
			this.cbMemStop.Enabled = false;
		}
		private void cbFileStart_Click(object sender, System.EventArgs e)
		{
			this.fileStress.StressMethod = StressMethod.FileStress;
			this.fileStress.Filename = this.txFileName.Text;
			this.fileStress.AllocFileMB = (double)this.nudFileMB.Value;
			this.fileStress.Interval = (int)this.nudFileInterval.Value;
			this.fileStress.Start();
			this.cbFileStart.Enabled = false;
			this.cbFileStop.Enabled = true;
		}
		private void cbFileStop_Click(object sender, System.EventArgs e)
		{
			this.fileStress.Stop();
			this.cbFileStart.Enabled = true;
			this.cbFileStop.Enabled = false;
		}
		private void stress_OnStartedNotify(StressMethod stressMethod)
		{
			this.showStressState(stressMethod, "started");
		}
		private void stress_OnBusy(StressMethod stressMethod)
		{
			this.showStressState(stressMethod, "busy");
		}
		private void stress_OnIdle(StressMethod stressMethod)
		{
			this.showStressState(stressMethod, "idle");
		}
		/// <summary>
		/// タイマのスレッドから呼ばれるので、表示はフォームのスレッドで行う
		/// </summary>
		private void showStressState(StressMethod stressMethod, string state)
		{
			if (!this.IsHandleCreated)
			{
				return;
			}
			this.BeginInvoke(new MethodInvoker(delegate
			{
				// The enum value is formatted by name, for example "MemoryStress: busy".
				this.sbpMessage.Text = string.Format("{0}: {1}", stressMethod, state);
			}));
		}
		#endregion
	}
}
