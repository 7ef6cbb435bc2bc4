using System.Reflection;
using NUnit.Framework;
using MiraTo.Profile;
using eTiling.ProtectCheck;

namespace eTiling.Test
{
	[TestFixture]
	public class LicenceTests
	{
		/// <summary>
		/// With the licence stand-in ProtectChecker grants neither the camera (live or WinROOF) nor
		/// the stage (auto) option, and the start menu turns a saved camera or stage start mode
		/// into file mode (0).
		/// </summary>
		[Test]
		public void StandInRefusesCameraAndStageButStartsFileMode()
		{
			Assert.IsFalse(ProtectChecker.HasLiveOption || ProtectChecker.HasWinROOFLicense);
			Assert.IsFalse(ProtectChecker.HasAutoOption);

			Ini profile = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileStartUpMenu.ini"));
			int saved = profile.GetValue("StartMenu", "StartUpMode", 0);
			int display = profile.GetValue("StartMenu", "DontDisplayThisMenu", 0);
			MethodInfo getStartupMode = typeof(FormStartMenu).GetMethod("GetStartupMode", BindingFlags.NonPublic | BindingFlags.Static);
			try
			{
				profile.SetValue("StartMenu", "DontDisplayThisMenu", 1);
				foreach (int mode in new[] { 1, 2 })
				{
					profile.SetValue("StartMenu", "StartUpMode", mode);
					Assert.AreEqual(0, (int)getStartupMode.Invoke(null, null));
				}
			}
			finally
			{
				profile.SetValue("StartMenu", "StartUpMode", saved);
				profile.SetValue("StartMenu", "DontDisplayThisMenu", display);
			}
		}
	}
}
