/*
 * Keeps one host's process list and a Hashtable mapping each process ID, as decimal text, to its
 * clsProcInfo. Refresh takes a new listing and compares it by ID with the previous one: survivors
 * get calcDelta and ModifyNotify, new processes get an entry and IncNotify, vanished ones run
 * their idle action, lose their entry and raise DecNotify, and a failed listing raises
 * EmptyNotify. Every event runs synchronously on the thread that calls Refresh. A second part
 * turns a reserve-list DataTable into clsResvProcInfo records and finds them by process name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;

namespace ProcessViewWinApp
{
    public class clsProcListMng
    {
        // デリゲート
        public delegate void IncNotifyDelegate(Process proc);
        public delegate void DecNotifyDelegate(Process proc);
        public delegate void ModifyNotifyDelegate(Process proc);
        public delegate void EmptyNotifyDelegate();

        // イベント
        public event IncNotifyDelegate IncNotify;
        public event DecNotifyDelegate DecNotify;
        public event ModifyNotifyDelegate ModifyNotify;
        public event EmptyNotifyDelegate EmptyNotify;

        // プロセス稼動状況管理
        public String HostName = "";
        // member
        private Process[] m_procListBefore = null;
        /// <summary>
        /// The key is Process.Id as decimal text, so 4321 becomes "4321"; the table is null until a
        /// listing succeeds.
        /// </summary>
        private Hashtable m_htMemory = null;        // UUID->メモリ等の数値

        // ●予約プロセス情報
        private clsResvProcInfo[] m_resvProcInfo = null;


        // construct/destruct
        public clsProcListMng()
        {
            // 前プロセス情報ハッシュテーブルを初期化

            Reset();
        }

        /// <summary>
        /// 監視プロセス情報をクリアする(指定対象ホストからの今のプロセス状況を再読み込みしたいケース)
        /// </summary>
        public void Reset()
        {
            // 保存領域確保済なら、個別情報をクリアしてから保存領域を解放する
            if (m_htMemory != null)
            {
                // Each old entry is cleared first, which closes its detail view and turns off its
                // idle check, before the table is dropped.
                int valKeys = m_htMemory.Keys.Count;
                IEnumerator ie = m_htMemory.Keys.GetEnumerator();
                for (int i = 0; i < valKeys; i++)
                {
                    ie.MoveNext();
                    string key = (string)ie.Current;
                    clsProcInfo proceInfo = (clsProcInfo)m_htMemory[key];
                    proceInfo.resetInfo();
                }
                m_htMemory.Clear();
                m_htMemory = null;
            }

            // プロセス情報ハッシュテーブルを再読み込み
            m_procListBefore = getProcessListOnSelectedHost();
            // A failed listing leaves both the list and the table null; Refresh rebuilds them
            // later, and GetProcInfoById returns null until then.
            if (m_procListBefore != null)
            {
                // 前回状態確保領域の用意
                m_htMemory = new Hashtable();
                // procs→hashtableをreserve(数値管理)
                bool chk;
                string uuid;
                foreach (System.Diagnostics.Process proc in m_procListBefore)
                {
                    chk = false;
                    uuid = "";
                    try
                    {
                        // Reading Id can throw for a process object that is no longer usable; such
                        // a process gets no entry.
                        uuid = proc.Id.ToString();
                        chk = true;
                    }
                    catch (System.Exception)
                    {
                    }
                    if (chk == true)
                    {
                        // Hashtableに追加
                        if (m_htMemory.Contains(uuid) == false)
                        {
                            // Entries made here start with zero counters, so calcDelta then tracks
                            // only the change since this reset.
                            clsProcInfo ProcInfo = new clsProcInfo(this.HostName, proc.Id);
                            m_htMemory.Add(uuid, ProcInfo);
                        }
                    }
                }
            }
        }

        // 対象ホストのプロセスリストを得る
        private Process[] getProcessListOnSelectedHost()
        {
            System.Diagnostics.Process[] procs = null;
            try
            {
                // An empty HostName or "." lists this machine, which is what the constructor's
                // first Reset uses.
                if (this.HostName == "" || this.HostName == ".")
                {
                    procs = Process.GetProcesses();
                }
                else
                {
                    // The name is resolved first; an unknown host throws and, like any other
                    // failure here, gives null.
                    System.Net.Dns.GetHostByName(this.HostName);
                    procs = Process.GetProcesses(this.HostName);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}", e);
            }
            return procs;
        }


        /// <summary>
        /// 監視プロセス情報を再読込(在籍チェック,変更点チェック,消滅チェックを行う)
        /// </summary>
        public void Refresh()
        {
            // プロセス情報ハッシュテーブルを再読み込み
            Process[] procListCurrent = getProcessListOnSelectedHost();
            // On any error the listing comes back as null, not an empty array; the previous list
            // is dropped and no other event is raised.
            if (procListCurrent == null)
            {
                this.m_procListBefore=null;
                if (EmptyNotify != null)
                {
                    // 対象ホストから受信できない場合、空リストになるので任務完了
                    EmptyNotify();
                }
                return;
            }
            // After a failed listing there is no baseline: clear the entries as Reset does and take
            // every process listed now as new, so that IncNotify shows each one again.
            if (m_procListBefore == null)
            {
                Reset();
                m_procListBefore = new Process[0];
                m_htMemory = new Hashtable();
            }
            // プロセス増減チェックと情報更新
            int procListCurrentCount = procListCurrent.Length;
            for (int i = 0; i < procListCurrentCount; i++)
            {
                // 実プロセスUUID
                string realUUID = procListCurrent[i].Id.ToString();

                try
                {
                    // 所属確認用
                    bool belongedUUID;

                    belongedUUID = false;

                    // Linear search of the previous list for each current process, so a refresh
                    // with n processes makes up to n×n comparisons.
                    int procListLength = m_procListBefore.Length;
                    for (int j = 0; j < procListLength; j++)
                    {
                        try
                        {
                            // An exception here, such as a missing table entry, counts the process
                            // as found, so it gets ModifyNotify and no new entry.
                            if (m_procListBefore[j].Id == procListCurrent[i].Id)
                            {
                                // このプロセスは以前から監視中。デルタ更新変化を求める
                                clsProcInfo proceInfo = (clsProcInfo)m_htMemory[realUUID];
                                // A surviving process is updated from the previous and current
                                // Process objects with the same ID.
                                proceInfo.calcDelta(m_procListBefore[j], procListCurrent[i]);
                                belongedUUID = true; // 所属状態を記録
                                break; // 比較を打ち切る
                            }
                        }
                        catch (Exception)
                        {
                            belongedUUID = true;
                        }
                    }

                    if (belongedUUID == false)
                    {
                        // Increaseした
                        // Increaseメソッド

                        clsProcInfo proceInfo = new clsProcInfo(procListCurrent[i]);
                        // Hashtable.Add throws if the ID is already in the table; the outer catch
                        // then prints it and the process raises no event on this refresh. The
                        // calcDelta call below passes the same object twice, so the new entry
                        // keeps its real values with every flag false.
                        m_htMemory.Add(realUUID, proceInfo);
                        Console.WriteLine("new id={0}", realUUID);
                        // デルタ変化
                        proceInfo.calcDelta(procListCurrent[i], procListCurrent[i]);

                        // IncNotify is raised after the entry exists, so a handler can fetch it
                        // with GetProcInfoById.
                        if (this.IncNotify != null)
                        {
                            // コールバック
                            this.IncNotify(procListCurrent[i]);
                        }
                    }
                    else if (this.ModifyNotify != null)
                    {
                        // コールバック
                        this.ModifyNotify(procListCurrent[i]);
                    }
                }
                catch (Exception e)
                {
                    // 例外キャッチ予備
                    Console.WriteLine("{0}", e.ToString());
                }
            }

            // 無くなったプロセス検出
            int beforeCount = m_procListBefore.Length;
            {
                // 無くなったプロセスがある
                for (int i = 0; i < beforeCount; i++)
                {
                    // A previous process counts as gone when no current process has its ID; an
                    // exception while comparing counts it as still present.
                    bool existed = false;
                    for (int j = 0; j < procListCurrentCount; j++)
                    {
                        try
                        {
                            if (m_procListBefore[i].Id == procListCurrent[j].Id)
                            {
                                existed = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            existed = true;
                        }
                    }

                    if (existed == false)
                    {
                        // 存在しないプロセスはbeforeにあった
                        string realUUID = m_procListBefore[i].Id.ToString();
                        // 片づけ行為(IdleCheckがまだ継続している場合IdleTimeoutを模倣する)
                        clsProcInfo proceInfo =(clsProcInfo)m_htMemory[realUUID];
                        // A process that vanished while idle checking was on runs its idle action
                        // once, as if the timeout had been reached. One whose entry could not be
                        // made has no idle check.
                        if (proceInfo != null)
                        {
                            proceInfo.idleForceExec();
                        }
                        // この監視中のプロセスは存在しない
                        m_htMemory.Remove(realUUID);
                        // Decreaseメソッド
                        if (DecNotify != null)
                        {
                            // コールバック
                            DecNotify(m_procListBefore[i]);
                        }
                    }
                }
            }
            // 最後に今回プロセスリストを前回プロセスリストに記録してから終了する
            m_procListBefore = null;
            // The current listing becomes the baseline for the next Refresh and is what
            // CurrentList returns.
            m_procListBefore = procListCurrent;
        }

        /// <summary>
        /// プロセスのIDを指定して情報を取り出す
        /// </summary>
        ///  <param name="id">プロセスのID</param>
        /// 
        public clsProcInfo GetProcInfoById(int id)
        {
            // Returns null for an unknown ID, and also while the table is null after a failed
            // listing, because the catch turns that lookup's exception into null.
            clsProcInfo tmpPI = null;
            try
            {
                tmpPI = (clsProcInfo)m_htMemory[id.ToString()];
            }
            catch (Exception)
            {
                tmpPI = null;
            }
            return tmpPI;
        }

        public clsProcInfo GetProcInfoById(string id)
        {
            // Same lookup with the ID already as text; only the plain decimal form, such as
            // "4321", matches a key, and a null id also gives null.
            clsProcInfo tmpPI = null;
            try
            {
                tmpPI = (clsProcInfo)m_htMemory[id];
            }
            catch (Exception)
            {
                tmpPI = null;
            }
            return tmpPI;
        }

        public Process[] CurrentList()
        {
            // Returns the stored array itself, or null after a failed listing.
            return m_procListBefore;
        }

        // DataTableを作る
        public DataTable MakeReserveListDataTable()
        {
            // Three columns, whose names MakeResvProcInfoListFromDataTable reads back, filled with
            // 10 default rows: enabled, chkResvDeleteOnStarted true and an empty name.
            DataTable reserveListDataTable = new DataTable();

            reserveListDataTable.TableName = "ReserveListDataTable";

            DataColumn dataColumn;
            DataRow myRow;

            // ResvEnabled(bool)
            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.Boolean");
            dataColumn.ColumnName = "chkResvEnabled";
            dataColumn.ReadOnly = false;
            dataColumn.Unique = false;
            dataColumn.AllowDBNull = false;
            reserveListDataTable.Columns.Add(dataColumn);

            // ResvDeleteOnStarted(bool)
            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.Boolean");
            dataColumn.ColumnName = "chkResvDeleteOnStarted";
            dataColumn.ReadOnly = false;
            dataColumn.Unique = false;
            dataColumn.AllowDBNull = false;
            reserveListDataTable.Columns.Add(dataColumn);

            // ResvProcName(String)
            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.String");
            dataColumn.ColumnName = "txResvProcName";
            dataColumn.ReadOnly = false;
            dataColumn.Unique = false;
            // Unlike the two bool columns, this one allows DBNull;
            // MakeResvProcInfoListFromDataTable casts the cell to string, so each name cell must
            // hold a string.
            reserveListDataTable.Columns.Add(dataColumn);

            //
            // データ作り
            for (int i = 0; i < 10; i++)
            {
                myRow = reserveListDataTable.NewRow();
                myRow["chkResvEnabled"] = true;
                myRow["chkResvDeleteOnStarted"] = true;
                myRow["txResvProcName"] = "";

                reserveListDataTable.Rows.Add(myRow);
            }

            return reserveListDataTable;
        }

        public void MakeResvProcInfoListFromDataTable(DataTable reserveListDataTable)
        {
            // dataSourceに10レコード固定
            int count = reserveListDataTable.Rows.Count;

            // Builds one record per row, whatever the row count, and replaces the previous list
            // only after every row has been read, so a cast failure leaves the old list in place.
            clsResvProcInfo[] resvPreInfo = new clsResvProcInfo[count];
            for (int i = 0; i < count; i++)
            {
                // レコード取出し
                DataRow record = reserveListDataTable.Rows[i];
                resvPreInfo[i] = new clsResvProcInfo();

                resvPreInfo[i].ResvEnabled = (bool)record["chkResvEnabled"];
                resvPreInfo[i].ResvDeleteOnStarted = (bool)record["chkResvDeleteOnStarted"];
                resvPreInfo[i].ResvProcName = (string)record["txResvProcName"];
            }
            m_resvProcInfo = resvPreInfo;
        }

        public clsResvProcInfo FindResvProcInfoByName(string procName)
        {
            // MakeResvProcInfoListFromDataTable must have run first, since the list is null until
            // then. Returns the first enabled record whose non-empty name equals procName exactly,
            // case included, or null; an empty procName never matches.
            int count = m_resvProcInfo.Length;
            for (int i = 0; i < count; i++)
            {
                if ((m_resvProcInfo[i].ResvEnabled == true) && (m_resvProcInfo[i].ResvProcName != "") &&
                    (m_resvProcInfo[i].ResvProcName == procName))
                {
                    return m_resvProcInfo[i];
                }
            }
            return null;
        }
    }
}
