/*
 * Shows and sets the position of a filter block cassette: a drop-down lists the device's filter
 * blocks, and forward and reverse buttons step the cassette. SetDevice attaches the
 * position-change handler, UpdateFBCassetteInformation fills the list, and UpdateFBCassetteStatus
 * selects the entry whose number matches the device position. The position event reruns that
 * selection. Choosing an entry sends its number to the device, and isUpdating stops selections
 * made in code from being sent back.
 */
using eTiling.CustomControls;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace eTiling.Microscope
{
    /// <summary>
    /// フィルタブロックカセット制御コントロール
    /// </summary>
    public class MicFBCassetteControl : UserControl
    {
        /// <summary>
        /// Set while code changes the selection, so cmbFBCassette_SelectedIndexChanged does not
        /// treat it as a user choice.
        /// </summary>
        private bool isUpdating = false;

        private IContainer components = null;
        private GroupBox grpFBCassette;
        private Button btnFBCasseteForward;
        private Button btnFBCasseteReverse;
        private CustomComboBox cmbFBCassette;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MicFBCassetteControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// フィルタ―ブランカセットデバイスインターフェース
        /// </summary>
        private IFilterBlockCassette FilterBlockCassette { get; set; }

        #region Function

        /// <summary>
        /// デバイスを設定します。
        /// </summary>
        /// <param name="device">フィルタ―ブロックカセットデバイス</param>
        internal void SetDevice(IFilterBlockCassette device)
        {
            // Detaches from the previous device before replacing it, so a swapped-out cassette no
            // longer drives this control.
            if (FilterBlockCassette != null)
            {
                FilterBlockCassette.FBCassettePositionChanged -= new EventHandler(FBCassettePositionChanged);
            }
            FilterBlockCassette = device;
            if (FilterBlockCassette != null)
            {
                device.FBCassettePositionChanged += new EventHandler(FBCassettePositionChanged);
            }
        }

        /// <summary>
        /// フィルタ―ブロックカセットデバイスイベントハンドラーを設定・解除します。
        /// </summary>
        /// <param name="_isDelete">解除はTrue、登録はFalse</param>
        public void SetDeviceEventHandller(bool _isDelete)
        {
            // Does nothing without a device; removal matches because delegates for the same method
            // and instance compare equal.
            if (FilterBlockCassette != null)
            {
                var _device = FilterBlockCassette;
                if (_isDelete == false)
                {
                    _device.FBCassettePositionChanged += new EventHandler(FBCassettePositionChanged);
                }
                else
                {
                    _device.FBCassettePositionChanged -= new EventHandler(FBCassettePositionChanged);
                }
            }
        }

        /// <summary>
        /// フィルタ―ブランカセット情報を更新します。
        /// </summary>
        public void UpdateFBCassetteInformation()
        {
            bool saveIsUpdating = isUpdating;
            try
            {
                isUpdating = true;

                var device = this.FilterBlockCassette;
                if (device == null || !device.FBCassetteEnabled)
                {
                    grpFBCassette.Enabled = false;
                    return;
                }

                // The list is rebuilt from scratch on every call, which also drops the selection,
                // and isUpdating keeps that change from reaching the device.
                // UpdateFBCassetteStatus must run afterwards to select the current position.
                cmbFBCassette.Items.Clear();
                foreach (var fb in device.FilterBlocks)
                {
                    // Every block gets one entry, in device order, including disabled blocks,
                    // which display as "----".
                    FilterBlockItem item = new FilterBlockItem(fb);
                    cmbFBCassette.Items.Add(item);
                }
                grpFBCassette.Enabled = true;
            }
            finally
            {
                isUpdating = saveIsUpdating;
            }
        }

        /// <summary>
        /// フィルタ―ブランカセットの状態を更新します。
        /// </summary>
        public void UpdateFBCassetteStatus()
        {
            var device = this.FilterBlockCassette;
            // Without a device the selection stays as it was.
            if (device == null)
            {
                return;
            }

            bool saveIsUpdating = isUpdating;
            try
            {
                isUpdating = true;
                grpFBCassette.Enabled = device.FBCassetteEnabled;
                // Matches on FilterBlock.No, not on list index: if position 4 belongs to the third
                // entry, index 2 is selected. If no entry matches, the previous selection stays.
                int deviceValue = device.FBCassettePosition;
                for (int i = 0; i < cmbFBCassette.Items.Count; i++)
                {
                    if (((FilterBlockItem)cmbFBCassette.Items[i]).FilterBlock.No == deviceValue)
                    {
                        // Set under isUpdating, so the change handler does not command the
                        // cassette again.
                        cmbFBCassette.SelectedIndex = i;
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
        /// フィルタ―ブランカセットの状態変更（位置移動）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FBCassettePositionChanged(object sender, EventArgs e)
        {
            try
            {
                // Refresh errors are discarded so they do not propagate into the device code that
                // raised the event.
                UpdateFBCassetteStatus();
            }
            catch { }
        }

        /// <summary>
        /// フィルター正転するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFBCasseteForward_Click(object sender, EventArgs e)
        {
            var device = FilterBlockCassette;
            if (device == null) return;

            Cursor preWaitCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The list follows through the device's position event rather than being updated
                // here.
                device.ForwardFBCassette();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// フィルター反転させるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFBCasseteReverse_Click(object sender, EventArgs e)
        {
            var device = FilterBlockCassette;
            if (device == null) return;
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                device.ReverseFBCassette();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// フィルター値変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFBCassette_SelectedIndexChanged(object sender, EventArgs e)
        {
            var device = FilterBlockCassette;
            if (device == null) return;
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var item = (FilterBlockItem)cmbFBCassette.SelectedItem;
                // A missing or disabled block is not sent to the device; instead the list is reset
                // to the device's actual position.
                if (item != null && item.FilterBlock.Enabled)
                {
                    try
                    {
                        device.FBCassettePosition = item.FilterBlock.No;
                    }
                    catch (Exception ex)
                    {
                        ShowErrorMessage(ex.Message);
                        // After a rejected move, the selection goes back to where the device
                        // really is.
                        UpdateFBCassetteStatus();
                    }
                }
                else
                {
                    UpdateFBCassetteStatus();
                }
            }
            catch
            {
                // Errors from the status refresh calls above end here and are dropped.
                ;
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
		/// FilterBlockアイテム定義クラス
		/// </summary>
        private class FilterBlockItem
        {
            /// <summary>
            /// Wraps one filter block so the combo box can display it through ToString and hand it
            /// back through FilterBlock.
            /// </summary>
            private FilterBlock filterBlock;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="_filterBlock">BFLモデルクラス</param>
            public FilterBlockItem(FilterBlock _filterBlock)
            {
                filterBlock = _filterBlock;
            }

            /// <summary>
            /// BFLモデルクラス
            /// </summary>
            public FilterBlock FilterBlock
            {
                get { return filterBlock; }
            }

            /// <summary>
            /// 文字列出力関数
            /// </summary>
            /// <returns>文字列</returns>
            public override string ToString()
            {
                // Null or disabled blocks show as "----", and the selection handler refuses them.
                if (filterBlock == null || filterBlock.Enabled == false)
                {
                    return "----";
                }
                return filterBlock.Name;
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
            // Standard designer disposal of the component container.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated; ApplyResources supplies positions, sizes and text, and the list is
        /// drop-down only, so entries can be picked but not typed.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MicFBCassetteControl));
            this.grpFBCassette = new GroupBox();
            this.btnFBCasseteForward = new Button();
            this.btnFBCasseteReverse = new Button();
            this.cmbFBCassette = new CustomComboBox();
            this.grpFBCassette.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpFBCassette
            // 
            this.grpFBCassette.Controls.Add(this.btnFBCasseteForward);
            this.grpFBCassette.Controls.Add(this.btnFBCasseteReverse);
            this.grpFBCassette.Controls.Add(this.cmbFBCassette);
            resources.ApplyResources(this.grpFBCassette, "grpFBCassette");
            this.grpFBCassette.Name = "grpFBCassette";
            this.grpFBCassette.TabStop = false;
            // 
            // btnFBCasseteForward
            // 
            resources.ApplyResources(this.btnFBCasseteForward, "btnFBCasseteForward");
            this.btnFBCasseteForward.Name = "btnFBCasseteForward";
            this.btnFBCasseteForward.UseVisualStyleBackColor = true;
            this.btnFBCasseteForward.Click += new EventHandler(this.btnFBCasseteForward_Click);
            // 
            // btnFBCasseteReverse
            // 
            resources.ApplyResources(this.btnFBCasseteReverse, "btnFBCasseteReverse");
            this.btnFBCasseteReverse.Name = "btnFBCasseteReverse";
            this.btnFBCasseteReverse.UseVisualStyleBackColor = true;
            this.btnFBCasseteReverse.Click += new EventHandler(this.btnFBCasseteReverse_Click);
            // 
            // cmbFBCassette
            // 
            resources.ApplyResources(this.cmbFBCassette, "cmbFBCassette");
            this.cmbFBCassette.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbFBCassette.FormattingEnabled = true;
            this.cmbFBCassette.Name = "cmbFBCassette";
            this.cmbFBCassette.SelectedIndexChanged += new EventHandler(this.cmbFBCassette_SelectedIndexChanged);
            // 
            // MicFBCassetteControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.grpFBCassette);
            this.Name = "MicFBCassetteControl";
            resources.ApplyResources(this, "$this");
            this.grpFBCassette.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}
