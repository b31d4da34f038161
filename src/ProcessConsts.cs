namespace ProcessViewWinApp
{
	#region ストレスの種類を表す列挙型

	/// <summary>
	///		ストレスメソッドの種類
	/// </summary>
	public enum StressMethod
	{
		/// <summary>
		/// 指定なし
		/// </summary>
		None,

		/// <summary>
		/// メモリの配置・解放を繰り返す方式
		/// </summary>
		MemoryStress,

		/// <summary>
		/// ファイルの読み書きを繰り返す方式
		/// </summary>
		FileStress
	}

	#endregion

	#region メモリストレスの種類を表す列挙型

	/// <summary>
	/// メモリストレスメソッドの種類
	/// </summary>
	public enum MemoryStressMethod
	{
		/// <summary>
		/// 指定なし
		/// </summary>
		None,

		/// <summary>
		/// .NetFrameworkのGCによって管理されるメモリ
		/// </summary>
		ManagedMemory,

		/// <summary>
		/// Global Heap上の管理外メモリ
		/// </summary>
		UnmanagedMemory,
	}

	#endregion

	#region ファイルストレスの種類を表す列挙型

	/// <summary>
	/// ファイルストレスメソッドの種類
	/// </summary>
	public enum FileStressMethod
	{
		/// <summary>
		/// 指定なし
		/// </summary>
		None,

		/// <summary>
		/// ファイルに書き込み
		/// </summary>
		WriteOnly,

		/// <summary>
		/// ファイルを読み書き
		/// </summary>
		WriteAfterRead
	}

	#endregion

	#region プロセス起動メソッドの列挙型

	/// <summary>
	///		プロセス起動メソッドを表す列挙型
	/// </summary>
	public enum ProcExecuteMethod
	{
		/// <summary>
		///		指定なし
		/// </summary>
		None,

		/// <summary>
		///		プロセス起動
		/// </summary>
		RunExe,

		/// <summary>
		///		OSシャットダウン
		/// </summary>
		OSShutdown,

		/// <summary>
		///		ログオフ
		/// </summary>
		Logoff,

		/// <summary>
		///		プロセス終了監視
		/// </summary>
		CheckProcExited
	}
	#endregion
}
