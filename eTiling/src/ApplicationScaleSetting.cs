/*
 * Keeps one integer application scale and loads or stores it in an ini file under the application
 * data folder, so the value survives a restart. Reload overwrites the in-memory value and yields 0
 * when nothing is stored; Save writes the value back, and Dispose does nothing.
 */
using System;

namespace eTiling
{
	class ApplicationScaleSetting : IDisposable
	{
		// アプリケーション要素の倍率はプロファイルに保存され再起動後も効果があるため、プロファイル情報の保存先に影響を受けないように
		// 固定フォルダに保存する。
		private const string FileName = "ProfileApplicationScale.ini";
		private int applicationScale; // アプリケーションスケール

		public virtual void Dispose()
		{
		}

		public int ApplicationScale
		{
			get => applicationScale;
			set => applicationScale = value;
		}

		private string FilePath => ApplicationSetting.CombineAppDataFolder(FileName);

		public void Reload()
		{
			var ini = new MiraTo.Profile.Ini(FilePath);
			applicationScale = ini.GetValue("ApplicationScaleSetting", $"ApplicationScale", 0);
		}

		public void Save()
		{
			var ini = new MiraTo.Profile.Ini(FilePath);
			ini.SetValue("ApplicationScaleSetting", $"ApplicationScale", applicationScale);
		}
	}
}
