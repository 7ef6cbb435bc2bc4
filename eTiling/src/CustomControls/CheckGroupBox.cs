/*
 * Composite control that draws a group box whose caption is a check box, and enables the framed
 * content only while the box is checked. The constructor adds the check box and a docked GroupBox.
 * At run time, OnControlAdded moves every other control added to this one into that inner
 * GroupBox, so checking the box enables or disables them together. The check box's CheckedChanged
 * and Click are re-raised with this control as sender, and Text and BackColor are copied onto the
 * check box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;

namespace eTiling.CustomControls
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner")]
    public class CheckGroupBox : Control
    {
        #region events

        /// <summary>
        /// チェックボックスをクリックしたとき発生します。
        /// </summary>
        public event EventHandler CheckBoxClick;

        /// <summary>
        /// チェックボックスの状態が変わったとき発生します。
        /// チェックボックスのCheckedChangedイベントと同じです。
        /// </summary>
        public event EventHandler CheckedChanged;

        #endregion

        private CustomCheckBox checkBox;
        private GroupBox groupBox;

        public CheckGroupBox()
            : base()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.Size = new Size(200, 100);

            // The check box is added before the group box, so it sits at the top of the z-order,
            // over the frame at the caption position.
            this.checkBox = new CustomCheckBox();
            this.checkBox.Text = this.Text;
            this.checkBox.AutoSize = true;
            this.checkBox.Location = new Point(6, 0);
            // With visual styles the caption uses the themed group box text color, so it matches a
            // normal group box title.
            if (Application.RenderWithVisualStyles == true)
            {
                VisualStyleRenderer renderer = new VisualStyleRenderer(VisualStyleElement.Button.GroupBox.Normal);
                this.checkBox.ForeColor = renderer.GetColor(ColorProperty.TextColor);
            }
            else
            {
                this.checkBox.ForeColor = this.ForeColor;
            }
            this.checkBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
            this.checkBox.Click += new EventHandler(checkBox_Click);
            this.Controls.Add(this.checkBox);

            this.groupBox = new GroupBox();
            this.groupBox.Dock = DockStyle.Fill;
            this.groupBox.Text = "";
            // A new check box is unchecked, so the content starts disabled.
            this.groupBox.Enabled = this.checkBox.Checked;
            this.Controls.Add(this.groupBox);
        }

        public bool Checked
        {
            get { return this.checkBox.Checked; }
            set { this.checkBox.Checked = value; }
        }

        public bool CheckBoxAutoSize
        {
            get { return this.checkBox.AutoSize; }
            set { this.checkBox.AutoSize = value; }
        }

        /// <summary>
        /// このControlの親コントロールのフォントの影響を受けつつチェックボックスのサイズを指定できます
        /// </summary>
        [Localizable(true)]
        public Size CheckBoxSize
        {
            get { return this.checkBox.Size; }
            set { this.checkBox.Size = value; }
        }

        #region 隠蔽

        /// <summary>
        /// このコントロールは特殊なので外部からのドラッグドロップを受け付けない
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set { base.AllowDrop = value; }
        }

        #endregion

        private static bool IsDesignMode
        {
            // True only when the host process name, upper-cased, is DEVENV; it is read anew on
            // each call.
            get { return Process.GetCurrentProcess().ProcessName.ToUpper().Equals("DEVENV"); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Guards calls that arrive before the constructor has created the check box.
            if (this.checkBox != null)
            {
                this.checkBox.Text = this.Text;
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            // In the designer the added control stays a direct child, and the internal parts are
            // pushed to the back so designed controls are not hidden behind them.
            if (IsDesignMode)
            {
                if (this.checkBox != null)
                {
                    this.checkBox.SendToBack();
                }
                if (this.groupBox != null)
                {
                    this.groupBox.SendToBack();
                }
                return;
            }

            // コントロール内部のGroupBoxに、ユーザが追加したコントロールを追加し、
            // ユーザから見たら、CheckGroupBoxそのものの子コントロールにあるように見せている。
            // （GroupBoxクラス自体は内部的な処理用とする。）
            if (e.Control == this.checkBox || e.Control == this.groupBox)
            {
                return;
            }
            // Adding to the inner group box makes it the control's parent, which takes the control
            // out of this control's collection.
            this.groupBox.Controls.Add(e.Control);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            this.checkBox.BackColor = this.BackColor;
        }

        void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.groupBox != null)
            {
                // Content follows the check state; after construction this is the only place that
                // changes it.
                this.groupBox.Enabled = this.checkBox.Checked;
            }
            // イベント配送
            if (this.CheckedChanged != null)
            {
                this.CheckedChanged(this, EventArgs.Empty);
            }
        }

        private void checkBox_Click(object sender, EventArgs e)
        {
            if (this.CheckBoxClick != null)
            {
                this.CheckBoxClick(this, EventArgs.Empty);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // GroupBoxのサイズ設定がチェックボックスに勝手に上書きされる件の対策。
            // 一度ドッキングを解除をして、再度セットすることで強制的にサイズ更新します。
            this.groupBox.Dock = DockStyle.None;
            this.groupBox.Dock = DockStyle.Fill;
        }
    }
}
