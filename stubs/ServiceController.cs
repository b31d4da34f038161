// Stand-in for the Windows service manager behind System.ServiceProcess.ServiceController, which
// Mono lacks (GetServices throws NotImplementedException). Compiled into the program only where the
// OS is not Windows, as ProcessViewWinApp.ServiceController, so that it stands before the framework's
// class for the program's own code; ServiceControllerStatus stays the framework's.
// Its services are the lines "DisplayName=command" of services.txt beside the program. Start runs the
// command, Stop ends it, and Status is Running while that process lives.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace ProcessViewWinApp
{
	public class ServiceController
	{
		// DisplayName -> 起動したプロセス (GetServicesの呼び出しごとに新しいControllerを返すため共有する)
		private static Dictionary<string, Process> runningProcs = new Dictionary<string, Process>();

		private string command;

		public string DisplayName { get; private set; }
		public string MachineName { get; private set; }
		public bool CanStop { get { return true; } }

		private ServiceController(string displayName, string command, string machineName)
		{
			this.DisplayName = displayName;
			this.command = command;
			this.MachineName = machineName;
		}

		public static ServiceController[] GetServices()
		{
			return GetServices(".");
		}

		public static ServiceController[] GetServices(string machineName)
		{
			if (machineName != "" && machineName != "." &&
				string.Compare(machineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) != 0)
			{
				throw new InvalidOperationException(string.Format("Cannot open Service Control Manager on computer '{0}'.", machineName));
			}
			List<ServiceController> services = new List<ServiceController>();
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "services.txt");
			foreach (string line in File.ReadAllLines(path))
			{
				int sep = line.IndexOf('=');
				if (sep > 0)
				{
					services.Add(new ServiceController(line.Substring(0, sep), line.Substring(sep + 1).Trim(), machineName));
				}
			}
			return services.ToArray();
		}

		public ServiceControllerStatus Status
		{
			get
			{
				lock (runningProcs)
				{
					Process proc;
					if (runningProcs.TryGetValue(this.DisplayName, out proc) && !proc.HasExited)
					{
						return ServiceControllerStatus.Running;
					}
					return ServiceControllerStatus.Stopped;
				}
			}
		}

		public void Start()
		{
			string[] words = this.command.Split(new char[] { ' ' }, 2);
			ProcessStartInfo psInfo = new ProcessStartInfo(words[0], words.Length > 1 ? words[1] : "");
			psInfo.UseShellExecute = false;
			lock (runningProcs)
			{
				runningProcs[this.DisplayName] = Process.Start(psInfo);
			}
		}

		public void Stop()
		{
			lock (runningProcs)
			{
				Process proc;
				if (runningProcs.TryGetValue(this.DisplayName, out proc))
				{
					if (!proc.HasExited)
					{
						proc.Kill();
						proc.WaitForExit();
					}
					runningProcs.Remove(this.DisplayName);
				}
			}
		}
	}
}
