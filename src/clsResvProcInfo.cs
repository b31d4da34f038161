/*
 * Plain record for one reserve-list row, filled from the table by clsProcListMng; a new instance
 * has ResvEnabled false, ResvDeleteOnStarted true and an empty ResvProcName.
 */
using System.Windows.Forms;

namespace ProcessViewWinApp
{
    /// <summary>
    /// 予約プロセスの情報
    /// </summary>
    public class clsResvProcInfo
    {
        // member変数
        public bool ResvEnabled;
        public bool ResvDeleteOnStarted;
        public string ResvProcName;

        // Constructor
        public clsResvProcInfo()
        {
            // 初期化
            ResvEnabled = false;
            ResvDeleteOnStarted = true;
            ResvProcName = "";
        }
    }
}
