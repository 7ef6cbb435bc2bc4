/*
 * Lists the coordinate systems held by a StageCalibrationManager and lets the user delete, import
 * and export them. Initialize must run after construction to supply the managers and fill the
 * list. List rows stay index-aligned with the manager's entries. Import and export run from the
 * file dialogs' FileOk events, and each completed delete or import ends with calibManager.Save().
 */
using System;
using System.Windows.Forms;
namespace eTiling.Stage
{
	/// <summary>
	/// 登録座標一覧ダイアログ
	/// </summary>
	internal partial class CoordinatesForm : Form
	{
		#region コンストラクタ & 初期化
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CoordinatesForm()
		{
			InitializeComponent();
			ApplicationUIControlFont.SetApplicationFont(this);

			ApplicationScale.AutoFormScale(this);
		}

		/// <summary>
		/// Call this before the dialog is used, because every handler dereferences calibManager,
		/// which stays null until then.
		/// </summary>
		public void Initialize(StageCalibrationManager calibManager, ScanningManager scanManager)
		{
			this.calibManager = calibManager;
			this.scanManager = scanManager;

			ShowCoordinates();
		}

		/// <summary>
		/// 座標を一覧に表示する
		/// </summary>
		private void ShowCoordinates()
		{
			this.coordinatesList.Items.Clear();

			// Rows are added in manager index order, so row i shows GetCoordinates(i);
			// deleteButton_Click relies on this to map a selected row to a manager index.
			for (int i = 0; i < this.calibManager.CoordinatesNames.Length; i++) {
				var item = new ListViewItem(this.calibManager.GetCoordinates(i).CalibrationName);

				this.coordinatesList.Items.Add(item);
			}
		}
		#endregion

		#region イベント
		#region 削除
		/// <summary>
		/// 削除ボタンクリック
		/// </summary>
		private void deleteButton_Click(object sender, EventArgs e)
		{
			// 選択されていない場合は無視
			if (this.coordinatesList.SelectedItems.Count == 0)
				return;

			// MultiSelect is false, so at most one row is selected and index 0 is the only one.
			var index = this.coordinatesList.SelectedIndices[0];

			var coordinates = this.calibManager.GetCoordinates(index);

			// 現在の座標系は削除できない
			if (index == this.calibManager.CurrentCoordinatesIndex) {
				ETMessageBox.Show(eTiling.Resources.MessageResource.CannotDeleteSelectedCoordinates, TilingConfig.ApplicationTitle);
				return;
			}

			// 元座標系は削除できない
			if (this.scanManager.Positions.Length != 0 && coordinates.CalibrationName == this.scanManager.OriginalCoordinates.CalibrationName && coordinates.Equals(this.scanManager.OriginalCoordinates)) {
				ETMessageBox.Show(eTiling.Resources.MessageResource.CannotDeleteAttatchedCoordinates, TilingConfig.ApplicationTitle);
				return;
			}

			if (ETMessageBox.Show(eTiling.Resources.MessageResource.DeleteCoordinates, eTiling.Resources.MessageResource.DeleteCoordinatesCaption, MessageBoxButtons.YesNo) == DialogResult.Yes) {
				// The manager entry and the list row are removed at the same index so the two stay
				// aligned for later deletes.
				this.calibManager.RemoveAt(index);

				this.coordinatesList.Items.RemoveAt(index);

				this.calibManager.Save();
			}
		}
		#endregion

		#region インポート
		/// <summary>
		/// インポートボタンクリック
		/// </summary>
		private void importButton_Click(object sender, EventArgs e)
		{
			// 指定ファイル読込み
			this.openFileDialog.ShowDialog(this);
		}

		/// <summary>
		/// 指定ファイル読込みOKイベント
		/// </summary>
		private void openFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try {
				var currentCoordinates = this.calibManager.CurrentCoordinates;

				var tempCalibManager = new StageCalibrationManager();

				tempCalibManager.Load(this.openFileDialog.FileName);

				// Names start as the existing ones and grow with each import, so CancelRepeat
				// checks every imported name against existing and earlier imported names.
				var names = new System.Collections.Generic.List<string>();

				names.AddRange(this.calibManager.CoordinatesNames);

				for (int i = 0; i < tempCalibManager.CoordinatesNames.Length; i++) {
					var coordinates = tempCalibManager.GetCoordinates(i);

					coordinates.CalibrationName = NameRepeatCanceller.CancelRepeat(coordinates.CalibrationName, names.ToArray());

					this.calibManager.AddCoordinates(coordinates);

					names.Add(coordinates.CalibrationName);
				}

				this.calibManager.Save();
			}
			catch (Exception ex) {
				// On failure, entries already added stay in calibManager but are not saved, and
				// ShowCoordinates below still refreshes the list from the manager.
				Logging.TraceLog.WriteExceptionInfo(ex);
			}

			ShowCoordinates();
		}
		#endregion

		#region エクスポート
		/// <summary>
		/// エクスポートボタンクリック
		/// </summary>
		private void exportButton_Click(object sender, EventArgs e)
		{
			// 指定ファイル保存
			this.saveFileDialog.ShowDialog(this);
		}

		/// <summary>
		/// 指定ファイル保存OKイベント
		/// </summary>
		private void saveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try {
				// Writes all of calibManager's coordinates to the chosen path; a failure is only
				// logged, with no message shown.
				this.calibManager.Save(this.saveFileDialog.FileName);
			}
			catch (Exception ex) {
				Logging.TraceLog.WriteExceptionInfo(ex);
			}
		}
		#endregion
		#endregion
	}
}
