/*
 * Starts or stops a Windows service and then watches it on a background thread until it settles.
 * Run looks the service up again by display name on its machine and accepts only Stopped to
 * Running or Running to Stopped. It issues the command, stores the target status and the fresh
 * controller, and starts ThreadProc. ThreadProc polls every 500 ms with a new lookup and passes
 * each fresh controller to OnStatusNotify.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace ProcessViewWinApp
{
    /// <summary>
    /// サービス操作制御
    /// </summary>
    public class clsSvcRunCtl
    {
		public delegate void OnStatusNotifyDelegate(
			ServiceController scNow);
		public event OnStatusNotifyDelegate OnStatusNotify = null;

		private Thread thisThread = null;
        private ServiceControllerStatus toDoneStatus;
        private ServiceController scWait;

        public clsSvcRunCtl() {
        }
        /// <summary>
        /// 開始/停止制御を非同期で処理する
        /// </summary>
        /// <param name="sc">対象のサービス</param>
        /// <param name="toStatus">変更後のステータス</param>
        /// <returns>正常開始できたか(処理はスレッド内で非同期に実行）</returns>
        public bool Run(ServiceController sc, ServiceControllerStatus toStatus){
			// A fresh controller is used so the status checked below is current rather than
			// whatever was cached in sc.
			ServiceController scResult = this.getServiceSelectedInfo(sc);
            if (scResult == null)
            {
                return false;
            }
			// A pending or paused status, or a request that matches the current status, returns
			// false without sending any command.
			switch (scResult.Status)
            {
                case ServiceControllerStatus.Stopped:
                    if (toStatus != ServiceControllerStatus.Running)
                    {
                        return false;
                    }
                    scResult.Start();
                    break;
                case ServiceControllerStatus.Running:
                    if (toStatus != ServiceControllerStatus.Stopped)
                    {
                        return false;
                    }
                    if (!scResult.CanStop)
                    {
                        return false;
                    }
                    scResult.Stop();
                    break;
                default:
                    return false;
            }
            // Shared with the polling thread, which reads them on every poll; each successful Run
            // on this instance replaces them.
            this.toDoneStatus = toStatus;
            this.scWait = scResult;
			this.thisThread = new Thread(
				new ThreadStart(this.ThreadProc));
			this.thisThread.Name =
				scResult.DisplayName +
					toStatus.ToString() + "Thread";
			// A stop that never completes keeps the thread polling; it must not keep the program alive.
			this.thisThread.IsBackground = true;
			this.thisThread.Start();
			return true;
		}
		/// <summary>
		/// 開始・停止スレッドプロシージャ
		/// </summary>
		private void ThreadProc()
        {
            bool isDone = false;
            do
            {
                // A service that disappears from the list, or a list that cannot be read, ends
                // polling without a final notification.
                ServiceController scTmp = this.getServiceSelectedInfo(this.scWait);
                if (scTmp == null)
                {
                    return;
                }
                ServiceControllerStatus wkStatus = scTmp.Status;
                // Intermediate states are only reported. The loop ends when the status equals
                // the target, or at Stopped, where a start that failed leaves the service.
                switch (wkStatus)
                {
                    case ServiceControllerStatus.Stopped:
                    case ServiceControllerStatus.Running:
                        if(this.toDoneStatus == wkStatus || wkStatus == ServiceControllerStatus.Stopped){
                            isDone = true;
                        }
                        break;
                    default:
                        break;
                }
                Console.WriteLine("ServiceController status checking...{0}[{1}]", scTmp.Status.ToString(), System.DateTime.Now.ToString());

				// Raised on the polling thread once per poll, including the poll that ends the
				// loop, so a normal finish notifies the settled status last.
				if(this.OnStatusNotify != null){
					this.OnStatusNotify(
						scTmp);
				}
				Thread.Sleep(500);
			} while (!isDone);
		}

		private ServiceController getServiceSelectedInfo(ServiceController sc)
        {
			// Each call enumerates every service on the machine, so each poll costs one full
			// enumeration.
			ServiceController[] scResultAry = GetServiceControllerList(sc.MachineName);
            if (scResultAry == null)
            {
                return null;
            }
            foreach (ServiceController scTmp in scResultAry)
            {
                // Returns the first service whose display name matches exactly, case included.
                if (scTmp.DisplayName == sc.DisplayName)
                {
                    return scTmp;
                }
            }
            return null;
        }
        /// <param name="hostName">ホスト名 (ローカルホストは""もしくは"."らしい)</param>
        public static ServiceController[] GetServiceControllerList(string hostName){

			ServiceController[] scAry = null;
			try{
				// "" and "." both select the local machine; any other string is passed to
				// GetServices as a machine name.
				if("" == hostName || "." == hostName){
					scAry = ServiceController.GetServices();
				} else {
					scAry = ServiceController.GetServices(hostName);
				}
			} catch (Exception e) {
				Console.WriteLine("{0}", e);
			}
			return scAry;
		}
	}
}
