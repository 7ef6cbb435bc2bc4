/*
 * Manages a list of named calibrations, each with an X value, a Y value and a unit, in a dialog. A
 * fixed "default" row sits at index 0, and the list is loaded from and saved to an XML file in the
 * application data folder. Selecting a row copies it into the edit fields. Edits to the name and
 * unit are written straight back into the selected row. New rows come from an image-based
 * calibration dialog. OK rejects duplicate names before saving.
 */
using System;
using System.Collections.Generic;
using Size = System.Drawing.Size;
using System.Windows.Forms;
using FileDialog = System.Windows.Forms.FileDialog;
using eTiling.Utilities;

using eTiling.Imaging;
using eTiling.Calibration;
using MiraTo.Imaging.Persister;

namespace eTiling
{
    public partial class FormCalibrationManager : Form
    {
        /// <summary>
        /// These controls are built in InitializeComponent. The list columns are name, X, Y and
        /// unit in that order, so SubItems[1], [2] and [3] always mean X, Y and unit throughout
        /// this class.
        /// </summary>
        private GroupBox groupSelected;
        private ListView listCalibration;
        private ColumnHeader Unit;
        private Button buttonModify;
        private Button buttonDelete;
        private Button buttonInport;
        private Button buttonExport;
        private Button buttonNew;
        private GroupBox groupLine;
        private Button buttonOK;
        private Button buttonCancel;
        private TextBox textName;
        private Label labelName;
        private TextBox textValueX;
        private TextBox textValueY;
        private Label labelValue;
        private Label labelUnit;
        private Label labelX;
        private ColumnHeader CalibName;
        private ColumnHeader ValueX;
        private ColumnHeader ValueY;
        private Label labelY;
        private CustomControls.CustomComboBox comboUnit;

        /// <summary>
        /// Maps a unit combo index to the unit text stored in the list, so its nine entries must
        /// stay in the same order as the nine comboUnit items.
        /// </summary>
        private string[] _strUnit = new string[] { "pixel", "nm", "um", "mm", "cm", "m", "km", "inch", "mil" };

        /// <summary>
        /// Holds the index of the last row the user selected, or -1 before any selection.
        /// SaveCalibrationList reads it to record which row was selected.
        /// </summary>
        private int selectedIndex = -1;

        public FormCalibrationManager()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);

            // The default row is built here rather than loaded, and LoadCalibrationList skips any
            // "default" entry, so exactly one default row exists at index 0. With DecLength 3, the
            // format becomes "{0:f3}" and shows 1 as "1.000".
            ListViewItem newItem = new ListViewItem("default");
            newItem.SubItems.Add(string.Format("{0:f" + CalibrationFormat.DecLength.ToString() + "}", 1));
            newItem.SubItems.Add(string.Format("{0:f" + CalibrationFormat.DecLength.ToString() + "}", 1));
            newItem.SubItems.Add(_strUnit[0].ToString());
            this.listCalibration.Items.Insert(0, newItem);

