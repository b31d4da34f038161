/*
 * Tracks one process's handle count, private memory and thread count, flags which of them changed
 * at the last refresh, can log changes, and runs an idle watch. On each refresh calcDelta takes
 * the previous and the new Process sample, adds the differences, sets the flags, appends a log
 * line when logging is on and something changed, and moves the CPU-time baseline. With idle
 * checking on, a stall in user CPU time opens an idle span and starts a thread that polls every
 * 500 ms and, after IdleInterval ms with no activity, runs the chosen action through
 * idleForceExec. That thread and the refresh caller share IdleCheck, IdleStartDateTime,
 * UserProcessorTime and the flags without locking.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace ProcessViewWinApp
{
    /// <summary>
    /// Process詳細情報
    /// </summary>
    public class clsProcInfo
    {
        // Processの状態を保存する
        public string HostName = "";                // "" - Localhost以外
        /// <summary>
        /// Looked up again by GetProcessOnSelectedHost together with HostName; an empty HostName or
        /// "." means this machine.
        /// </summary>
        public int ProcID = 0;
        public int HandleCount = 0;                 // Handle数
        /// <summary>
        /// In bytes, as Process.PrivateMemorySize gives them. An entry built from host and ID
        /// starts at 0, and calcDelta only adds differences, so it then holds the change since the
        /// entry was made; an entry built from a Process starts at the real value.
        /// </summary>
        public int PrivateMemorySize = 0;           // 使用メモリ
        public int ThreadCount = 0;                 // スレッド数
        // 表示色の切換デルタ変化で使用
        public bool HandleCountChanged = false;     // HandleCountに変化有り
        /// <summary>
        /// Each change flag holds only the result of the latest calcDelta, so it is true exactly
        /// when that refresh saw a difference; ThreadProc reads the flags as part of its idle test.
        /// </summary>
        public bool PrivateMemorySizeChanged = false;   // PrivateMemorySizeに変化有り
        public bool ThreadCountChanged = false;     // ThreadCountに変化有り
        // 保存
        public bool LoggingStarted = false;         // 保存中かどうか
        /// <summary>
        /// Must name a writable file before LoggingStarted is set, because AppendLogFile opens it
        /// on the next refresh that changes a value.
        /// </summary>
        public string LogFilename;                  // ログファイルパス
        // アイドル状態の検出
        public bool IdleCheck;                      // アイドル状態監視中
        public string ProcExecuteFilename;          // Idle時に実行するファイル名(またはコマンド名)
        public string ProcExecuteArgements;         // Idle時に実行するファイルのArguments
        public bool ProcExecuteRepeat;              // Idle時にプロセス実行を繰り返し実行
        /// <summary>
        /// Chooses the branch in idleForceExec; None and CheckProcExited start nothing.
        /// </summary>
        public ProcExecuteMethod ProcExecuteMethod;                 // Idle時に何かの実行メソッドの選択

        /// <summary>
        /// Compared in ThreadProc with the time since the idle span opened; idleCheckReset sets it
        /// back to 5000.
        /// </summary>
        public int IdleInterval;                    // Idle判定時間[msec]

        /// <summary>
        /// Baseline for detecting CPU activity; TimeSpan.Zero means no sample has been taken yet,
        /// and the next calcDelta adopts the new sample as the baseline.
        /// </summary>
        private TimeSpan UserProcessorTime;         // 対象プロセスCPU時間
        /// <summary>
        /// DateTime.MaxValue means no idle span is open; calcDelta opens one, and ThreadProc
        /// restarts it on any activity.
        /// </summary>
        private DateTime IdleStartDateTime;         // 動作Idle状態(CPU動いてない)開始

        public frmProcInfoView ProcInfoView = null;         // プロセス詳細ビューフォーム

        /// <summary>
        /// At most one idle loop per entry: calcDelta starts a new thread only when none is
        /// running, and joins and drops it once IdleCheck is off.
        /// </summary>
        private Thread idleThread = null;


        /// <summary>
        /// Constructor
        /// </summary>
        public clsProcInfo(string hostName, int procID)
        {
            // The counters start at zero, and resetInfo also clears the idle settings, so this
            // entry reports only what calcDelta adds after it is made.
            HostName = hostName;
            ProcID = procID;
            // その他初期化
            resetInfo();
            LoggingStarted = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public clsProcInfo(Process proc)
        {
            // プロセスからの情報取得
            HostName = proc.MachineName ?? "";    // Mono gives null for a process of this machine
            // The counters start at the process's present values, so later calls to calcDelta keep
            // them equal to the live values.
            ProcID = proc.Id;
            HandleCount = proc.HandleCount;
            PrivateMemorySize = proc.PrivateMemorySize;
            ThreadCount = proc.Threads.Count;
            //
            HandleCountChanged = false;
            PrivateMemorySizeChanged = false;
            ThreadCountChanged = false;
            LoggingStarted = false;
            // Idleチェック
            idleCheckReset();
            // Set after idleCheckReset because the reset zeroes it. A remote process gives no CPU time.
            if (HostName == "" || HostName == ".")
            {
                UserProcessorTime = proc.UserProcessorTime;
            }
        }
        // 対象のプロセスを取得する
        public Process GetProcessOnSelectedHost()
        {
            // Returns null when the lookup fails for any reason, the exception only being printed;
            // each call gives a new Process object.
            Process procInfo = null;
            try
            {
                if (HostName == "" || HostName == ".")
                {
                    procInfo = Process.GetProcessById(ProcID);
                    // Mono still answers for a local process that has ended; take it as not found.
                    if (procInfo.HasExited)
                    {
                        procInfo = null;
                    }
                }
                else
                {
                    procInfo = Process.GetProcessById(ProcID, HostName);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}", e);
            }
            return procInfo;
        }

        /// <summary>
        /// Destructor  終了処理
        /// </summary>
        ~clsProcInfo()
        {
            // Finalization runs the same clearing as resetInfo, which includes closing any open
            // ProcInfoView.
            resetInfo();
        }

        /// <summary>
        /// プロセス情報をクリアする
        /// </summary>
        public void resetInfo()
        {
            // Clears counters, flags and idle settings and closes the detail view; the list
            // manager calls this on each entry when it resets.
            HandleCount = 0;
            PrivateMemorySize = 0;
            ThreadCount = 0;
            HandleCountChanged = false;
            PrivateMemorySizeChanged = false;
            ThreadCountChanged = false;
            // プロセス情報窓が出ていれば終了する
            if (ProcInfoView != null)
            {
                // The view is closed before the reference is dropped, so no detail view stays open
                // for a cleared entry.
                ProcInfoView.Close();
                ProcInfoView = null;
            }
            // Idleチェック
            idleCheckReset();
        }

        /// <summary>
        /// デルタ変化を計算する
        /// </summary>
        public void calcDelta(Process procBefore, Process procNew)
        {
            // Applies the change between two samples instead of copying procNew's values. Example:
            // HandleCount 5, procBefore with 100 handles and procNew with 103 make HandleCount 8
            // and set HandleCountChanged; passing the same Process twice only clears the flags.
            int tmpDelta;

            // デルタ変化分を計算する
            // handle
            tmpDelta = procNew.HandleCount - procBefore.HandleCount;
            HandleCount += tmpDelta;
            if (tmpDelta != 0)
            {
                HandleCountChanged = true;
            }
            else
            {
                HandleCountChanged = false;
            }

            // PrivateMemorySize
            tmpDelta = procNew.PrivateMemorySize - procBefore.PrivateMemorySize;
            PrivateMemorySize += tmpDelta;
            if (tmpDelta != 0)
            {
                PrivateMemorySizeChanged = true;
            }
            else
            {
                PrivateMemorySizeChanged = false;
            }

            // Thread
            tmpDelta = procNew.Threads.Count - procBefore.Threads.Count;
            ThreadCount += tmpDelta;
            if (tmpDelta != 0)
            {
                ThreadCountChanged = true;
            }
            else
            {
                ThreadCountChanged = false;
            }

            // 値に変化がありlogging中のとき、ログファイルに記録する
            if (LoggingStarted == true)
            {
                // A line is written only on refreshes where at least one counter moved;
                // AppendLogFile rethrows its errors to this method's caller.
                if (HandleCountChanged == true || PrivateMemorySizeChanged == true || ThreadCountChanged == true)
                {
                    // ログファイルに記録する
                    AppendLogFile();
                }
            }
            // Idle
            // ちなみにシステムプロセスのIdleProcess_ProcIDは0
            if (IdleCheck)
            {
                // On the first sample after idleCheckStart the baseline is taken from procNew, so
                // the difference is zero and the idle span opens on this same refresh.
                if (UserProcessorTime == TimeSpan.Zero)
                {
                    UserProcessorTime = procNew.UserProcessorTime;
                }
                // A negative difference also counts as activity, because Duration below makes the
                // span absolute.
                TimeSpan diffTime = procNew.UserProcessorTime - UserProcessorTime;

                // A span is opened only when none is open; while one is open, this branch is
                // skipped and only ThreadProc restarts the span on activity.
                if (diffTime.Duration().TotalMilliseconds == 0 && IdleStartDateTime == DateTime.MaxValue)
                {
                    // CPU時間に変化なし
                    // Idle開始
                    IdleStartDateTime = DateTime.Now;
                    Console.WriteLine("[{0}]IdleStart={1}", procNew.Id, DateTime.Now);

                    // プロセス起動Threadを作成する
                    // 同じ起動先のプロセス実行はできないので無視する
                    if (idleThread == null || !idleThread.IsAlive)
                    {
                        // A new thread is started only when the previous one is missing or
                        // finished, so a second loop does not start while one is running.
                        idleThread = new Thread(new ThreadStart(this.ThreadProc));
                        idleThread.Name = "idle[" + procNew.Id.ToString() + "]Thread";
                        idleThread.Start();
                    }
                    else
                    {
                        Console.WriteLine("idle[{0}]Threadは起動済です。", procNew.Id);
                    }
                }
            }
            else
            {
                // Idle Thread終了
                if (idleThread != null)
                {
                    if (idleThread.IsAlive)
                    {
                        // Join waits until ThreadProc sees IdleCheck false at the top of its loop,
                        // which can take up to one 500 ms sleep plus any action being started.
                        idleThread.Join();
                    }
                    idleThread = null;
                }
            }
            // While idle checking is on, the baseline moves to the newest sample, so the next diff
            // covers one refresh interval. Only the idle check needs CPU time, which a remote
            // process does not give.
            if (IdleCheck)
            {
                UserProcessorTime = procNew.UserProcessorTime;
            }
        }

        /// <summary>
        /// Thread起動メソッド
        /// </summary>
        private void ThreadProc()
        {
            // Runs on idleThread until idle checking is turned off, the process is gone, a
            // one-shot action has run, or an exception occurs; all but the first also call
            // idleCheckStop. IdleThreadHandle stays false, so the loop ends only through break or
            // an exception.
            try
            {
                bool IdleThreadHandle = false;

                do
                {
                    if (IdleCheck == false)
                    {
                        break;
                    }

                    // プロセス情報取得
                    Process tmpProc = GetProcessOnSelectedHost();
                    // Null for a process that has ended; stop as the catch does.
                    if (tmpProc == null)
                    {
                        idleCheckStop();
                        break;
                    }
                    // Idle means user CPU time still equals the baseline that calcDelta moves on
                    // each refresh, and no counter changed at the last refresh.
                    if ((tmpProc.UserProcessorTime - UserProcessorTime).Duration().TotalMilliseconds == 0 &&
                        HandleCountChanged == false && PrivateMemorySizeChanged == false && ThreadCountChanged == false)
                    {
                        // Idle判定
                        DateTime idleStart = IdleStartDateTime;
                        // Example: with IdleInterval 5000 and a poll every 500 ms, the action runs
                        // on the first poll at least 5000 ms after the span opened, around the
                        // tenth quiet poll.
                        TimeSpan diffTime = DateTime.Now - idleStart;
                        // Duration makes the span absolute, so a clock step backwards also counts.
                        // MaxValue: a restart or reset has not opened a new span yet.
                        if (idleStart != DateTime.MaxValue && diffTime.Duration().TotalMilliseconds >= IdleInterval)
                        {
                            // ActionForLongerIdle
                            // IdleIntervalに到達
                            IdleStartDateTime = DateTime.Now;
                            Console.WriteLine("[{0}]IdleIntervalOver={1}", tmpProc.Id, DateTime.Now);
                            // idleForceExec returns at once if IdleCheck was cleared in the
                            // meantime.
                            idleForceExec();

                            // 状態変化がなければ、繰り返しのプロセス実行ならば継続する
                            if (ProcExecuteRepeat == false)
                            {
                                // One-shot mode: stopping also clears the action and the interval,
                                // so a later idleCheckStart needs them set again.
                                idleCheckStop(); // state7
                                break;
                            }
                            else
                            {
                                // Repeat mode reopens the span, so the action runs again after
                                // another IdleInterval of quiet.
                                IdleStartDateTime = DateTime.Now;
                            }
                        }
                    }
                    else
                    {
                        // Idle状態(no data process)以外(MemoryかThreadに変化を検出)したため、IdleStartDateTime<-DateTime.Now
                        IdleStartDateTime = DateTime.Now;
                        Console.WriteLine("[{0}.Thread]IdleCancel={1}", tmpProc.Id, DateTime.Now);
                    }
                    tmpProc.Dispose();

                    // Poll period; it also sets how long calcDelta's Join can wait.
                    Thread.Sleep(500);
                } while (IdleThreadHandle == false);
            }
            catch (Exception e)
            {
                // Any exception in a poll ends idle checking and clears its settings.
                idleCheckStop();
                Console.WriteLine("{0}", e.ToString());
            }
        }

        /// <summary>
        /// Logging中のため、ログファイルに情報を出力する処理
        /// </summary>
        public void AppendLogFile()
        {
            StreamWriter sw = null;
            try
            {
                if (File.Exists(LogFilename))
                {
                    sw = File.AppendText(LogFilename);
                }
                else
                {
                    sw = File.CreateText(LogFilename);
                }
                // Line layout: time, then [PID] followed by memory in KB, handles and threads
                // separated by slashes; for example 2097152 bytes is written as 2048.
                sw.WriteLine("{0}：[{1}]{2}/{3}/{4}",
                    DateTime.Now.ToString(), ProcID, PrivateMemorySize / (1024), HandleCount, ThreadCount);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}", e.ToString());
                // The error is printed and rethrown, so calcDelta's caller receives it; the
                // finally block still closes the writer.
                throw e;
            }
            finally
            {
                if (sw != null) sw.Close();
            }
        }

        /// <summary>
        /// メモリ/ハンドル/スレッド数に状態変化がないときに特定のプロセスを起動する機能
        /// </summary>
        public void idleCheckStart()
        {
            // Clears the span and the baseline so the next calcDelta starts afresh; the action,
            // interval and repeat fields keep whatever was set before this call.
            IdleStartDateTime = DateTime.MaxValue;
            UserProcessorTime = TimeSpan.Zero;
            IdleCheck = true;
        }

        /// <summary>
        /// Turns idle checking off through the full reset, which also restores the 5000 ms default
        /// and clears the action; a running idle thread leaves its loop at its next check.
        /// </summary>
        public void idleCheckStop()
        {
            idleCheckReset();
        }

        /// <summary>
        /// TimeOut時のプロセス実行メソッド
        /// ActionForLongerIdle
        /// </summary>
        public void idleForceExec()
        {
            // Does nothing once idle checking is off, so Refresh's call for a vanished process
            // acts only on entries still being watched.
            if (IdleCheck == false)
            {
                return; // state7
            }

            ProcessStartInfo psInfo = new ProcessStartInfo();
            // 実行メソッドで分岐処理
            switch (ProcExecuteMethod)
            {
                case (ProcessViewWinApp.ProcExecuteMethod.RunExe):
                    // Shell execution with the Open verb, so a document opens in its associated
                    // program as well as an executable being run.
                    psInfo.UseShellExecute = true;
                    psInfo.Verb = "Open";
                    psInfo.FileName = ProcExecuteFilename;
                    psInfo.Arguments = ProcExecuteArgements;
                    Process.Start(psInfo);
                    break;
                case (ProcessViewWinApp.ProcExecuteMethod.Logoff):
                    psInfo.UseShellExecute = true;
                    // Windows shutdown command: -l logs the user off and -s shuts the machine
                    // down.
                    psInfo.FileName = "shutdown.exe";
                    psInfo.Arguments = "-l";
                    Process.Start(psInfo);
                    break;
                case (ProcessViewWinApp.ProcExecuteMethod.OSShutdown):
                    psInfo.UseShellExecute = true;
                    psInfo.FileName = "shutdown.exe";
                    psInfo.Arguments = "-s";
                    Process.Start(psInfo);
                    break;
                // This case and None both start nothing.
                case (ProcessViewWinApp.ProcExecuteMethod.CheckProcExited):
                    break;
            }
        }

        /// <summary>
        /// Leaves idle checking off with default settings; Zero and MaxValue are the no-baseline
        /// and no-span markers that calcDelta and ThreadProc test.
        /// </summary>
        private void idleCheckReset()
        {
            // アイドル設定クリア
            IdleCheck = false;                          // アイドル設定無効
            IdleInterval = 5000;                        // デフォルト5秒
            UserProcessorTime = TimeSpan.Zero;
            IdleStartDateTime = DateTime.MaxValue;      // 初期起動中state
            ProcExecuteFilename = "";
            ProcExecuteArgements = "";
            ProcExecuteRepeat = false;
            ProcExecuteMethod = ProcessViewWinApp.ProcExecuteMethod.None;
        }
    }
}
