/*
 * Drives the main window the way a user would and checks what each menu, tab and dialog changes in
 * the program's parts. Each test runs its body inside Ui.Run, opens the window with Ui.ShowMain
 * (sometimes with a config text), acts through named menu items and buttons, and reads the
 * resulting state from private fields by name. Processes the tests start themselves are ended in
 * the test or in a finally block, and every test closes the window it opened.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ProcessViewWinApp.Tests
{
	/// <summary>
	/// What a user does, through the main window as the program joins its parts.
	/// </summary>
	public class MainWindowTests
	{
		[Fact]
		public void ListsTheProcessesOfThisMachine()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				Process self = Process.GetCurrentProcess();
				ListViewItem row = Ui.Row(main, self.Id);
				Assert.NotNull(row);
				Assert.Equal(self.ProcessName, row.SubItems[1].Text);
				// The process list is expected to have eight columns, and the host panel to read
				// localhost for the local machine.
				Assert.Equal(8, Ui.Field<ListView>(main, "lvwProcess").Columns.Count);
				Assert.Equal("localhost", Ui.Field<StatusBarPanel>(main, "sbpHost").Text);
				main.Close();
			});
		}

		[Fact]
		public void RefreshAddsAStartedProcessAndRemovesAnEndedOne()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				Process child = Ui.StartSleep();
				// The child started after the window filled its list stays absent until an
				// explicit refresh picks it up.
				Assert.Null(Ui.Row(main, child.Id));
				Ui.Click(main, "mnuRefresh");
				Assert.NotNull(Ui.Row(main, child.Id));
				// One ends and two start between the refreshes, so the list grows.
				Ui.End(child);
				Process first = Ui.StartSleep();
				Process second = Ui.StartSleep();
				Ui.Click(main, "mnuRefresh");
				Assert.Null(Ui.Row(main, child.Id));
				Assert.NotNull(Ui.Row(main, first.Id));
				Assert.NotNull(Ui.Row(main, second.Id));
				Ui.End(first);
				Ui.End(second);
				main.Close();
			});
		}

		[Fact]
		public void SettingsComeBackOnTheNextStart()
		{
			Ui.Run(() =>
			{
				// The config text sets ID to order 1 and ProcessName to 0, hides ThreadCountDelta
				// and gives a 60000 ms update value. The asserts below expect ProcessName first
				// and ID second, seven of the eight columns, and the timer running at that
				// interval.
				frmMain main = Ui.ShowMain("<configuration><LoggingConfig>" +
					"<add key=\"FormTopMost\" value=\"False\" /><add key=\"UpdateDispValue\" value=\"60000\" /></LoggingConfig>" +
					"<ProcColumnConfig><add key=\"ColOrder.ID\" value=\"1\" /><add key=\"ColOrder.ProcessName\" value=\"0\" />" +
					"<add key=\"ColVisible.ThreadCountDelta\" value=\"False\" /></ProcColumnConfig></configuration>");
				Assert.False(main.TopMost);
				Assert.True(Ui.Field<System.Windows.Forms.Timer>(main, "timer1").Enabled);
				Assert.Equal(60000, Ui.Field<System.Windows.Forms.Timer>(main, "timer1").Interval);
				ListView list = Ui.Field<ListView>(main, "lvwProcess");
				Assert.Equal(new[] { "ProcessName", "ID" }, new[] { list.Columns[0].Text, list.Columns[1].Text });
				Assert.Equal(7, list.Columns.Count);
				string configFile = Ui.Field<clsConfig>(main, "config").ConfigFilename;
				main.Close();

				// Reloading into a fresh config checks what the closed window left in the file,
				// including a product version the input text never carried. The fresh config gets
				// three column names with arrays of the same length, and the checks read back only
				// their order and visibility.
				clsConfig again = new clsConfig();
				again.ConfigFilename = configFile;
				again.ProcColumnName = new[] { "ID", "ProcessName", "ThreadCountDelta" };
				again.ProcColumnOrder = new int[3];
				again.ProcColumnVisible = new[] { true, true, true };
				Assert.True(again.LoadSettings());
				Assert.Equal("1.3.0.0", again.ProductVersion);
				Assert.False(again.FormTopMost);
				Assert.Equal(60000, again.UpdateDispValue);
				Assert.Equal(new[] { 1, 0 }, again.ProcColumnOrder.Take(2));
				Assert.False(again.ProcColumnVisible[2]);
			});
		}

		[Fact]
		public void DetailShowsTheProcessAndItsModulesAndClosingClearsTheView()
		{
			Process child = null;
			try
			{
				Ui.Run(() =>
				{
					frmMain main = Ui.ShowMain();
					child = Ui.StartSleep();
					Ui.Click(main, "mnuRefresh");
					Ui.Select(main, child.Id);
					// Before Detail is chosen, the row has to be selected, because the view opens
					// for the selected process; the child shows up there under the name sleep.
					Ui.Click(main, "mnuDetail");
					clsProcInfo pi = Ui.ProcInfo(main, child.Id);
					frmProcInfoView view = pi.ProcInfoView;
					Assert.NotNull(view);
					Application.DoEvents();
					Assert.Contains("ProcessName:sleep", Ui.Field<TextBox>(view, "txProcInfo").Text);
					Assert.Contains(">>MainModule", Ui.Field<TextBox>(view, "txModuleInfo").Text);
					Assert.Contains(">>Threads=[1]", Ui.Field<TextBox>(view, "txThreadInfo").Text);
					Assert.True(Ui.Field<ComboBox>(view, "cboModuleList").Items.Count > 1);
					// Choosing Detail a second time reuses the open view instead of creating
					// another.
					Ui.Click(main, "mnuDetail");
					Assert.Same(view, pi.ProcInfoView);
					Ui.Click(view, "cbClose");
					// DoEvents lets the close go through, and after that the process info no
					// longer holds a view.
					Application.DoEvents();
					Assert.Null(pi.ProcInfoView);
					main.Close();
				});
			}
			finally
			{
				if (child != null) Ui.End(child);
			}
		}

		[Fact]
		public void DetailOfAProcessThatEndedAfterTheRefreshShowsItAsEnded()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				Process outside = Ui.StartOutside();
				Ui.Click(main, "mnuRefresh");
				Ui.Select(main, outside.Id);
				// The process ends between the refresh and the Detail command, so the view shows
				// only the ended notice, and the next refresh drops the row.
				Ui.EndOutside(outside);
				Ui.Click(main, "mnuDetail");
				frmProcInfoView view = Ui.ProcInfo(main, outside.Id).ProcInfoView;
				Application.DoEvents();
				Assert.Equal("[終了しました。]", Ui.Field<TextBox>(view, "txProcInfo").Text);
				Ui.Click(main, "mnuRefresh");
				Assert.Null(Ui.Row(main, outside.Id));
				main.Close();
			});
		}

		[Fact]
		public void ChangeHostListsTheProcessesOfTheNamedHost()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				// The handler has to be registered before the click that opens the dialog, since
				// it fills in the host name and confirms the dialog.
				Ui.WhenShown<frmHostNameSelect>(dlg =>
				{
					Ui.Field<ComboBox>(dlg, "cboHostName").Text = Environment.MachineName;
					Ui.Click(dlg, "cbOK");
				});
				Ui.Click(main, "mnuChangeHost");
				Assert.Equal(Environment.MachineName, Ui.Field<clsProcListMng>(main, "procListMng").HostName);
				Assert.Equal(Environment.MachineName, Ui.Field<StatusBarPanel>(main, "sbpHost").Text);
				Assert.NotNull(Ui.Row(main, Process.GetCurrentProcess().Id));
				main.Close();
			});
		}

		[Fact]
		public void ColumnSettingReordersAndHidesColumns()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				Ui.WhenShown<frmColumnSetting>(dlg =>
				{
					ListView columns = Ui.Field<ListView>(dlg, "lvwProcessColumn");
					// Moving row 0 down and then row 3 up swaps order slots 0/1 and 2/3, which
					// gives {1,0,3,2,4,5,6,7}; unchecking row 7 hides the last column, so seven
					// remain.
					columns.Items[0].Selected = true;
					Ui.Click(dlg, "cbDown");
					columns.Items[3].Selected = true;
					Ui.Click(dlg, "cbUp");
					// Once row 2 is deselected, the assert expects both Up and Down to be
					// disabled.
					columns.Items[2].Selected = false;
					Assert.False(Ui.Field<Button>(dlg, "cbUp").Enabled || Ui.Field<Button>(dlg, "cbDown").Enabled);
					columns.Items[7].Checked = false;
					Ui.Click(dlg, "cbOK");
				});
				Ui.Click(main, "mnuColumnSetting");
				clsConfig config = Ui.Field<clsConfig>(main, "config");
				Assert.Equal(new[] { 1, 0, 3, 2, 4, 5, 6, 7 }, config.ProcColumnOrder);
				Assert.False(config.ProcColumnVisible[7]);
				ListView list = Ui.Field<ListView>(main, "lvwProcess");
				Assert.Equal(new[] { "ProcessName", "ID", "HandleCount", "PrivateMemorySize", "ThreadCount", "PrivateMemorySizeDelta", "HandleCountDelta" },
					list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
				// Confirming the dialog also writes the new order to the config file straight
				// away, before the window closes.
				Assert.Contains("key=\"ColOrder.ID\" value=\"1\"", File.ReadAllText(config.ConfigFilename));
				main.Close();
			});
		}

		[Fact]
		public void VersionShowsTheVersionDialog()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				string shown = null;
				Ui.WhenShown<frmVersionDlg>(dlg =>
				{
					shown = dlg.Text;
					dlg.cbOK.PerformClick();
				});
				Ui.Click(main, "mnuVersion");
				Assert.Equal("About Version", shown);
				main.Close();
			});
		}

		[Fact]
		public void LoggingWritesALineWhenTheFiguresChange()
		{
			string logDir = Ui.TempDir();
			Ui.Run(() =>
			{
				// LogSavePath points at a temporary folder, and the log for a process is expected
				// there as <pid>.log.
				frmMain main = Ui.ShowMain(Ui.Config("<add key=\"LogSavePath\" value=\"" + logDir + "\" />"));
				int pid = Process.GetCurrentProcess().Id;
				Ui.Select(main, pid);
				Ui.Click(main, "mnuStartLogging");
				string logFile = Path.Combine(logDir, pid + ".log");
				Assert.Equal(logFile, Ui.ProcInfo(main, pid).LogFilename);
				// Mono reads memory figures live from both snapshots, so their delta stays 0
				// there; a new thread changes the thread count, which Mono keeps per snapshot.
				ManualResetEvent release = new ManualResetEvent(false);
				Thread worker = new Thread(() => release.WaitOne());
				worker.Start();
				// This refresh falls while the worker is alive, so the thread count differs from
				// the last snapshot and a line tagged [pid] is written.
				Ui.Click(main, "mnuRefresh");
				release.Set();
				worker.Join();
				Assert.Contains("[" + pid + "]", File.ReadAllText(logFile));
				Ui.Click(main, "mnuStopLogging");
				Assert.False(Ui.ProcInfo(main, pid).LoggingStarted);
				main.Close();
			});
		}

		[Fact]
		public void IdleProcessRunsTheChosenAction()
		{
			string marker = Path.Combine(Ui.TempDir(), "idle.txt");
			Process child = Ui.StartSleep();
			try
			{
				Ui.Run(() =>
				{
					frmMain main = Ui.ShowMain();
					Ui.Select(main, child.Id);
					// The action is RunExe with touch on a marker file and a 1000 ms interval; the
					// sleeping child shows no change between refreshes, so touch runs and creates
					// the marker.
					Ui.Field<ComboBox>(main, "cboIdleMethod").SelectedItem = ProcExecuteMethod.RunExe;
					Ui.Field<TextBox>(main, "txIdleFilename").Text = "touch";
					Ui.Field<TextBox>(main, "txIdleArguments").Text = marker;
					Ui.Field<NumericUpDown>(main, "nudIdleInterval").Value = 1000;
					Ui.Click(main, "cbIdleStart");
					Assert.True(Ui.ProcInfo(main, child.Id).IdleCheck);
					Ui.Click(main, "mnuRefresh");
					Assert.True(Ui.WaitUntil(() => File.Exists(marker)));
					main.Close();
				});
			}
			finally
			{
				Ui.End(child);
			}
		}

		[Fact]
		public void AReservedNameIsLoggedWhenItStarts()
		{
			string logDir = Ui.TempDir();
			Process child = null;
			try
			{
				Ui.Run(() =>
				{
					frmMain main = Ui.ShowMain(Ui.Config("<add key=\"LogSavePath\" value=\"" + logDir + "\" />"));
					Ui.Field<TabControl>(main, "tabControl1").SelectedIndex = 1;
					System.Data.DataTable table = Ui.Field<System.Data.DataTable>(main, "reserveListDataTable");
					// Reservation row 2 is set to the name sleep; after Apply, the next sleep
					// process that a refresh finds starts logging to <pid>.log in LogSavePath.
					table.Rows[2]["txResvProcName"] = "sleep";
					Ui.Click(main, "cbResvApply");
					child = Ui.StartSleep();
					Ui.Click(main, "mnuRefresh");
					clsProcInfo pi = Ui.ProcInfo(main, child.Id);
					Assert.True(pi.LoggingStarted);
					Assert.Equal(Path.Combine(logDir, child.Id + ".log"), pi.LogFilename);
					// A reservation is used only once: the row comes back disabled, and applying
					// again leaves no reservation for sleep.
					Assert.False((bool)table.Rows[2]["chkResvEnabled"]);
					Ui.Click(main, "cbResvApply");
					Assert.Null(Ui.Field<clsProcListMng>(main, "procListMng").FindResvProcInfoByName("sleep"));
					main.Close();
				});
			}
			finally
			{
				if (child != null) Ui.End(child);
			}
		}

		[Fact]
		public void StressTabRunsFileAndMemoryStress()
		{
			string stressFile = Path.Combine(Ui.TempDir(), "stress.txt");
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				Ui.Field<TabControl>(main, "tabControl1").SelectedIndex = 3;
				StatusBarPanel message = Ui.Field<StatusBarPanel>(main, "sbpMessage");

				Ui.Field<TextBox>(main, "txFileName").Text = stressFile;
				Ui.Click(main, "cbFileStart");
				// While the file stress runs, Start stays disabled; the run is expected to write
				// ten lines and report idle before Stop re-enables Start.
				Assert.False(Ui.Field<Button>(main, "cbFileStart").Enabled);
				Assert.True(Ui.WaitUntil(() => message.Text == "FileStress: idle"));
				Assert.Equal(10, File.ReadAllLines(stressFile).Length);
				Ui.Click(main, "cbFileStop");
				Assert.True(Ui.Field<Button>(main, "cbFileStart").Enabled);

				clsStressRunCtl memStress = Ui.Field<clsStressRunCtl>(main, "memStress");
				bool busy = false;
				// OnBusy is raised by the memory stress; the memory block is expected to exist
				// after a busy report and to be released to null by Stop.
				memStress.OnBusy += method => busy = true;
				Ui.Click(main, "cbMemStart");
				Assert.True(Ui.WaitUntil(() => busy && message.Text == "MemoryStress: idle"));
				Assert.NotNull(Ui.Field<byte[]>(memStress, "mngMem"));
				Ui.Click(main, "cbMemStop");
				Assert.Null(Ui.Field<byte[]>(memStress, "mngMem"));
				main.Close();
			});
		}

		[Fact]
		public void ServiceTabStartsAndStopsAService()
		{
			Ui.Run(() =>
			{
				frmMain main = Ui.ShowMain();
				Ui.Field<TabControl>(main, "tabControl1").SelectedIndex = 2;
				ListView services = Ui.Field<ListView>(main, "lvwService");
				// The row key is the service's display name, which comes from the services.txt
				// list.
				ListViewItem row = services.Items["Sleep Service"];
				Assert.Equal("Stopped", row.SubItems[1].Text);
				row.Selected = true;
				Ui.Click(main, "cbSvcStart");
				Assert.True(Ui.WaitUntil(() => row.SubItems[1].Text == "Running"));
				// A second Start while the service already runs is refused, and the refusal is
				// reported in the message panel instead of starting it again.
				Ui.Click(main, "cbSvcStart");
				Assert.Equal("Sleep Service can't be started now.", Ui.Field<StatusBarPanel>(main, "sbpMessage").Text);
				Ui.Click(main, "cbSvcStop");
				Assert.True(Ui.WaitUntil(() => row.SubItems[1].Text == "Stopped"));
				main.Close();
			});
		}
	}
}
