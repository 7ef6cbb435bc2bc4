/*
 * Works out, once per process in the static constructor, a manufacturer name, an OEM flag and a
 * cloud flag from the folder the executable runs in. A "$Manufacturer" file beside the executable
 * wins and skips every later check; otherwise the parent folder's name and files decide all three
 * values.
 */
using System.IO;
using System.Windows.Forms;

namespace eTiling
{
	internal static class ApplicationInfo
	{
		/// <summary>
		/// Gets 実行ファイルのパスに置かれたメーカー情報を持つファイルからメーカーの情報を取得します。
		/// </summary>
		private static readonly string manufacturer;
		private static readonly bool winROOFisCloud;
		private static readonly bool isOEM;

		static ApplicationInfo()
		{
			manufacturer = "";
			winROOFisCloud = false;
			isOEM = false;

			if (File.Exists(Path.Combine(Application.StartupPath, "$Manufacturer")))
			{
				using (var reader = new StreamReader(Path.Combine(Application.StartupPath, "$Manufacturer")))
				{
					// ReadLine gives null for an empty file, so Manufacturer can then be null; the
					// return below leaves isOEM and the cloud flag at false.
					manufacturer = reader.ReadLine();
				}
				return;
			}

			var directory = new DirectoryInfo(Application.StartupPath);
			if (directory.Parent != null)
			{
				// When the executable sits directly below a drive root, e.g. C:\App, the parent is
				// the root itself, so the name stays empty and isOEM stays false.
				if (directory.Parent.FullName != directory.Root.FullName)
				{
					manufacturer = directory.Parent.Name;

					// Case-insensitive: a parent folder named "Vendor" makes isOEM true, while one
					// containing either substring gets the fixed name instead.
					isOEM = !manufacturer.ToLower().Contains("welvania") && !manufacturer.ToLower().Contains("msui");
					if (!isOEM)
					{
						manufacturer = "Welvania Corporation";
					}
				}

			}
			// IsVs2005Ver always returns false, so this check always runs.
			if (IsVs2005Ver == false)
			{
				// WinROOFのクラウド接続
				var dir = directory.Parent;
				// Parent is null only when the startup folder is itself a root.
				if (dir != null && (dir.GetFiles("MSuite_*.exe").Length > 0))
				{
					winROOFisCloud = true;
				}
			}
		}

		public static string Manufacturer
		{
			get { return manufacturer; }
		}

		public static bool IsVs2005Ver
		{
			get { return false; }
		}

		public static bool WinROOFisCloud
		{
			get { return winROOFisCloud; }
		}

		public static bool IsOEM
		{
			get { return isOEM; }
		}
	}
}