            // This is the same file that buttonOK_Click writes, so the list persists between
            // sessions.
            string strFilePath = ApplicationSetting.CombineAppDataFolder("CalibrationLists.xml");
            LoadCalibrationList(strFilePath);

        }


        #region QuickStartAddNew
        /// <summary>
        /// クイックスタート機能から呼ばれる「最初から」ダイアログの新規追加を実行するメソッド
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <returns></returns>
        public DialogResult QuickStartAddNew(Form owner)
        {
            //既存のボタンclickイベント対策に引数のオーナーを渡す
            bool isAdd = this.AddNew(owner);
            // AddNew runs before the dialog is shown, so a cancelled image choice or calibration
            // never opens the manager. On success, the new row is already selected when ShowDialog
            // displays it.
            if (!isAdd)
            {
                return DialogResult.Cancel;
            }

            return this.ShowDialog(owner);
        }
        #endregion


        private void LoadCalibrationList(string strFilePath)
        {
            CalibrationItem selectedItem;
            CalibrationItem[] calibItems;
            // If loading fails, the list is left exactly as it was. Rows are appended rather than
            // replaced, so an import adds to the current entries.
            if (!CalibrationListPersister.Load(strFilePath, out calibItems, out selectedItem))
            {
                return;
            }

            foreach (var calibItem in calibItems)
            {
                //default 複数読み込まないようにここで対処
                if (calibItem.CalibrationName.Trim() == "default")
                    continue;

                ListViewItem newItem = new ListViewItem(calibItem.CalibrationName);
                newItem.SubItems.Add(calibItem.DisplayStringX);
                newItem.SubItems.Add(calibItem.DisplayStringY);
                newItem.SubItems.Add(calibItem.CalibrationUnit);
                this.listCalibration.Select();
                this.listCalibration.Focus();
                this.listCalibration.Items.Add(newItem);
            }

            // The item the file recorded as selected is reselected, or appended if no row matches.
            if (selectedItem != null)
            {
                this.SelectCalibrationValue(selectedItem);
            }
        }

        private void SaveCalibrationList(string strSaveFilePath, bool listSelectedItemSave)
        {
            CalibrationItem lastSelectedItem;
            // OK passes true, so the saved selection is the highlighted row. Export passes false,
            // so the selection is rebuilt from the edit fields and the combo's unit instead.
            if (listSelectedItemSave && this.selectedIndex >= 0)
            {
                lastSelectedItem = new CalibrationItem(this.listCalibration.Items[this.selectedIndex].Text, this.listCalibration.Items[this.selectedIndex].SubItems[1].Text, this.listCalibration.Items[this.selectedIndex].SubItems[2].Text, this.listCalibration.Items[this.selectedIndex].SubItems[3].Text);
            }
            else
            {
                lastSelectedItem = new CalibrationItem(this.textName.Text, this.textValueX.Text, this.textValueY.Text, this._strUnit[this.comboUnit.SelectedIndex]);
            }

            List<CalibrationItem> calibrationList = new List<CalibrationItem>();

            // Every row is written, including the default row at index 0.
            for (int i = 0; i < this.listCalibration.Items.Count; i++)
            {
                calibrationList.Add(new CalibrationItem(this.listCalibration.Items[i].Text, this.listCalibration.Items[i].SubItems[1].Text, this.listCalibration.Items[i].SubItems[2].Text, this.listCalibration.Items[i].SubItems[3].Text));
            }

            try
            {
                // Only a full disk is reported to the user. Any other exception from Save
                // propagates to the caller.
                CalibrationListPersister.Save(strSaveFilePath, calibrationList.ToArray(), lastSelectedItem);
            }
            catch (DiskFreeSpaceException ex)
            {
                ETMessageBox.Show(this, ex.Message, Resources.MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SelectCalibrationValue(CalibrationItem selectedItem)
        {
            //default 枠の初めに来るようになっているから0を直接指定
            if (selectedItem.CalibrationName == "default")
            {
                this.listCalibration.Items[0].Selected = true;
                return;
            }

            foreach (ListViewItem item in this.listCalibration.Items)
            {
                // Other rows must match on all four columns. A row with the same name but
                // different values does not count, and falls through to being appended.
                if (selectedItem.CalibrationName == item.Text && item.SubItems[1].Text == selectedItem.DisplayStringX && item.SubItems[2].Text == selectedItem.DisplayStringY && item.SubItems[3].Text == selectedItem.CalibrationUnit)
                {
                    item.Selected = true;
                    return;
                }
            }

            // A unit not found in _strUnit is stored as "pixel" (index 0) in the appended row.
            int unitIndex = Array.IndexOf(this._strUnit, selectedItem.CalibrationUnit);
            if (unitIndex < 0)
            {
                unitIndex = 0;
            }
            AddCalibrationValue(selectedItem.CalibrationName, selectedItem.CalibrationValueX, selectedItem.CalibrationValueY, unitIndex);
        }

        /// <summary>
        /// The values are formatted by CalibrationFormat for display. calibUnitIndex must be 0 to
        /// 8. Selecting the new row raises listCalibration_SelectedIndexChanged, which fills the
        /// edit fields from it.
        /// </summary>
        public void AddCalibrationValue(string calibName, double calibValueX, double calibValueY, int calibUnitIndex)
        {
            ListViewItem newItem = new ListViewItem(calibName);
            newItem.SubItems.Add(CalibrationFormat.FormatToDisplayValue(calibValueX));
            newItem.SubItems.Add(CalibrationFormat.FormatToDisplayValue(calibValueY));
            newItem.SubItems.Add(this._strUnit[calibUnitIndex].ToString());
            this.listCalibration.Select();
            this.listCalibration.Focus();
            this.listCalibration.Items.Add(newItem);
            newItem.Selected = true;
        }

        private void buttonNew_Click(object sender, System.EventArgs e)
        {
            this.AddNew(Owner);
        }

        /// <summary>
        /// Returns true only when an image was loaded and the calibration dialog ended with OK and
        /// a row was added. Every other path returns false.
        /// </summary>
        private bool AddNew(Form owner)
        {
            string strLoadFile;

            using (var fd = new OpenFileDialog())
            {
                fd.FileName = "";
                fd.Filter = Resources.MessageResource.ImageFilter;
                fd.FilterIndex = 4;
                fd.Title = Resources.MessageResource.SelectScaleImage;
                fd.RestoreDirectory = true;
                fd.CheckFileExists = true;
                fd.CheckPathExists = true;

                if (ShowFileDialogInvoker.ShowDialog(fd, owner) != DialogResult.OK)
                {
                    return false;
                }

                strLoadFile = fd.FileName;
            }

            ETImageData imageData = null;
            try
            {
                //16bit Tiff対応
                if (JaldanixImagePersister.GetFileTypeFromFileName(strLoadFile) == MiraTo.Imaging.JaldanixImageFileType.Tiff)
                {
                    using (var tiffImage = new MiraTo.Imaging.TiffImageData(strLoadFile))
                    {
                        if (tiffImage.ImagePixelFormat == MiraTo.JaldanixPixelFormat.BayerMosaicGB12)
                        {
                            try
                            {
                                tiffImage.LoadImageData();
                                // A zero data pointer after loading means nothing was read. The
                                // finally block still releases the TIFF data.
                                if (tiffImage.ImageData == IntPtr.Zero)
                                {
                                    return false;
                                }

                                imageData = new ETImageData(tiffImage.ImageWidth, tiffImage.ImageHeight, tiffImage.ImagePixelFormat);
                                MiraTo.Imaging.JaldanixCommon.JaldanixCopyImageData(tiffImage.ImageData, imageData.SrcImage);
                            }
                            finally
                            {
                                tiffImage.ReleaseImageData();
                            }
                        }
                    }
                }

                if (imageData == null)
                {
                    IntPtr handle = TilingUtility.LoadBitmapHandle(strLoadFile);
                    if (handle == System.IntPtr.Zero)
                    {
                        return false;
                    }

                    imageData = ETImageData.CreateFromDIB(handle);
                }

                //輝度比率のコピー
                imageData.DisplayRange = CommonProperties.DisplayRange;
                imageData.UpdateImage();

                List<string> calibrationNames = new List<string>(); //　追加リスト
                string defaultName = string.Empty;

                foreach (ListViewItem item in this.listCalibration.Items)
                {
                    string calibName = item.SubItems[this.CalibName.Index].Text;
                    calibrationNames.Add(calibName);
                }

                int cnt;
                // The search starts at the current row count and counts upward until a name is
                // free. Example: with rows "default", "Calibration1" and "Calibration3", the count
                // is 3. "Calibration3" is taken, so the name becomes "Calibration4".
                for (cnt = this.listCalibration.Items.Count; ; ++cnt)
                {
                    defaultName = "Calibration" + cnt;
                    if (calibrationNames.IndexOf(defaultName) < 0)
                    {
                        break;
                    }
                }

                //最初から　FormCalibration
                using (FormCalibration formCalibration = new FormCalibration(imageData.DisplayImage, defaultName, calibrationNames.ToArray()))
                {
                    if (formCalibration.ShowDialog(owner) == DialogResult.OK)
                    {
                        // FormCalibration yields a single value, and it is stored as both X and Y.
                        this.AddCalibrationValue(formCalibration.CalibrationName, formCalibration.CalibrationValue, formCalibration.CalibrationValue, formCalibration.CalibrationUnitIndex);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            finally
            {
                // The image is disposed on every exit path, including early returns and
                // exceptions.
                if (imageData != null)
                {
                    imageData.Dispose();
                }
            }
        }

        private void buttonDelete_Click(object sender, System.EventArgs e)
        {
            if (this.listCalibration.SelectedItems.Count == 0)
            {
                return;
            }
            ListViewItem deletedItem = this.listCalibration.SelectedItems[0];
            //default か選択されていないときは削除しない
            if (this.listCalibration.Items[0] == deletedItem)
            {
                return;
            }

            int index = deletedItem.Index;
            this.listCalibration.Items.Remove(deletedItem);

            this.listCalibration.Select();
            this.listCalibration.Focus();

            // 選択行（削除行）の DisplayIndex を削除後の行数に減算して妥当な範囲の項目を選択する。
            index = Math.Min(index, (this.listCalibration.Items.Count - 1));
            this.listCalibration.Items[index].Selected = true;
        }

        private void listCalibration_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.listCalibration.SelectedItems.Count > 0)
            {
                ListViewItem selectedItem = this.listCalibration.SelectedItems[0];
                this.textName.Text = selectedItem.Text;
                this.textValueX.Text = selectedItem.SubItems[1].Text;
                this.textValueY.Text = selectedItem.SubItems[2].Text;
                string strUnit = selectedItem.SubItems[3].Text;
                // The stored text "μm" is treated as "um" so that it maps to the right combo
                // entry.
                if (strUnit == "μm")
                {
                    strUnit = "um";
                }
                int indexUnit = Array.IndexOf(this._strUnit, strUnit);
                // An unknown unit falls back to index 0 ("pixel") in the combo.
                if (indexUnit < 0)
                {
                    indexUnit = 0;
                }
                this.comboUnit.SelectedIndex = indexUnit;

                // On the default row, the name cannot be edited and the unit cannot be changed.
                // Both are enabled again for every other row.
                if (this.listCalibration.Items[0] == selectedItem)
                {
                    this.textName.ReadOnly = true;
                    this.comboUnit.Enabled = false;
                }
                else
                {
                    this.textName.ReadOnly = false;
                    this.comboUnit.Enabled = true;
                }

                this.selectedIndex = selectedItem.Index;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.listCalibration.SelectedItems.Count == 0)
            {
                // Setting None keeps the dialog open even though buttonOK has DialogResult.OK.
                this.DialogResult = DialogResult.None;
                return;
            }

            //既に追加されている項目名であれば再度チェック
            List<string> calibrationNames = new List<string>(); //　追加リストに名前があるかチェックする

            foreach (ListViewItem item in this.listCalibration.Items)
            {
                string calibName = item.SubItems[this.CalibName.Index].Text;
                //default と default の後ろに空白の状態を区別しているからここで対策
                if (calibName.Trim() == "default")
                    calibName = calibName.Trim();

                if (calibrationNames.IndexOf(calibName) >= 0)
                {
                    // On the first duplicate, that row is selected and scrolled into view, and
                    // focus moves to the name box so the user can rename it. The dialog stays
                    // open.
                    ETMessageBox.Show(Resources.MessageResource.SameCalibrationName, Resources.MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.DialogResult = DialogResult.None;

                    item.Selected = true;
                    this.listCalibration.EnsureVisible(item.Index);
                    this.textName.Focus();
                    return;
                }
                calibrationNames.Add(calibName);
            }

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            string strFilePath = ApplicationSetting.CombineAppDataFolder("CalibrationLists.xml");
            // The file is saved only after every name has proved unique.
            this.SaveCalibrationList(strFilePath, true);
        }

        private void textName_TextChanged(object sender, EventArgs e)
        {
            if (this.listCalibration.SelectedItems.Count > 0)
            {
                // Each keystroke renames the selected row immediately. Duplicate names are caught
                // only when OK is pressed.
                this.listCalibration.SelectedItems[0].Text = this.textName.Text;
            }
        }

        private void comboUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listCalibration.SelectedItems.Count > 0)
            {
                ListViewItem selectedItem = this.listCalibration.SelectedItems[0];
                string strUnit = this._strUnit[this.comboUnit.SelectedIndex];
                //文字列がμmの時にむりやり書き換えるのはやめる
                if (strUnit != "um" || selectedItem.SubItems[3].Text != "μm")
                {
                    selectedItem.SubItems[3].Text = strUnit;
                }

            }
        }

        private void buttonInport_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog =
                new OpenFileDialog();
            // デフォルト名
            openFileDialog.FileName = "";
            //ファイルフィルタを設定
            //フィルタリング文字列を登録
            openFileDialog.Filter = Resources.MessageResource.XmlFilter;
            //デフォルト文字列を設定
            openFileDialog.FilterIndex = 1;

            // タイトル
            openFileDialog.Title = Resources.MessageResource.SelectCalibFile;
            // ディレクトリを復元する
            openFileDialog.RestoreDirectory = true;

            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;

            // An imported file is merged into the current list by LoadCalibrationList. Its
            // "default" entry is skipped, and its recorded selection is applied.
            if (ShowFileDialogInvoker.ShowDialog(openFileDialog) == DialogResult.OK)
            {
                LoadCalibrationList(openFileDialog.FileName);
            }
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog =
                new SaveFileDialog();
            // デフォルト名
            saveFileDialog.FileName = "";

            // ファイルフィルタを設定
            // フィルタリング文字列を登録
            saveFileDialog.Filter = Resources.MessageResource.XmlFilter;
            // デフォルト文字列を設定
            saveFileDialog.FilterIndex = 1;

            // タイトル
            saveFileDialog.Title = Resources.MessageResource.SelectCalibFile;
            // ディレクトリを復元する
            saveFileDialog.RestoreDirectory = true;


            if (ShowFileDialogInvoker.ShowDialog(saveFileDialog) == DialogResult.OK)
            {
                // Exports every row, with the last selection taken from the edit fields rather
                // than from selectedIndex.
                SaveCalibrationList(saveFileDialog.FileName, false);
            }
        }
    }
}
