/*
 * Controls a fiber illumination path made of two optional devices: an epi shutter, opened and
 * closed by a checkbox, and an ND filter, whose transmissivity is picked from a drop-down. Either
 * device may be absent; the group stays enabled while at least one device is present and enabled,
 * and each part enables its own controls. The owner sets the devices, subscribes with
 * SetDeviceEventHandller(false), fills the list with UpdateFiberInformation, then shows state
 * through the two status methods, which device events rerun. The isUpdating flag stops changes
 * made in code from being sent back to the devices.
 */
using eTiling.CustomControls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using eTiling.Properties;

namespace eTiling.Microscope
{
    /// <summary>
    /// ファイバ照明制御コントロール
    /// </summary>
    public class MicFiberIlluminationsControl : UserControl
    {
        /// <summary>
        /// Set while code writes the checkbox or the selection; the input handlers return early
        /// while it is set.
        /// </summary>
        private bool isUpdating = false;
        /// <summary>
        /// Shared by all instances and scaled once by the first constructor; only openImage is
        /// tested, so both are assigned together.
        /// </summary>
        static private Bitmap openImage = null;
        static private Bitmap closeImage = null;

        private IContainer components = null;
        private GroupBox grpFiber;
        private Label lblND;
        private CustomComboBox cmbND;
        private CustomCheckBox chkShutter;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MicFiberIlluminationsControl()
        {
            InitializeComponent();
            if (openImage == null)
            {
                openImage = ApplicationScale.ScaleImage(Properties.Resources.shutter_open) as Bitmap;
                closeImage = ApplicationScale.ScaleImage(Properties.Resources.shutter_close) as Bitmap;
            }
        }

        /// <summary>
        /// エピ照明シャッターデバイスインターフェース
        /// </summary>
        private IEpiShutter EpiShutter { get; set; }

        /// <summary>
        /// NDフィルタデバイスインターフェース
        /// </summary>
        private INDFilter NDFilter { get; set; }

        #region Function

        /// <summary>
        /// エピ照明シャッターデバイスを設定します。
        /// </summary>
        /// <param name="device">エピ照明シャッターデバイス</param>
        internal void SetEpiShutter(IEpiShutter device)
        {
            // Only stores the device; subscription happens separately through
            // SetDeviceEventHandller.
            EpiShutter = device;
        }

        /// <summary>
        /// NDフィルタデバイスを設定します。
        /// </summary>
        /// <param name="device">NDフィルタデバイス</param>
        internal void SetNDFilter(INDFilter device)
        {
            NDFilter = device;
        }

        /// <summary>
        /// ファイバ(NDフィルタ、エピ照明シャッター)デバイスイベントハンドラーを設定・解除します。
        /// </summary>
        /// <param name="_isDelete">解除はTrue、登録はFalse</param>
        public void SetDeviceEventHandller(bool _isDelete)
        {
            // Each device is handled on its own, so a missing shutter does not stop the ND filter
            // from being subscribed, and the reverse also holds.
            if (EpiShutter != null)
            {
                var _device = EpiShutter;
                if (_isDelete == false)
                {
                    _device.EpiShutterStateChanged += new EventHandler(EpiShutterStateChanged);
                }
                else
                {
                    _device.EpiShutterStateChanged -= new EventHandler(EpiShutterStateChanged);
                }
            }
            if (NDFilter != null)
            {
                var _device = NDFilter;
                if (_isDelete == false)
                {
                    _device.NDFilterTransmissivityChanged += new EventHandler(NDFilterTransmissivityChanged);
                    // Both ND events lead to the same refresh.
                    _device.NDFilterEnableChanged += new EventHandler(NDFilterEnableChanged);
                }
                else
                {
                    _device.NDFilterTransmissivityChanged -= new EventHandler(NDFilterTransmissivityChanged);
                    _device.NDFilterEnableChanged -= new EventHandler(NDFilterEnableChanged);
                }
            }
        }

