using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProcessViewWinApp.Tests
{
	/// <summary>
	/// Drives the program's windows as a user would: on one STA thread, through their own controls.
	/// </summary>
	static class Ui
	{
		/// <summary>Runs the body on a new STA thread and rethrows what it threw.</summary>
		public static void Run(Action body)
		{
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				try { body(); }
				catch (Exception e) { error = e; }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
			{
				throw new Exception("UI thread failed", error);
			}
		}

		public static T Field<T>(object owner, string name)
		{
			FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return (T)field.GetValue(owner);
		}

		public static void Click(object owner, string name)
		{
			object control = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
			if (control is MenuItem)
			{
				((MenuItem)control).PerformClick();
			}
			else
			{
				((Button)control).PerformClick();
			}
		}

		/// <summary>Pumps messages until the condition holds or the time is up.</summary>
		public static bool WaitUntil(Func<bool> condition, int timeoutMs = 15000)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!condition())
			{
				if (sw.ElapsedMilliseconds > timeoutMs)
				{
					return false;
				}
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return true;
		}

		/// <summary>
		/// Acts on the next modal dialog of type T once it shows, and closes it if the act did not.
		/// </summary>
		public static void WhenShown<T>(Action<T> act) where T : Form
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += (s, e) =>
			{
				T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (dlg == null)
				{
					return;
				}
				timer.Stop();
				try { act(dlg); }
				finally
				{
					if (dlg.Visible) dlg.Close();
				}
			};
			timer.Start();
		}

		/// <summary>A main window whose settings live in a file of the test's own.</summary>
		public static frmMain ShowMain(string configXml = null)
		{
			frmMain main = new frmMain();
			string configFile = Path.GetTempFileName();
			File.Delete(configFile);
			if (configXml != null)
			{
				File.WriteAllText(configFile, configXml);
			}
			Field<clsConfig>(main, "config").ConfigFilename = configFile;
			main.Show();
			Application.DoEvents();
			return main;
		}

		public static ListViewItem Row(frmMain main, int pid)
		{
			return Field<ListView>(main, "lvwProcess").Items[pid.ToString()];
		}

		public static void Select(frmMain main, int pid)
		{
			ListViewItem row = Row(main, pid);
			Assert.NotNull(row);
			row.Selected = true;
		}

		public static clsProcInfo ProcInfo(frmMain main, int pid)
		{
			return Field<clsProcListMng>(main, "procListMng").GetProcInfoById(pid);
		}

		public static Process StartSleep()
		{
			ProcessStartInfo psInfo = new ProcessStartInfo("sleep", "60");
			psInfo.UseShellExecute = false;
			return Process.Start(psInfo);
		}

		public static void End(Process child)
		{
			if (!child.HasExited)
			{
				child.Kill();
			}
			child.WaitForExit();
		}

		/// <summary>
		/// A process that the program did not start: a shell that waits on it reaps it when it ends.
		/// </summary>
		public static Process StartOutside()
		{
			ProcessStartInfo psInfo = new ProcessStartInfo("sh", "-c \"sleep 300 >/dev/null 2>&1 & echo $!; wait\"");
			psInfo.UseShellExecute = false;
			psInfo.RedirectStandardOutput = true;
			Process sh = Process.Start(psInfo);
			return Process.GetProcessById(int.Parse(sh.StandardOutput.ReadLine()));
		}

		public static void EndOutside(Process outside)
		{
			string procDir = "/proc/" + outside.Id;
			if (Directory.Exists(procDir))
			{
				outside.Kill();
			}
			Assert.True(WaitUntil(() => !Directory.Exists(procDir)));
		}

		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "pvtest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Config(string loggingAdds)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><LoggingConfig>" + loggingAdds +
				"<add key=\"FormTopMost\" value=\"False\" /></LoggingConfig><ProcColumnConfig /></configuration>";
		}
	}
}
