/*
 * Covers the rules behind the window one part at a time: config loading and its errors, host
 * switching, reservation matching, the idle check's timing and actions, and the service run
 * control. The idle tests use appendOnIdle so that each run of the idle action adds one line to a
 * temporary file, and lineCount turns the number of runs into something a test can assert. Tests
 * that change PATH or services.txt put them back in finally.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Xml;
using Xunit;

namespace ProcessViewWinApp.Tests
{
	/// <summary>
	/// The rules, branches and error paths that the main window rests on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void Config_MissingFileGivesFalseAndTheDefaults_MalformedValueThrows()
		{
			clsConfig config = new clsConfig();
			config.ConfigFilename = Path.Combine(Ui.TempDir(), "none.config");
			// A missing file makes LoadSettings return false and leaves TopMost true,
			// UpdateDispValue 0 and an empty LogFilename; a value such as 5s throws
			// FormatException, and truncated XML throws XmlException.
			Assert.False(config.LoadSettings());
			Assert.True(config.FormTopMost);
			Assert.Equal(0, config.UpdateDispValue);
			Assert.Equal("", config.LogFilename);

			File.WriteAllText(config.ConfigFilename, Ui.Config("<add key=\"UpdateDispValue\" value=\"5s\" />"));
			Assert.Throws<FormatException>(() => config.LoadSettings());
			File.WriteAllText(config.ConfigFilename, "<configuration><LoggingConfig>");
			Assert.Throws<XmlException>(() => config.LoadSettings());
		}

		[Fact]
		public void ProcListMng_UnknownHostEmptiesTheListUntilAHostAnswersAgain()
		{
			clsProcListMng mng = new clsProcListMng();
			bool emptied = false;
			mng.EmptyNotify += () => emptied = true;
			// An unresolvable host raises EmptyNotify and leaves no current list; switching back
			// to the empty host name lists local processes again and reports this process through
			// IncNotify.
			mng.HostName = "no-such-host.invalid";
			mng.Refresh();
			Assert.True(emptied);
			Assert.Null(mng.CurrentList());

			int self = Process.GetCurrentProcess().Id;
			bool added = false;
			mng.IncNotify += proc => added |= (proc.Id == self);
			mng.HostName = "";
			mng.Refresh();
			Assert.True(added);
			Assert.NotNull(mng.GetProcInfoById(self));
		}

		[Fact]
		public void ProcListMng_DisabledOrEmptyReserveEntriesMatchNothing()
		{
			clsProcListMng mng = new clsProcListMng();
			DataTable table = mng.MakeReserveListDataTable();
			table.Rows[0]["chkResvEnabled"] = false;
			table.Rows[0]["txResvProcName"] = "sleep";
			mng.MakeResvProcInfoListFromDataTable(table);
			// A disabled row never matches, and an empty name matches nothing; matching is
			// case-sensitive, so Sleep finds no entry.
			Assert.Null(mng.FindResvProcInfoByName("sleep"));
			Assert.Null(mng.FindResvProcInfoByName(""));
			table.Rows[1]["txResvProcName"] = "sleep";
			mng.MakeResvProcInfoListFromDataTable(table);
			Assert.Equal("sleep", mng.FindResvProcInfoByName("sleep").ResvProcName);
			Assert.Null(mng.FindResvProcInfoByName("Sleep"));
		}

		/// <summary>An idle action that appends a line to a file of the test's own.</summary>
		private static void appendOnIdle(clsProcInfo pi, string file, int intervalMs)
		{
			// Method, program, arguments and interval all have to be set before idleCheckStart,
			// because the check starts running as soon as it is called.
			pi.ProcExecuteMethod = ProcExecuteMethod.RunExe;
			pi.ProcExecuteFilename = "sh";
			pi.ProcExecuteArgements = "-c 'echo idle >> " + file + "'";
			pi.IdleInterval = intervalMs;
			pi.idleCheckStart();
		}

		private static int lineCount(string file)
		{
			return File.Exists(file) ? File.ReadAllLines(file).Length : 0;
		}

		[Fact]
		public void ProcInfo_WithoutRepeatTheCheckStopsAfterOneAction()
		{
			string file = Path.Combine(Ui.TempDir(), "idle.txt");
			Process child = Ui.StartSleep();
			try
			{
				clsProcInfo pi = new clsProcInfo(child);
				appendOnIdle(pi, file, 500);
				// Passing the same process as both snapshots gives no change, so the process
				// counts as idle; without repeat, the check runs once and then switches itself
				// off.
				pi.calcDelta(child, child);
				Assert.True(Ui.WaitUntil(() => lineCount(file) == 1));
				Assert.True(Ui.WaitUntil(() => pi.IdleCheck == false));
				Thread.Sleep(1500);
				Assert.Equal(1, lineCount(file));
			}
			finally
			{
				Ui.End(child);
			}
		}

		[Fact]
		public void ProcInfo_ACheckStartedAgainWhileItsThreadRunsWaitsForTheInterval()
		{
			string file = Path.Combine(Ui.TempDir(), "again.txt");
			Process child = Ui.StartSleep();
			clsProcInfo pi = new clsProcInfo(child);
			try
			{
				// With a 60000 ms interval, a check that is stopped and started again must wait
				// the full interval, so no line appears within 1.5 s.
				appendOnIdle(pi, file, 60000);
				pi.calcDelta(child, child);
				pi.idleCheckStop();
				appendOnIdle(pi, file, 60000);
				Thread.Sleep(1500);
				Assert.Equal(0, lineCount(file));
			}
			finally
			{
				pi.idleCheckStop();
				Ui.End(child);
			}
		}

		[Fact]
		public void ProcInfo_AProcessThatEndsWhileCheckedRunsItsActionOnce()
		{
			string file = Path.Combine(Ui.TempDir(), "ended.txt");
			Process child = Ui.StartSleep();
			clsProcListMng mng = new clsProcListMng();
			// Even with a 600000 ms interval, ending the watched process leads to exactly one run
			// of the action across the two refreshes.
			appendOnIdle(mng.GetProcInfoById(child.Id), file, 600000);
			Ui.End(child);
			mng.Refresh();
			Assert.Null(mng.GetProcInfoById(child.Id));
			mng.Refresh();
			Assert.True(Ui.WaitUntil(() => lineCount(file) == 1));
			Thread.Sleep(500);
			Assert.Equal(1, lineCount(file));
		}

		[Fact]
		public void ProcInfo_ARepeatingCheckStopsWhenItsProcessEnds()
		{
			string file = Path.Combine(Ui.TempDir(), "repeat.txt");
			Process outside = Ui.StartOutside();
			try
			{
				clsProcInfo pi = new clsProcInfo(outside);
				appendOnIdle(pi, file, 500);
				// With repeat on, the 500 ms action keeps running, giving at least two lines,
				// until the process ends; after that, the check turns off within 5000 ms and the
				// line count stays the same.
				pi.ProcExecuteRepeat = true;
				pi.calcDelta(outside, outside);
				Assert.True(Ui.WaitUntil(() => lineCount(file) >= 2));
				Ui.EndOutside(outside);
				Assert.True(Ui.WaitUntil(() => pi.IdleCheck == false, 5000));
				int lines = lineCount(file);
				Thread.Sleep(1500);
				Assert.Equal(lines, lineCount(file));
			}
			finally
			{
				Ui.EndOutside(outside);
			}
		}

		[Fact]
		public void ProcInfo_OSShutdownReachesTheStandIn()
		{
			// The stubs folder is put at the front of PATH so that its shutdown command is found
			// first; it records its arguments in SHUTDOWN_STUB_LOG, and idleForceExec runs the
			// action without waiting for the interval.
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
			string path = Environment.GetEnvironmentVariable("PATH");
			string log = Path.Combine(Ui.TempDir(), "shutdown.log");
			Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
			Environment.SetEnvironmentVariable("SHUTDOWN_STUB_LOG", log);
			try
			{
				clsProcInfo pi = new clsProcInfo("", Process.GetCurrentProcess().Id);
				pi.ProcExecuteMethod = ProcExecuteMethod.OSShutdown;
				pi.idleCheckStart();
				pi.idleForceExec();
				Assert.True(Ui.WaitUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("'-s'")));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				Environment.SetEnvironmentVariable("SHUTDOWN_STUB_LOG", null);
			}
		}

		[Fact]
		public void SvcRunCtl_RefusesAnyChangeFromStoppedButToRunning()
		{
			ServiceController sc = Array.Find(clsSvcRunCtl.GetServiceControllerList(""), s => s.DisplayName == "Sleep Service");
			Assert.Equal(ServiceControllerStatus.Stopped, sc.Status);
			// From Stopped, a request for Stopped or Paused returns false and leaves the service
			// stopped.
			Assert.False(new clsSvcRunCtl().Run(sc, ServiceControllerStatus.Stopped));
			Assert.False(new clsSvcRunCtl().Run(sc, ServiceControllerStatus.Paused));
			Assert.Equal(ServiceControllerStatus.Stopped, sc.Status);
		}

		[Fact]
		public void SvcRunCtl_AStartThatFailsEndsThePolling()
		{
			// A service whose command ends at once: each start fails and leaves it stopped.
			string list = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "services.txt");
			string services = File.ReadAllText(list);
			// The command false exits immediately, so each Run returns true and the service still
			// ends up stopped; after twenty runs, the report count has to stay the same from one
			// second to the next.
			File.AppendAllText(list, "\nFailing Service=false\n");
			try
			{
				int reports = 0;
				for (int i = 0; i < 20; i++)
				{
					ServiceController sc = Array.Find(clsSvcRunCtl.GetServiceControllerList(""), s => s.DisplayName == "Failing Service");
					// The previous start's process may still be alive, so each round first waits
					// until the service reads Stopped again.
					Assert.True(Ui.WaitUntil(() => sc.Status == ServiceControllerStatus.Stopped));
					clsSvcRunCtl ctl = new clsSvcRunCtl();
					ctl.OnStatusNotify += now => Interlocked.Increment(ref reports);
					Assert.True(ctl.Run(sc, ServiceControllerStatus.Running));
				}
				Thread.Sleep(1000);
				int seen = reports;
				Thread.Sleep(1000);
				Assert.Equal(seen, reports);
			}
			finally
			{
				File.WriteAllText(list, services);
			}
		}
	}
}
