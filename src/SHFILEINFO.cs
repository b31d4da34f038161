using System;
using System.Runtime.InteropServices;

namespace ProcessViewWinApp
{
	/// <summary>
	///		Shell32 のAPIで参照する構造体
	/// </summary>
	public struct SHFILEINFO
	{ 
		
		/// <summary>
		///		アイコンのハンドル
		/// </summary>
		public IntPtr hIcon; 

		/// <summary>
		///		アイコンのインデックス
		/// </summary>
		public int iIcon; 

		/// <summary>
		///		アイコン属性値
		/// </summary>
		public uint dwAttributes; 

		/// <summary>
		///		ファイル名
		/// </summary>
		[MarshalAs(
			 UnmanagedType.ByValTStr, 
			 SizeConst = 260
			 )]
		public string szDisplayName; 

		/// <summary>
		///		種類
		/// </summary>
		[MarshalAs(
			 UnmanagedType.ByValTStr, 
			 SizeConst = 80
			 )]
		public string szTypeName; 
	};
}
