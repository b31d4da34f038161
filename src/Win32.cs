using System;
using System.Runtime.InteropServices;

namespace ProcessViewWinApp
{
	/// <summary>
	///		Win32アプリケーションで使用する外部宣言等
	/// </summary>
	internal class Win32
	{
		#region プロパティ

		/// <summary>
		///		アイコン取得
		/// </summary>
		public const uint SHGFI_ICON = 0x000000100;     // get icon

		/// <summary>
		///		大アイコン
		/// </summary>
		public const uint SHGFI_LARGEICON = 0x000000000;

		/// <summary>
		///		小アイコン
		/// </summary>
		public const uint SHGFI_SMALLICON = 0x000000001;

		#endregion

		#region メソッド

		/// <summary>
		///		アイコンを取得します。
		/// </summary>
		/// <param name="pszPath">取得する際のパス</param>
		/// <param name="dwFileAttributes">属性ディスクリプタ</param>
		/// <param name="psfi">属性を取得する際に参照する構造体</param>
		/// <param name="cbSizeFileInfo">取得するデータの長さ</param>
		/// <param name="uFlags">アイコンの取得属性</param>
		/// <returns>成功した場合はアイコンへのポインタ</returns>
		[DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
		public static extern IntPtr SHGetFileInfo(
			string pszPath,
			uint dwFileAttributes,
			ref SHFILEINFO psfi,
			uint cbSizeFileInfo,
			uint uFlags);

		/// <summary>
		///		アイコンを破棄します。
		/// </summary>
		/// <param name="hIcon">破棄するアイコンのハンドル</param>
		/// <returns>成功した場合はtrue</returns>
		[DllImport("user32.dll", EntryPoint = "DestroyIcon")]
		public static extern bool DestroyIcon(IntPtr hIcon);

		#endregion
	}
}