        /// <summary>
        /// ファイバ照明(NDフィルタ、エピ照明シャッター)の情報を更新します。
        /// </summary>
        public void UpdateFiberInformation()
        {
            bool saveIsUpdating = isUpdating;
            try
            {
                isUpdating = true;
                var devShutter = this.EpiShutter;
                var devFilter = this.NDFilter;
                // The group is disabled only when neither device is usable; for example, a missing
                // shutter with an enabled ND filter still leaves the group enabled, with only the
                // checkbox greyed out.
                if ((devShutter == null || !devShutter.EpiShutterEnabled) &&
                     (devFilter == null || !devFilter.NDFilterEnabled))
                {
                    grpFiber.Enabled = false;
                    return;
                }

                chkShutter.Enabled = devShutter != null && devShutter.EpiShutterEnabled;
                lblND.Enabled = devFilter != null && devFilter.NDFilterEnabled;
                cmbND.Enabled = devFilter != null && devFilter.NDFilterEnabled;

                // The list is cleared even when there is no ND filter, leaving it empty; with a
                // filter, each transmissivity becomes one entry in device order.
                cmbND.Items.Clear();
                if (devFilter != null)
                {
                    foreach (var trans in devFilter.Transmissivities)
                    {
                        var item = new NDFilterItem(trans);
                        cmbND.Items.Add(item);
                    }
                }
                grpFiber.Enabled = true;
            }
            finally
            {
                isUpdating = saveIsUpdating;
            }
        }

        /// <summary>
        /// エピ照明シャッターの状態を更新します。
        /// </summary>
        public void UpdateEpiShutterStatus()
        {
            var devShutter = this.EpiShutter;
            var devFilter = this.NDFilter;
            // Returns without a shutter, leaving the checkbox as it was; the ND filter is read
            // only to decide the group state.
            if (devShutter == null) return;

            bool saveIsUpdating = isUpdating;
            try
            {
                isUpdating = true;

                // The group state combines both devices so that refreshing the shutter does not
                // disable controls the ND filter still needs.
                grpFiber.Enabled = devShutter.EpiShutterEnabled || (devFilter != null && devFilter.NDFilterEnabled);
                bool isOpen = devShutter.IsEpiShutterOpend;
                // Written under isUpdating, so chkShutter_CheckedChanged does not issue another
                // open or close.
                chkShutter.Checked = isOpen;
                chkShutter.Image = (isOpen ? openImage : closeImage);
            }
            finally
            {
                isUpdating = saveIsUpdating;
            }
        }

        /// <summary>
        /// NDフィルタの状態を更新します。
        /// </summary>
        public void UpdateNDFilterStatus()
        {
            var devShutter = this.EpiShutter;
            var devFilter = this.NDFilter;
            if (devFilter == null) return;

            bool saveIsUpdating = isUpdating;
            try
            {
                isUpdating = true;

                // Uses the same combined rule as the shutter refresh: an unusable shutter with an
                // enabled filter still gives an enabled group.
                grpFiber.Enabled = (devShutter != null && devShutter.EpiShutterEnabled) || devFilter.NDFilterEnabled;
                lblND.Enabled = devFilter.NDFilterEnabled;
                cmbND.Enabled = devFilter.NDFilterEnabled;
                // Selects the entry whose Transmissivity.No equals the device value, not the entry
                // at that index; if nothing matches, the selection is unchanged.
                int deviceValue = devFilter.Transmissivity;
                for (int i = 0; i < cmbND.Items.Count; i++)
                {
                    if (((NDFilterItem)cmbND.Items[i]).Transmissivity.No == deviceValue)
                    {
                        cmbND.SelectedIndex = i;
                        break;
                    }
                }
            }
            finally
            {
                isUpdating = saveIsUpdating;
            }
        }

        #endregion Function

        #region Event

        /// <summary>
        /// ファイバ照明NDフィルタの状態変更（透過率変更）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NDFilterTransmissivityChanged(object sender, EventArgs e)
        {
            try
            {
                // Refresh errors are discarded so they do not propagate into the device code that
                // raised the event.
                UpdateNDFilterStatus();
            }
            catch { }
        }

