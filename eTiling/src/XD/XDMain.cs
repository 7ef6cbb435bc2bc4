/*
 * Starts the application: it turns on visual styles, optionally opens a log file, checks the
 * license, and picks the temporary folder. It then runs XDMainForm with that folder. When the form
 * closes and two arguments were given naming an existing file, it opens that file with its
 * associated program.
 */
using System;
using System.Windows.Forms;
using eTiling.ProtectCheck;
using eTiling.Resources;
using System.IO;
using Logging;
using MiraTo.Profile;

namespace eTiling.XD
{
	internal static class XDMain
	{
		private static void AppRun( string[] args )
		{
			Application.EnableVisualStyles();

			// ログを出してみる? 出してみない?
			Ini ini = new Ini( ApplicationSetting.CombineAppDataFolder( @"ProfileXd.ini" ) );
			if( ini.GetValue( "Debug", "Log", false ) )
			{
				// The timestamped name gives each run its own log file.
				string logDirectory = string.Format( @"{0}\Log\{1}.log",
					ApplicationSetting.AppDataFolder,
					DateTime.Now.ToString( @"yyyyMMdd-HHmmss" ) );
				FileInfo info = new FileInfo( logDirectory );
				// Creates the Log folder so InitializeFile can write into it.
				info.Directory.Create();

				TraceLog.InitializeFile( logDirectory );
			}
			// ライセンスのチェック。
			if( !ProtectChecker.HasApplicationLicense )
			{
				ETMessageBox.Show(
					MessageResource.LicenseFailedXD,
					TilingConfig.ApplicationTitle,
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error );
				// Without a license, no folder is prepared and no form is shown.
				return;
			}
			// ソフトウェアの中で参考マップと実際にタイリングする画像
			// をやり取りするフォルダを作って、終了時に削除します。

			// あらかじめパスが確定していたとき用。
			string temporaryPath = TemporaryFolder.Path;

			// 二つの引数(ファイル名と一時フォルダ名)が渡された時は。
			if( args.Length == 2 && !Directory.Exists( args[ 1 ] ) )
			{
				// 字引。とりあえず今は、空文字列とディレクトリを区別するみたい。
				if( args[ 1 ] == string.Empty )
				{
					// An empty second argument fails Directory.Exists and lands here, so the
					// default temporary folder is used.
					TemporaryFolder.Create();
				}
				else
				{
					// A named folder that does not exist yet is created and used.
					Directory.CreateDirectory( args[ 1 ] );
					temporaryPath = args[ 1 ];
				}
			}
			else if( args.Length == 2 && Directory.Exists( args[ 1 ] ) )
			{
				// An existing folder is used as given.
				temporaryPath = args[ 1 ];
			}
			else
			{
				TemporaryFolder.Create();
			}

			// Application.Run blocks until the main form closes, so the code below runs only after
			// that.
			Application.Run( new XDMainForm( temporaryPath ) );

			// 編集したいファイルが渡ってきた場合。
			if( args.Length == 2 && File.Exists( args[ 0 ] ) )
			{
				// Process を作ってくれるようです。
				System.Diagnostics.Process process1 =
					System.Diagnostics.Process.Start( args[ 0 ] );
				// 子 Process の Main Window handle が render されて入力待ちの
				// アイドル状態になるのを待つので、子プロセスが立ち上がった時に
				// 作業ウィンドウやその他視覚的なミスを防げます。
				if( process1 != null )
				{
					// Blocks until the started program reaches an idle input loop. Process.Start
					// returns null when no new process was started, hence the check.
					process1.WaitForInputIdle();
				}
			}
		}
	}
}
