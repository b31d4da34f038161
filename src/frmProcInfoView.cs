/*
 * Shows one process's details in a tabbed window: process, thread and module text read from
 * System.Diagnostics.Process, plus fixed glossary pages. The caller must set procInfo before the
 * form loads. The Load handler titles the window, fills the process and thread tabs through
 * refreshInfos, builds the module tab and its file combo once, and writes the glossaries. Refresh
 * re-reads only the process and thread tabs, and memory figures show their change since the first
 * Process read, which is kept in piFirst. Closing the window raises OnClose with procInfo.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ServiceProcess;


namespace ProcessViewWinApp
{
	public class frmProcInfoView : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button cbClose;
		private System.Windows.Forms.TextBox txProcInfo;
		private System.Windows.Forms.TextBox txModuleInfo;
		private System.Windows.Forms.Button cbRefresh;
		private System.Windows.Forms.TextBox txThreadInfo;
		private System.Windows.Forms.TextBox txTermsProcess;
		private System.Windows.Forms.TabControl tabControl2;
		private System.Windows.Forms.TextBox txTermsModule;
		private System.Windows.Forms.TextBox txTermsThread;
		private System.Windows.Forms.TabPage tabProcessInfo;
		private System.Windows.Forms.TabPage tabModuleInfo;
		private System.Windows.Forms.TabPage tabTerms;
		private System.Windows.Forms.TabPage tabThreadInfo;
		private System.Windows.Forms.TabPage tabTerms1;
		private System.Windows.Forms.TabPage tabTerms3;
		private System.Windows.Forms.TabPage tabTerms2;
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.ComboBox cboModuleList;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Must be assigned before the form is shown: the Load handler and refreshInfos dereference
		/// it without a null check.
		/// </summary>
		public clsProcInfo procInfo = null;

		//
		//閉じるイベントの通知　ここから
		//
		public delegate void OnCloseDelegate(clsProcInfo procInfo);
		/// <summary>
		/// Backing delegate for OnClose; it stays null until a handler is added.
		/// </summary>
		private OnCloseDelegate eventDelegate_OnClose = null;
		public event OnCloseDelegate OnClose{
		// Synchronized on instance accessors locks on this form, so concurrent add and remove
		// calls run one at a time.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add{eventDelegate_OnClose += value;}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove{eventDelegate_OnClose -= value;}}
		//
		//閉じるイベントの通知　ここまで
		//
		private Process piFirst = null;
	
		public frmProcInfoView()
		{
			InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Lays out panel1 docked at the bottom with Refresh and Close, and panel2 filling the rest
		/// with tabControl1; the Terms tab nests tabControl2 with three glossary pages. It also
		/// wires the Load, Closed, combo and button handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabProcessInfo = new System.Windows.Forms.TabPage();
			this.txProcInfo = new System.Windows.Forms.TextBox();
			this.tabThreadInfo = new System.Windows.Forms.TabPage();
			this.txThreadInfo = new System.Windows.Forms.TextBox();
			this.tabModuleInfo = new System.Windows.Forms.TabPage();
			this.cboModuleList = new System.Windows.Forms.ComboBox();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.txModuleInfo = new System.Windows.Forms.TextBox();
			this.tabTerms = new System.Windows.Forms.TabPage();
			this.tabControl2 = new System.Windows.Forms.TabControl();
			this.tabTerms1 = new System.Windows.Forms.TabPage();
			this.txTermsProcess = new System.Windows.Forms.TextBox();
			this.tabTerms2 = new System.Windows.Forms.TabPage();
			this.txTermsThread = new System.Windows.Forms.TextBox();
			this.tabTerms3 = new System.Windows.Forms.TabPage();
			this.txTermsModule = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.cbRefresh = new System.Windows.Forms.Button();
			this.cbClose = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tabControl1.SuspendLayout();
			this.tabProcessInfo.SuspendLayout();
			this.tabThreadInfo.SuspendLayout();
			this.tabModuleInfo.SuspendLayout();
			this.tabTerms.SuspendLayout();
			this.tabControl2.SuspendLayout();
			this.tabTerms1.SuspendLayout();
			this.tabTerms2.SuspendLayout();
			this.tabTerms3.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tabProcessInfo);
			this.tabControl1.Controls.Add(this.tabThreadInfo);
			this.tabControl1.Controls.Add(this.tabModuleInfo);
			this.tabControl1.Controls.Add(this.tabTerms);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(384, 312);
			this.tabControl1.TabIndex = 0;
			// 
			// tabProcessInfo
			// 
			this.tabProcessInfo.Controls.Add(this.txProcInfo);
			this.tabProcessInfo.Location = new System.Drawing.Point(4, 21);
			this.tabProcessInfo.Name = "tabProcessInfo";
			this.tabProcessInfo.Size = new System.Drawing.Size(376, 287);
			this.tabProcessInfo.TabIndex = 0;
			this.tabProcessInfo.Text = "ProcessInfo";
			// 
			// txProcInfo
			// 
			this.txProcInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txProcInfo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txProcInfo.Location = new System.Drawing.Point(8, 8);
			this.txProcInfo.Multiline = true;
			this.txProcInfo.Name = "txProcInfo";
			this.txProcInfo.ReadOnly = true;
			this.txProcInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txProcInfo.Size = new System.Drawing.Size(360, 272);
			this.txProcInfo.TabIndex = 0;
			this.txProcInfo.Text = "";
			// 
			// tabThreadInfo
			// 
			this.tabThreadInfo.Controls.Add(this.txThreadInfo);
			this.tabThreadInfo.Location = new System.Drawing.Point(4, 21);
			this.tabThreadInfo.Name = "tabThreadInfo";
			this.tabThreadInfo.Size = new System.Drawing.Size(376, 287);
			this.tabThreadInfo.TabIndex = 3;
			this.tabThreadInfo.Text = "ThreadInfo";
			// 
			// txThreadInfo
			// 
			this.txThreadInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txThreadInfo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txThreadInfo.Location = new System.Drawing.Point(8, 8);
			this.txThreadInfo.Multiline = true;
			this.txThreadInfo.Name = "txThreadInfo";
			this.txThreadInfo.ReadOnly = true;
			this.txThreadInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txThreadInfo.Size = new System.Drawing.Size(360, 272);
			this.txThreadInfo.TabIndex = 1;
			this.txThreadInfo.Text = "";
			// 
			// tabModuleInfo
			// 
			this.tabModuleInfo.Controls.Add(this.cboModuleList);
			this.tabModuleInfo.Controls.Add(this.picIcon);
			this.tabModuleInfo.Controls.Add(this.txModuleInfo);
			this.tabModuleInfo.Location = new System.Drawing.Point(4, 21);
			this.tabModuleInfo.Name = "tabModuleInfo";
			this.tabModuleInfo.Size = new System.Drawing.Size(376, 287);
			this.tabModuleInfo.TabIndex = 1;
			this.tabModuleInfo.Text = "ModuleInfo";
			// 
			// cboModuleList
			// 
			this.cboModuleList.Location = new System.Drawing.Point(32, 8);
			this.cboModuleList.Name = "cboModuleList";
			this.cboModuleList.Size = new System.Drawing.Size(336, 20);
			this.cboModuleList.TabIndex = 3;
			this.cboModuleList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cboModuleList_KeyPress);
			this.cboModuleList.SelectedIndexChanged += new System.EventHandler(this.cboModuleList_SelectedIndexChanged);
			// 
			// picIcon
			// 
			this.picIcon.Location = new System.Drawing.Point(8, 8);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(16, 16);
			this.picIcon.TabIndex = 2;
			this.picIcon.TabStop = false;
			// 
			// txModuleInfo
			// 
			this.txModuleInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txModuleInfo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txModuleInfo.Location = new System.Drawing.Point(8, 32);
			this.txModuleInfo.Multiline = true;
			this.txModuleInfo.Name = "txModuleInfo";
			this.txModuleInfo.ReadOnly = true;
			this.txModuleInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txModuleInfo.Size = new System.Drawing.Size(360, 248);
			this.txModuleInfo.TabIndex = 1;
			this.txModuleInfo.Text = "";
			// 
			// tabTerms
			// 
			this.tabTerms.Controls.Add(this.tabControl2);
			this.tabTerms.Location = new System.Drawing.Point(4, 21);
			this.tabTerms.Name = "tabTerms";
			this.tabTerms.Size = new System.Drawing.Size(376, 287);
			this.tabTerms.TabIndex = 2;
			this.tabTerms.Text = "Terms[用語説明]";
			// 
			// tabControl2
			// 
			this.tabControl2.Controls.Add(this.tabTerms1);
			this.tabControl2.Controls.Add(this.tabTerms2);
			this.tabControl2.Controls.Add(this.tabTerms3);
			this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl2.Location = new System.Drawing.Point(0, 0);
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.SelectedIndex = 0;
			this.tabControl2.Size = new System.Drawing.Size(376, 287);
			this.tabControl2.TabIndex = 2;
			// 
			// tabTerms1
			// 
			this.tabTerms1.Controls.Add(this.txTermsProcess);
			this.tabTerms1.Location = new System.Drawing.Point(4, 21);
			this.tabTerms1.Name = "tabTerms1";
			this.tabTerms1.Size = new System.Drawing.Size(368, 262);
			this.tabTerms1.TabIndex = 0;
			this.tabTerms1.Text = "ProcessInfo";
			// 
			// txTermsProcess
			// 
			this.txTermsProcess.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txTermsProcess.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txTermsProcess.Location = new System.Drawing.Point(8, 8);
			this.txTermsProcess.Multiline = true;
			this.txTermsProcess.Name = "txTermsProcess";
			this.txTermsProcess.ReadOnly = true;
			this.txTermsProcess.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txTermsProcess.Size = new System.Drawing.Size(352, 248);
			this.txTermsProcess.TabIndex = 1;
			this.txTermsProcess.Text = "";
			// 
			// tabTerms2
			// 
			this.tabTerms2.Controls.Add(this.txTermsThread);
			this.tabTerms2.Location = new System.Drawing.Point(4, 21);
			this.tabTerms2.Name = "tabTerms2";
			this.tabTerms2.Size = new System.Drawing.Size(368, 262);
			this.tabTerms2.TabIndex = 2;
			this.tabTerms2.Text = "ThreadInfo";
			// 
			// txTermsThread
			// 
			this.txTermsThread.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txTermsThread.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txTermsThread.Location = new System.Drawing.Point(8, 8);
			this.txTermsThread.Multiline = true;
			this.txTermsThread.Name = "txTermsThread";
			this.txTermsThread.ReadOnly = true;
			this.txTermsThread.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txTermsThread.Size = new System.Drawing.Size(352, 248);
			this.txTermsThread.TabIndex = 3;
			this.txTermsThread.Text = "";
			// 
			// tabTerms3
			// 
			this.tabTerms3.Controls.Add(this.txTermsModule);
			this.tabTerms3.Location = new System.Drawing.Point(4, 21);
			this.tabTerms3.Name = "tabTerms3";
			this.tabTerms3.Size = new System.Drawing.Size(368, 262);
			this.tabTerms3.TabIndex = 1;
			this.tabTerms3.Text = "ModuleInfo";
			// 
			// txTermsModule
			// 
			this.txTermsModule.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txTermsModule.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txTermsModule.Location = new System.Drawing.Point(8, 8);
			this.txTermsModule.Multiline = true;
			this.txTermsModule.Name = "txTermsModule";
			this.txTermsModule.ReadOnly = true;
			this.txTermsModule.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txTermsModule.Size = new System.Drawing.Size(352, 248);
			this.txTermsModule.TabIndex = 2;
			this.txTermsModule.Text = "";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cbRefresh);
			this.panel1.Controls.Add(this.cbClose);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 325);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(400, 40);
			this.panel1.TabIndex = 1;
			// 
			// cbRefresh
			// 
			this.cbRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbRefresh.Location = new System.Drawing.Point(16, 8);
			this.cbRefresh.Name = "cbRefresh";
			this.cbRefresh.TabIndex = 1;
			this.cbRefresh.Text = "Refresh";
			this.cbRefresh.Click += new System.EventHandler(this.cbRefresh_Click);
			// 
			// cbClose
			// 
			this.cbClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cbClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbClose.Location = new System.Drawing.Point(312, 8);
			this.cbClose.Name = "cbClose";
			this.cbClose.TabIndex = 0;
			this.cbClose.Text = "Close";
			this.cbClose.Click += new System.EventHandler(this.cbClose_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.tabControl1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(400, 325);
			this.panel2.TabIndex = 2;
			// 
			// frmProcInfoView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(400, 365);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "frmProcInfoView";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "frmProcInfoView";
			this.Load += new System.EventHandler(this.frmProcInfoView_Load);
			this.Closed += new System.EventHandler(this.frmProcInfoView_Closed);
			this.tabControl1.ResumeLayout(false);
			this.tabProcessInfo.ResumeLayout(false);
			this.tabThreadInfo.ResumeLayout(false);
			this.tabModuleInfo.ResumeLayout(false);
			this.tabTerms.ResumeLayout(false);
			this.tabControl2.ResumeLayout(false);
			this.tabTerms1.ResumeLayout(false);
			this.tabTerms2.ResumeLayout(false);
			this.tabTerms3.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Form Event
		private void frmProcInfoView_Load(object sender, System.EventArgs e)
		{
			// An empty or "." host counts as local; for ProcID 1234 the title becomes "Process
			// Information[1234.localhost]", and with host "srv" it becomes "Process
			// Information[1234.srv]".
			if(procInfo.HostName == "" || procInfo.HostName == ".")
			{
				this.Text = string.Format("Process Information[{0}.localhost]",procInfo.ProcID);
			}
			else
			{
				this.Text = string.Format("Process Information[{0}.{1}]",procInfo.ProcID,procInfo.HostName);
			}
			//
			//情報更新
			//
			this.refreshInfos();

			//
			//解説文生成
			//
			Process pi = procInfo.GetProcessOnSelectedHost();
			// Module text is built only here, so Refresh never updates the module tab or the
			// combo; if the process is already gone, the tab stays empty.
			if(pi != null)
			{
				// Besides returning text, this refills cboModuleList and selects index 0, which
				// loads the first module's icon.
				this.txModuleInfo.Text = this.makeModuleInfoString(pi);
				// Disposed as soon as the module text is built; nothing else in this form keeps
				// this instance.
				pi.Dispose();
			}
			// The glossary pages are fixed text and are written once per load.
			this.txTermsProcess.Text = this.makeTermsProcessString();
			this.txTermsModule.Text = this.makeTermsModuleString();
			this.txTermsThread.Text = this.makeTermsThreadString();
		}
		private void frmProcInfoView_Closed(object sender, System.EventArgs e)
		{
			// With no subscribers the delegate is null, so it is only invoked when someone has
			// subscribed.
			if(this.eventDelegate_OnClose != null)
			{
				// Hands back procInfo so the subscriber can tell which process view closed.
				this.eventDelegate_OnClose(this.procInfo);
			}
		}

		//
		//モジュールリストから選択時のイベント
		//
		private void cboModuleList_SelectedIndexChanged(object sender, System.EventArgs e)
		{			
			//アイコンとりあえず消す
			if(this.picIcon.Image != null)
			{
				// Frees the previous bitmap before replacing it, so repeated selections do not
				// build up unreleased images.
				this.picIcon.Image.Dispose();
				this.picIcon.Image = null;
			}
			// The combo text is the selected module's full file path, as added in
			// makeModuleInfoString.
			Icon icon = this.getModuleIcon(this.cboModuleList.Text);
			if(icon != null)
			{
				// ToBitmap makes a separate image first, so the icon handle can be destroyed
				// straight after.
				this.picIcon.Image = icon.ToBitmap();
				// Icon.FromHandle does not take ownership of the handle SHGetFileInfo returned, so
				// it is released here explicitly.
				Win32.DestroyIcon(icon.Handle);
			}
		}
		//
		//モジュールリストのキー入力イベント
		//
		private void cboModuleList_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Swallows every keystroke so the combo can only be changed by choosing from the list,
			// never by typing a path.
			e.Handled = true;
		}
		//
		//Refresh
		//
		private void cbRefresh_Click(object sender, System.EventArgs e)
		{
			// Re-reads the process and thread tabs only; the module tab keeps its first contents.
			this.refreshInfos();
		}
		//
		//Close
		//
		private void cbClose_Click(object sender, System.EventArgs e)
		{
			// Closing raises Closed, which in turn fires OnClose.
			this.Close();
		}
		#endregion
		#region 情報更新
		//
		//情報更新
		//
		private void refreshInfos()
		{
			// A null result means the process is no longer found on the host, so the exit notice
			// replaces the process text and the other two tabs are cleared.
			Process pi = procInfo.GetProcessOnSelectedHost();
			if(pi == null)
			{
				this.txProcInfo.Text = "[終了しました。]";
				this.txModuleInfo.Text = "";
				this.txThreadInfo.Text = "";
				return;
			}

			//(1)初回
			if(this.piFirst == null)
			{
				// The first successful read becomes the baseline for every later memory delta, so
				// it is kept and not disposed.
				this.piFirst = pi;
			}

			//
			//プロセス情報
			//
			this.txProcInfo.Text = this.makeProcInfoString(pi);

			//
			//スレッド情報
			//
			this.txThreadInfo.Text = this.makeTreadInfoString(pi);
			// Later reads are disposed once their text is built; the baseline instance is skipped
			// because it must stay usable.
			if(pi != this.piFirst)
			{
				pi.Dispose();
			}
			
		}
		//
		//Process情報
		//pi:Process
		//
		private string makeProcInfoString(Process pi)
		{
			// Each memory line is "value(delta)", where delta is the current value minus
			// piFirst's. For example, PrivateMemorySize 5000000 against a first reading of 4800000
			// gives "PrivateMemorySize:5000000(200000)". On the first call pi is piFirst, so every
			// delta is 0.
			string info = "";
			//
			//BasicInfo
			//
			info += ">>BasicInfo";
			info+= "\r\n";
			info += string.Format("ProcessName:{0}", pi.ProcessName);
			info += "\r\n";
			// StartTime is read only for a local process; remote ones show "--".
			info += string.Format("StartTime:{0}", isLocal(pi) ? pi.StartTime.ToString() : "--");
			info += "\r\n";
			// Exit data only exists after the process ends, so it needs both a local process and
			// HasExited.
			if(isLocal(pi) && pi.HasExited)
			{
				info += string.Format("ExitTime:{0}", pi.ExitTime);
			}
			else
			{
				info += string.Format("ExitTime:--");
			}
			info += "\r\n";
			if(isLocal(pi) && pi.HasExited)
			{
				info += string.Format("ExitCode:{0}", pi.ExitCode);
			}
			else
			{
				info += string.Format("ExitCode:--");
			}
			info += "\r\n";
			if(isLocal(pi))
			{
				// Handle is read only for a local process; remote ones show "--".
				info += string.Format("Handle:{0}", pi.Handle);
			}
			else
			{
				info += string.Format("Handle:--");
			}
			info += "\r\n";
			info += string.Format("MachineName:{0}", pi.MachineName);
			info += "\r\n";
			info += "\r\n";

			//
			//Priority
			//
			info += ">>Priority";
			info+= "\r\n";
			// BasePriority is printed for remote processes as well, unlike the two fields below.
			info += string.Format("BasePriority:{0}", pi.BasePriority);
			info += "\r\n";
			if(isLocal(pi))
			{
				info += string.Format("PriorityClass:{0}", pi.PriorityClass);
			}
			else
			{
				info += string.Format("PriorityClass:--");
			}
			info += "\r\n";
			if(isLocal(pi))
			{
				info += string.Format("PriorityBoostEnabled:{0}", pi.PriorityBoostEnabled);
			}
			else
			{
				info += string.Format("PriorityBoostEnabled:--");
			}
			info += "\r\n";
			info += "\r\n";

			//
			//MainWindow
			//
			if(isLocal(pi))
			{
				info += ">>MainWindow";
				info+= "\r\n";
				info += string.Format("MainWindowHandle:{0}", pi.MainWindowHandle);
				info += "\r\n";
				info += string.Format("MainWindowTitle:{0}", pi.MainWindowTitle);
				info += "\r\n";
				info += "\r\n";
			}

			//
			//SystemMemorySize
			//
			info += string.Format(">>SystemMemorySize");
			info+= "\r\n";
			info += string.Format("NonpagedSystemMemorySize:{0}({1})", pi.NonpagedSystemMemorySize, pi.NonpagedSystemMemorySize-this.piFirst.NonpagedSystemMemorySize);
			info += "\r\n";
			info += string.Format("PagedSystemMemorySize:{0}({1})", pi.PagedSystemMemorySize,pi.PagedSystemMemorySize-this.piFirst.PagedSystemMemorySize);
			info += "\r\n";
			info += "\r\n";

			//
			//PeakMemorySize
			//
			info += string.Format(">>PeakMemorySize");
			info+= "\r\n";
			info += string.Format("PeakPagedMemorySize:{0}({1})", pi.PeakPagedMemorySize, pi.PeakPagedMemorySize-this.piFirst.PeakPagedMemorySize);
			info += "\r\n";
			info += string.Format("PeakVirtualMemorySize:{0}({1})",pi.PeakVirtualMemorySize, pi.PeakVirtualMemorySize-this.piFirst.PeakVirtualMemorySize);
			info += "\r\n";
			info += string.Format("PagedMemorySize:{0}({1})", pi.PagedMemorySize, pi.PagedMemorySize-this.piFirst.PagedMemorySize);
			info += "\r\n";
			info += string.Format("PrivateMemorySize:{0}({1})", pi.PrivateMemorySize, pi.PrivateMemorySize-this.piFirst.PrivateMemorySize);
			info += "\r\n";

			return info;
		}
		//
		//このマシンのプロセスか("."、Monoではnull)
		//
		private bool isLocal(Process pi)
		{
			// Any other machine name counts as remote, including the local computer's real host
			// name.
			return pi.MachineName == "." || pi.MachineName == null;
		}
		//
		//Thread情報
		//pi=Process
		//
		private string makeTreadInfoString(Process pi)
		{
			string info = "";
			// Threads.Count includes any null entries that the loop skips, so this total can be
			// higher than the last numbered thread.
			info += string.Format(">>Threads=[{0}]",pi.Threads.Count);
			info += "\r\n";

			int cnt = 0;
			foreach (ProcessThread pt in pi.Threads)
			{
				// Mono lists each thread as a null entry
				if(pt == null)
				{
					continue;
				}
				// The numbering is 1-based and counts only non-null threads: the first real thread
				// is labelled [1].
				cnt++;
				//
				//BasicInfo
				//
				info += string.Format(">>[{0}]BasicInfo", cnt);
				info += "\r\n";
				info += string.Format("Id:{0}", pt.Id);
				info += "\r\n";
				info += string.Format("StartAddress:{0}", pt.StartAddress);
				info += "\r\n";
				info += string.Format("StartTime:{0}", isLocal(pi) ? pt.StartTime.ToString() : "--");
				info += "\r\n";
				info += string.Format("ThreadState:{0}", pt.ThreadState);
				info += "\r\n";
				// ThreadState here is System.Diagnostics.ThreadState, since System.Threading is
				// not imported; WaitReason is read only in the Wait state.
				if(pt.ThreadState == ThreadState.Wait)
				{
					info += string.Format("WaitReason:{0}", pt.WaitReason);
				}
				else
				{
					info += string.Format("WaitReason:--");
				}
				info += "\r\n";

				//
				//Priority
				//
				info += string.Format(">>[{0}]Priority", cnt);
				info += "\r\n";
				info += string.Format("BasePriority:{0}", pt.BasePriority);
				info += "\r\n";
				info += string.Format("CurrentPriority:{0}", pt.CurrentPriority);
				info += "\r\n";
				// PriorityLevel, PriorityBoostEnabled and the three processor times below are read
				// only for a local process.
				if(isLocal(pi))
				{
					info += string.Format("PriorityLevel:{0}", pt.PriorityLevel);
				}
				else
				{
					info += string.Format("PriorityLevel:--");
				}
				info += "\r\n";
				if(isLocal(pi))
				{
					info += string.Format("PriorityBoostEnabled:{0}", pt.PriorityBoostEnabled);
				}
				else
				{
					info += string.Format("PriorityBoostEnabled:--");
				}
				info += "\r\n";

				//
				//ProcessorTime
				//
				info += string.Format(">>[{0}]ProcessorTime", cnt);
				info += "\r\n";
				info += string.Format("PrivilegedProcessorTime:{0}", isLocal(pi) ? pt.PrivilegedProcessorTime.ToString() : "--");
				info += "\r\n";
				info += string.Format("TotalProcessorTime:{0}", isLocal(pi) ? pt.TotalProcessorTime.ToString() : "--");
				info += "\r\n";
				info += string.Format("UserProcessorTime:{0}", isLocal(pi) ? pt.UserProcessorTime.ToString() : "--");
				info += "\r\n";

				info += "\r\n";
			}

			return info;
		}
		//
		//Module情報
		//pi=Process
		//
		private string makeModuleInfoString(Process pi)
		{
			// For a remote process this returns an empty string and leaves the combo and icon
			// untouched.
			string info = "";
			if(isLocal(pi))
			{
				//
				//メインモジュール
				//
				info += ">>MainModule";
				info+= "\r\n";
				info += string.Format("ModuleName:{0}", pi.MainModule.ModuleName);
				info += "\r\n";
				info += string.Format("BaseAddress:{0}", pi.MainModule.BaseAddress);
				info += "\r\n";
				info += string.Format("EntryPointAddress:{0}", pi.MainModule.EntryPointAddress);
				info += "\r\n";
				info += string.Format("{0}", pi.MainModule.FileVersionInfo.ToString());
				info += "\r\n";
				info += "\r\n";

				//
				//	各モジュール
				//
				info += ">>SubModule";
				info+= "\r\n";
				// Modules is not filtered against MainModule, so the main module's details can
				// appear in both sections.
				foreach (ProcessModule pm in pi.Modules)
				{
					info += string.Format("ModuleName:{0}", pm.ModuleName);
					info += "\r\n";
					info += string.Format("BaseAddress:{0}", pm.BaseAddress);
					info += "\r\n";
					info += string.Format("EntryPointAddress:{0}", pm.EntryPointAddress);
					info += "\r\n";
					info += string.Format("{0}", pm.FileVersionInfo.ToString());
					info += "\r\n";
				}

				// The combo is rebuilt with the main module's path at index 0, followed by every
				// entry in Modules.
				this.cboModuleList.Items.Clear();
				this.cboModuleList.Items.Add(pi.MainModule.FileName);
				foreach (ProcessModule pm in pi.Modules)
				{
					this.cboModuleList.Items.Add(pm.FileName);
				}
				// Setting the index fires SelectedIndexChanged, which loads the icon for the main
				// module.
				this.cboModuleList.SelectedIndex = 0;
			}
			return info;
		}

		//
		//用語説明（プロセス）生成
		//
		private string makeTermsProcessString()
		{
			// Fixed Japanese glossary with the same section order as makeProcInfoString; each term
			// is followed by a tab-indented description line.
			string text;
			text = "";
			text += ">>BasicInfo";
			text += "\r\n";
			text += "ProcessName";
			text += "\r\n";
			text += "\tプロセスの名前。";
			text += "\r\n";
			text += "StartTime";
			text += "\r\n";
			text += "\t関連付けられたプロセスが起動された時刻。";
			text += "\r\n";
			text += "ExitTime";
			text += "\r\n";
			text += "\t関連付けられたプロセスが終了した時刻。";
			text += "\r\n";
			text += "ExitCode";
			text += "\r\n";
			text += "\t関連付けられたプロセスが終了したときにプロセスによって指定された値。";
			text += "\r\n";
			text += "Handle";
			text += "\r\n";
			text += "\t関連付けられたプロセスのネイティブ ハンドル。";
			text += "\r\n";
			text += "MachineName";
			text += "\r\n";
			text += "\t関連付けられたプロセスを実行しているコンピュータの名前。";
			text += "\r\n";
			text += "\r\n";
			text += ">>Priority";
			text += "\r\n";
			text += "BasePriority";
			text += "\r\n";
			text += "\t関連付けられたプロセスの基本優先順位。";
			text += "\r\n";
			text += "PriorityClass";
			text += "\r\n";
			text += "\t関連付けられたプロセスの全体的な優先順位カテゴリ。";
			text += "\r\n";
			text += "PriorityBoostEnabled";
			text += "\r\n";
			text += "\tメイン ウィンドウのフォーカス時に、オペレーティング システムによって関連付けられたプロセスの優先順位を一時的に上げるかどうかを示す値。";
			text += "\r\n";
			text += "\r\n";
			text += ">>MainWindow";
			text += "\r\n";
			text += "MainWindowHandle";
			text += "\r\n";
			text += "\t関連付けられたプロセスのメイン ウィンドウで使用するウィンドウ ハンドル。";
			text += "\r\n";
			text += "MainWindowTitle";
			text += "\r\n";
			text += "\tプロセスのメイン ウィンドウのキャプション。";
			text += "\r\n";
			text += "\r\n";
			text += ">>SystemMemorySize";
			text += "\r\n";
			text += "NonpagedSystemMemorySize";
			text += "\r\n";
			text += "\tこのプロセスに割り当てられたページングされないシステム メモリのサイズ。";
			text += "\r\n";
			text += "PagedSystemMemorySize";
			text += "\r\n";
			text += "\tページングされるシステム メモリのサイズ。";
			text += "\r\n";
			text += "\r\n";
			text += ">>PeakMemorySize";
			text += "\r\n";
			text += "PeakPagedMemorySize";
			text += "\r\n";
			text += "\tページングされたメモリのピーク サイズ。";
			text += "\r\n";
			text += "PeakVirtualMemorySize";
			text += "\r\n";
			text += "\t仮想メモリのピーク サイズ。";
			text += "\r\n";
			text += "PagedMemorySize";
			text += "\r\n";
			text += "\tページングされるメモリのサイズ。";
			text += "\r\n";
			text += "PrivateMemorySize";
			text += "\r\n";
			text += "\t/プライベート メモリのサイズ。";
			text += "\r\n";
			return text;
		}

		//
		//用語説明（モジュール）生成
		//
		private string makeTermsModuleString()
		{
			// Glossary for the module tab, following the MainModule and SubModule sections of
			// makeModuleInfoString.
			string text;
			text = "";

			text += ">>MainModule";
			text += "\r\n";
			text += "\t関連付けられたプロセスのメイン モジュール。";
			text += "\r\n";
			text += "ModuleName";
			text += "\r\n";
			text += "\tプロセス モジュールの名前。";
			text += "\r\n";
			text += "BaseAddress";
			text += "\r\n";
			text += "\tモジュールが読み込まれたメモリ アドレス。";
			text += "\r\n";
			text += "EntryPointAddress";
			text += "\r\n";
			text += "\tシステムがモジュールを読み込んで実行するときに実行される関数のメモリ アドレス。";
			text += "\r\n";
			text += "FileVersionInfo";
			text += "\r\n";
			text += "\tモジュールのバージョン情報。";
			text += "\r\n";
			text += "\r\n";
			text += ">>SubModule";
			text += "\r\n";
			text += "\t関連付けられたプロセスに読み込まれたモジュール。";
			text += "\r\n";
			text += "ModuleName";
			text += "\r\n";
			text += "\tプロセス モジュールの名前。";
			text += "\r\n";
			text += "BaseAddress";
			text += "\r\n";
			text += "\tモジュールが読み込まれたメモリ アドレス。";
			text += "\r\n";
			text += "EntryPointAddress";
			text += "\r\n";
			text += "\tシステムがモジュールを読み込んで実行するときに実行される関数のメモリ アドレス。";
			text += "\r\n";
			text += "FileVersionInfo";
			text += "\r\n";
			text += "\tモジュールのバージョン情報。";
			text += "\r\n";

			return text;
		}

		//
		//用語説明（スレッド）生成
		//
		private string makeTermsThreadString()
		{
			// Glossary for the thread tab, following the BasicInfo, Priority and ProcessorTime
			// sections of makeTreadInfoString.
			string text;
			text = "";

			text += ">>BasicInfo";
			text += "\r\n";
			text += "Id";
			text += "\r\n";
			text += "\tスレッドの一意な識別子。";
			text += "\r\n";
			text += "StartAddress";
			text += "\r\n";
			text += "\tこのスレッドを起動するときにオペレーティング システムが呼び出した関数のメモリ アドレス。";
			text += "\r\n";
			text += "StartTime";
			text += "\r\n";
			text += "\tオペレーティング システムによってスレッドを起動した時刻。";
			text += "\r\n";
			text += "ThreadState";
			text += "\r\n";
			text += "\tこのスレッドの現在の状態。";
			text += "\r\n";
			text += "WaitReason";
			text += "\r\n";
			text += "\tスレッドが待機している理由。";
			text += "\r\n";
			text += "\r\n";
			text += ">>Priority";
			text += "\r\n";
			text += "BasePriority";
			text += "\r\n";
			text += "\tスレッドの基本優先順位。";
			text += "\r\n";
			text += "CurrentPriority";
			text += "\r\n";
			text += "\tスレッドの現在の優先順位。";
			text += "\r\n";
			text += "PriorityLevel";
			text += "\r\n";
			text += "\tスレッドの優先順位。";
			text += "\r\n";
			text += "PriorityBoostEnabled";
			text += "\r\n";
			text += "\tスレッドのプロセスのメイン ウィンドウがフォーカスを受け取るたびに、関連付けられたスレッドの優先順位をオペレーティング システムが一時的に上げるかどうかを示す値。";
			text += "\r\n";
			text += "\r\n";
			text += ">>ProcessorTime";
			text += "\r\n";
			text += "PrivilegedProcessorTime";
			text += "\r\n";
			text += "\tスレッドが、オペレーティング システム コアでコードを実行した時間。";
			text += "\r\n";
			text += "TotalProcessorTime";
			text += "\r\n";
			text += "\tこのスレッドがプロセッサを使用した時間の合計。";
			text += "\r\n";
			text += "UserProcessorTime";
			text += "\r\n";
			text += "\t関連付けられたスレッドが、アプリケーションでコードを実行した時間。";
			text += "\r\n";

			return text;
		}


		#endregion

		//
		//モジュールのアイコン取得
		//
		private Icon getModuleIcon(string fName)
		{
			//ShGetFileInfo関数
			SHFILEINFO shfi;
   			// Starts from a zeroed structure; its marshalled size is passed so the shell knows how
   			// much it may fill.
   			shfi = new SHFILEINFO();
			// Asks the shell for a small icon for the file path. The return value is ignored, and
			// success is judged only by whether hIcon was set.
			Win32.SHGetFileInfo(fName, 0, ref shfi, (uint)Marshal.SizeOf( shfi ), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON );
			if(shfi.hIcon != IntPtr.Zero)
			{
				// The returned Icon wraps the shell's handle without owning it; the caller
				// destroys that handle after copying the image.
				return Icon.FromHandle(shfi.hIcon);
			}
			else
			{
				// With no icon, null is returned and the picture box stays empty.
				return null;
			}
		}

	}
}
