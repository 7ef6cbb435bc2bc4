using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using eTiling.FileSelector;

namespace eTiling.Test
{
	[TestFixture]
	public class StartTests
	{
		/// <summary>
		/// The start menu as Main runs it after the licence step; its File button shows the main
		/// window in file mode and hides the menu. The file selector the button opens first is
		/// cancelled as soon as it is shown.
		/// </summary>
		[Test]
		public void StartMenuFileButtonShowsFileMode()
		{
			FormStartMenu.SetScale(Screen.PrimaryScreen);
			using (var menu = new FormStartMenu())
			using (var timer = new Timer { Interval = 100 })
			{
				int asked = 0;
				timer.Tick += (s, e) =>
				{
					foreach (Form selector in Application.OpenForms.OfType<FormFileSelecter>().ToArray())
					{
						asked++;
						selector.Close();
					}
				};
				timer.Start();
				menu.Show();
				((Button)menu.Controls["ultraButtonFile"]).PerformClick();

				Assert.AreEqual(1, asked);
				FormMain main = menu.FormMainInstance;
				Assert.IsTrue(main.Visible);
				Assert.AreEqual(FormMain.ViewingMode.File, main.CurrentViewingMode);
				Assert.IsFalse(menu.Visible);
				main.Close();
			}
		}
	}
}
