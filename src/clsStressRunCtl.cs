/*
 * Runs a repeating memory or file load on a timer and reports each round through events. Start
 * creates a worker thread that arms a one-shot System.Threading.Timer and then suspends itself.
 * Each TimerCallback does one round of work, raises OnBusy before it and OnIdle after it, and
 * re-arms the timer. Stop sets isExit, makes the timer fire almost at once and waits on the
 * worker. The callback that sees isExit releases the memory and resumes the worker, so Join can
 * return.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace ProcessViewWinApp
{
	public class clsStressRunCtl
	{
		/// <summary>
		/// OnStartedNotifyDelegate
		/// </summary>
		public delegate void OnStartedNotifyDelegate(
			StressMethod StressMethod);
		/// <summary>
		/// OnStartedNotify
		/// </summary>
		public event OnStartedNotifyDelegate OnStartedNotify = null;

		/// <summary>
		/// OnBusyDelegate
		/// </summary>
		public delegate void OnBusyDelegate(
			StressMethod StressMethod);
		/// <summary>
		/// OnBusy
		/// </summary>
		public event OnBusyDelegate OnBusy = null;

		/// <summary>
		/// OnIdleDelegate
		/// </summary>
		public delegate void OnIdleDelegate(
			StressMethod StressMethod);
		/// <summary>
		/// OnIdle
		/// </summary>
		public event OnIdleDelegate OnIdle = null;
		private Thread thisThread = null;
		/// <summary>
		/// Set by Stop and read by TimerCallback, both to take the exit path and to end the
		/// file-writing loop early.
		/// </summary>
		private bool isExit = false;
		public StressMethod StressMethod;
		/// <summary>
		/// Seconds between rounds, multiplied by 1000 for the timer, so 0 starts the next round
		/// right after the previous one.
		/// </summary>
		public int Interval;
		public double AllocMemMB;
		public double AllocFileMB;
		public string Filename;

		private System.Threading.Timer timer = null;
		public MemoryStressMethod MemoryStressMethod;
		public FileStressMethod FileStressMethod;

		public clsStressRunCtl() {
			StressMethod = StressMethod.None;
			Interval = 0;
			AllocMemMB = 0;
			AllocFileMB = 0;
			Filename = "";
			MemoryStressMethod = MemoryStressMethod.ManagedMemory;
			FileStressMethod = FileStressMethod.None;
		}
		/// <summary>
		/// メソッド
		/// </summary>
		public void Start() {
			this.thisThread = new Thread(
				new ThreadStart(this.ThreadProc));
			this.thisThread.Name = 
				this.StressMethod.ToString() + "Thread";
			this.thisThread.Start();
			// Raised on the caller's thread right after the worker starts, not when the first
			// round runs.
			if(this.OnStartedNotify != null){
				this.OnStartedNotify(
					this.StressMethod);
			}
		}
		public void Stop() {
			this.isExit = true;
			// isExit must already be true so this 10 ms tick takes the exit path and resumes the
			// suspended worker; without that resume the Join below would not return.
			this.timer.Change(10, 0);
			this.thisThread.Join();
			this.thisThread = null;
			this.timer.Dispose();
			
		}
		/// <summary>
		/// スレッドプロシージャ
		/// </summary>
		private void ThreadProc() {
			this.isExit = false;
			this.timer = new System.Threading.Timer(
				new System.Threading.TimerCallback(this.TimerCallback),
				this,
				this.Interval * 1000,
				0);
			this.thisThread.Priority = System.Threading.ThreadPriority.BelowNormal;
			// Stays suspended until the exit path of TimerCallback resumes it, after which
			// ThreadProc returns and the thread ends.
			this.thisThread.Suspend();
		}

		private byte[] mngMem = null;
		private IntPtr phGlobal = IntPtr.Zero;
		/// <summary>
		/// スレッドで動作するタイマにコールバックで呼ばれる
		/// this（呼び出し元）の動作は、状態の変化させるのも含めて極力状態フラグなどの変更で間接的に行うこと!!!!
		/// </summary>
		/// <param name="state"></param>
		private void TimerCallback(Object state) {
			clsStressRunCtl owner = (clsStressRunCtl)state;
			if (this.isExit){
				switch(this.StressMethod){
					case StressMethod.MemoryStress:
						this.mngMem = null;
						GC.Collect();
						if(this.phGlobal != IntPtr.Zero){
							Marshal.FreeHGlobal(this.phGlobal);
							this.phGlobal = IntPtr.Zero;
						}

						break;
					case StressMethod.FileStress:
						break;
				}
				if(owner.thisThread == null){
					Console.WriteLine("休止スレッドが予期しない状態で終了しました。");
				} else {
					owner.thisThread.Resume();
				}
				return;
			}

			Console.WriteLine("TimerCallback[{0}]: owner.StressMethod({1})", 
				System.DateTime.Now.ToString(), owner.StressMethod);
			// OnBusy and OnIdle are raised on the timer's thread-pool thread, not on the thread
			// that called Start.
			if(this.OnBusy != null){
				this.OnBusy(
					owner.StressMethod);
			}
			switch(this.StressMethod){
				case StressMethod.MemoryStress:
					// The previous round's block is dropped first, so at most one allocation,
					// managed or unmanaged, is held at a time.
					this.mngMem = null;
					GC.Collect();
					if (this.phGlobal != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(this.phGlobal);
						this.phGlobal = IntPtr.Zero;
					}
					try{
						// Megabytes to bytes, e.g. 1.5 gives 1572864. An AllocMemMB of 0 gives 0,
						// so the write to index -1 below throws, and the catch logs it.
						int nSize = (int)(this.AllocMemMB * 1024 * 1024);
						switch(this.MemoryStressMethod){
							case MemoryStressMethod.ManagedMemory:
								this.mngMem = new byte[nSize];
								this.mngMem[nSize- 1] = 1;
								break;
							case MemoryStressMethod.UnmanagedMemory:
								this.phGlobal = Marshal.AllocHGlobal(nSize);
								Console.WriteLine("phGlobal={0}", this.phGlobal);
								break;
						}
					}catch(Exception e){
						Console.WriteLine("{0}", e.ToString());
					}
					break;
				case StressMethod.FileStress:
					System.IO.StreamWriter w = null;
					try{
						if(System.IO.File.Exists(owner.Filename)){
							System.IO.File.Delete(owner.Filename);
						}
						w = System.IO.File.CreateText(owner.Filename);
						// 76797 bytes encode to 102396 Base64 characters, so each written line is
						// about 100 KB.
						int iSizeOfByte = 76797;
						byte[] bytes = new byte[iSizeOfByte];	//76797バイトは適当にヒットしたサイズです... (サイズは小さくしたので何バイトでもいいかもw)
						string st = Convert.ToBase64String(bytes);
						bytes = null;

						// Ten lines per megabyte, with the fraction truncated, e.g. AllocFileMB
						// 2.5 writes 25 lines, about 2.5 MB. The file is deleted and recreated
						// each round, so it never accumulates.
						int total1 = (int)(this.AllocFileMB * 10);
						for(int i = 0; i < total1; i++){
							// Checked between lines so a Stop during a long write ends this round
							// early.
							if(this.isExit){
								break;
							}
							w.WriteLine("{0}", st);
						}
					} catch(Exception e) {
						Console.WriteLine("{0}", e.ToString());
					} finally {
						if(w != null){
							w.Close();
						}
					}
					break;
			}
			if(this.OnIdle != null){
				this.OnIdle(
					owner.StressMethod);
			}
			// Skipped once Stop has set isExit; Stop's own 10 ms tick then runs the exit path.
			if(!this.isExit){
				owner.timer.Change(owner.Interval * 1000, 0);
			}
		}
	}
}
