using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo.Profile;
using eTiling.Calibration;
using eTiling.CustomControls;
using eTiling.Microscope;

namespace eTiling.GateTests
{
	/// <summary>
	/// The microscope control of camera mode on the DummyMicroscope ([Microscope] Type=100), with
	/// MicroscopeManager enabled by this test's own call: HasMicroscopeOption stays refused.
	/// </summary>
	[TestFixture]
	public class MicroscopeTests
	{
		static void SetManager(string field, object value)
		{
			typeof(MicroscopeManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		}

		/// <summary>Turning the nosepiece selects the calibration set for the new objective.</summary>
		[Test]
		public void NosepieceSelectsCalibrationOfObjective()
		{
			new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini")).SetValue("Microscope", "Type", 100);
			var profile = new ProfileMicroscope();
			profile.Reload();
			SetManager("profileMicroscope", profile);
			SetManager("<MicroscopeTypes>k__BackingField", new[] { MicroscopeType.Dummy });
			SetManager("<Enabled>k__BackingField", true);
			CalibrationListPersister.Save(ApplicationSetting.CombineAppDataFolder("CalibrationLists.xml"),
				new[] { new CalibrationItem("x5", 2, 2, "um"), new CalibrationItem("x10", 1, 1, "um") }, null);
			MicroscopeSettingsPersister.Save(new MicroscopeSettings
			{
				Lenses = new[] { new Lens(1, "Lens1_x5", 5) { CalibrationName = "x5" }, new Lens(2, "Lens2_x10", 10) { CalibrationName = "x10" } }
			});
			var props = new CommonProperties();
			props.Load();
			using (FormMain form = TilingFactory.Instance.CreateFormMain())
			{
				form.Initialize(props);
				Assert.IsTrue(form.ChangeModeInputCamera());
				form.Show();
				form.InitMicroscope();
				((CustomCheckBox)form.Controls.Find("chkMicroscopeControl", true).Single()).Checked = true;
				Form control = Application.OpenForms.OfType<FormMicroscopeControl>().Single();
				ToolStripItem calibration = ((ToolStrip)form.Controls.Find("mnuTool", true).Single()).Items["cmbCalibrationList"];
				Assert.AreEqual("x5", calibration.Text);

				((Button)control.Controls.Find("btnNosepieceForward", true).Single()).PerformClick();
				Assert.AreEqual("x10", calibration.Text);
				form.Close();
			}
			MicroscopeManager.TerminateControl();
		}

		/// <summary>The window place the microscope profile saves is the one the persister reads.</summary>
		[Test]
		public void PersisterReadsWindowPlaceOfProfile()
		{
			var profile = new ProfileMicroscope();
			profile.Reload();
			profile.Location = new System.Drawing.Point(12, 34);
			profile.Save();
			Assert.AreEqual(profile.Location, ProfileMicroscopePersister.Load().Location);
		}

		/// <summary>
		/// A lens without a calibration keeps its depth of focus when the settings are saved and
		/// read back. The settings file is put back as it was afterwards.
		/// </summary>
		[Test]
		public void LensWithoutCalibrationKeepsDepthOfFocus()
		{
			string file = ApplicationSetting.CombineAppDataFolder("MicroscopeSettings.xml");
			byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
			try
			{
				MicroscopeSettingsPersister.Save(new MicroscopeSettings
				{
					Lenses = new[] { new Lens(1, "Lens1_x5", 5) { DepthOfFocus = 3.5 } }
				});
				Lens lens = MicroscopeSettingsPersister.Load().Lenses.Single();
				Assert.IsNull(lens.CalibrationName);
				Assert.AreEqual(3.5, lens.DepthOfFocus);
			}
			finally
			{
				if (before == null)
				{
					File.Delete(file);
				}
				else
				{
					File.WriteAllBytes(file, before);
				}
			}
		}
	}
}