        /// <summary>
        /// ファイバ照明NDフィルタの状態変更（有効・無効切替え）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NDFilterEnableChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateNDFilterStatus();
            }
            catch { }
        }

        /// <summary>
        /// エピ照明シャッターの状態変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EpiShutterStateChanged(object sender, EventArgs e)
        {
            try
            {
                // As with the ND events, refresh errors are discarded here.
                UpdateEpiShutterStatus();
            }
            catch { }
        }

        /// <summary>
        /// シャッターのスイッチイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkShutter_CheckedChanged(object sender, EventArgs e)
        {
            var devShutter = this.EpiShutter;
            // The shutter is switched whenever a shutter device is set.
            if (devShutter == null) return;
            // Also skipped while a status refresh is setting Checked.
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            // The wait cursor covers the shutter call; the finally block restores the previous
            // cursor even when the call fails.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (chkShutter.Checked)
                {
                    devShutter.OpenEpiShutter();
                }
                else
                {
                    devShutter.CloseEpiShutter();
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                // A failed open or close resets the checkbox to the shutter's real state; a
                // failure of that refresh is ignored.
                try { UpdateEpiShutterStatus(); }
                catch { }
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// ファイバー制御部NDフィルターデータ変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbND_SelectedIndexChanged(object sender, EventArgs e)
        {
            var devFilter = this.NDFilter;
            if (devFilter == null) return;
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var item = cmbND.SelectedItem as NDFilterItem;
                var trans = item.Transmissivity;
                // The device receives the entry's number, not its list index.
                devFilter.Transmissivity = trans.No;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                // After a rejected change, this reselects the entry that matches the device's
                // current value.
                try { UpdateNDFilterStatus(); }
                catch { }
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// エラーメッセージを表示します。
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
		private void ShowErrorMessage(string message)
        {
            // The owning form serves as both the dialog owner and the source of the caption.
            var window = this.FindForm();
            ETMessageBox.Show(window, message, window.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
		/// NDフィルターアイテム定義クラス
		/// </summary>
        private class NDFilterItem
        {
            /// <summary>
            /// Wraps one transmissivity so the combo box shows its Name and the handler can read
            /// back its No.
            /// </summary>
            private Transmissivity trans;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="_trans">NDフィルターデータ</param>
            public NDFilterItem(Transmissivity _trans)
            {
                trans = _trans;
            }

            /// <summary>
            /// NDフィルターデータ
            /// </summary>
            public Transmissivity Transmissivity
            {
                get { return this.trans; }
            }

            /// <summary>
            /// 文字列出力関数
            /// </summary>
            /// <returns>文字列</returns>
            public override string ToString()
            {
                // Null data displays with no text.
                if (trans == null)
                {
                    return "";
                }
                return trans.Name;
            }
        }

        #endregion Event

        #region Designer

        /// <summary>
        /// 使用中のリソースを解放します。
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄する場合はTrue</param>
        protected override void Dispose(bool disposing)
        {
            // Standard designer disposal of the component container; the static images are shared
            // and are not released.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated; ApplyResources supplies positions, sizes and text, and the ND list
        /// is drop-down only.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MicFiberIlluminationsControl));
            this.grpFiber = new GroupBox();
            this.lblND = new Label();
            this.cmbND = new CustomComboBox();
            this.chkShutter = new CustomCheckBox();
            this.grpFiber.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpFiber
            // 
            this.grpFiber.Controls.Add(this.lblND);
            this.grpFiber.Controls.Add(this.cmbND);
            this.grpFiber.Controls.Add(this.chkShutter);
            resources.ApplyResources(this.grpFiber, "grpFiber");
            this.grpFiber.Name = "grpFiber";
            this.grpFiber.TabStop = false;
            // 
            // lblND
            // 
            resources.ApplyResources(this.lblND, "lblND");
            this.lblND.Name = "lblND";
            // 
            // cmbND
            // 
            this.cmbND.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbND.FormattingEnabled = true;
            resources.ApplyResources(this.cmbND, "cmbND");
            this.cmbND.Name = "cmbND";
            this.cmbND.SelectedIndexChanged += new EventHandler(this.cmbND_SelectedIndexChanged);
            // 
            // chkShutter
            // 
            resources.ApplyResources(this.chkShutter, "chkShutter");
            this.chkShutter.Name = "chkShutter";
            this.chkShutter.UseVisualStyleBackColor = true;
            this.chkShutter.CheckedChanged += new EventHandler(this.chkShutter_CheckedChanged);
            // 
            // MicFiberIlluminationsControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.grpFiber);
            this.Name = "MicFiberIlluminationsControl";
            resources.ApplyResources(this, "$this");
            this.grpFiber.ResumeLayout(false);
            this.grpFiber.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}
