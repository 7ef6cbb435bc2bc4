/*
 * Edits a stage operation device parameter in a dialog: each speed text box is bound to the
 * initial speed or acceleration of one speed object, and radio buttons are bound to the X, Y and Z
 * move directions and the selected XY and Z speeds. The constructor copies the parameter's current
 * values into the controls before OnLoad wires any change handlers, so that filling the form
 * writes nothing back. After that, valid text and radio changes are written straight into the
 * shared parameter object as the user edits. OK re-validates every speed box and closes only if
 * all pass, and closing releases the text watchers and the parameter event subscriptions.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using eTiling.CustomControls;
#endregion

namespace eTiling.Stage.OperationDevice
{
    public partial class FormStageOperationDeviceParameter : Form
    {
        #region Control class

        /// <summary>
        /// 速度を編集するためのコントロールをまとめたクラスです。
        /// </summary>
        private class SpeedControl : IDisposable
        {
            /// <summary>
            /// 値の種類を定義した定数です。
            /// </summary>
            public enum SpeedValue
            {
                /// <summary>
                /// 速度の初速を表します。
                /// </summary>
                Low,
                /// <summary>
                /// 速度の加速度を表します。
                /// </summary>
                Accel
            }

            /// <summary>
            /// 速度オブジェクトを取得します。
            /// </summary>
            private readonly StageOperationDeviceParameter.Speed speed;
            /// <summary>
            /// テキストを編集するテキストボックスです。
            /// </summary>
            private readonly TextBox textBox;
            /// <summary>
            /// 編集する値の種類を取得します。
            /// </summary>
            private readonly SpeedValue speedValue;
            /// <summary>
            /// テキスト変化監視オブジェクトを取得または設定します。
            /// </summary>
            private TextChangeWatcher textChangeWatcher;

            /// <summary>
            /// SpeedControl オブジェクトを初期化します。
            /// </summary>
            /// <param name="speed">コントロールが表す速度オブジェクトを指定します。</param>
            /// <param name="textBox">値の編集に使われるテキストボックスを指定します。</param>
            /// <param name="speedValue">テキストボックスで編集される値の種類を指定します。</param>
            public SpeedControl(StageOperationDeviceParameter.Speed speed, TextBox textBox,
              SpeedValue speedValue)
            {
                // The speed object is shared: two SpeedControls, one for Low and one for Accel,
                // are built over each Speed instance, and each writes only its own field.
                this.speed = speed;
                this.textBox = textBox;
                this.speedValue = speedValue;
                switch (this.speedValue)
                {
                    // The text box is filled before the watcher exists, so this initial value is
                    // not seen by textChangeWatcher_TextChanged.
                    case SpeedValue.Low:
                        this.textBox.Text = this.speed.Low.ToString();
                        break;
                    case SpeedValue.Accel:
                        this.textBox.Text = this.speed.Accel.ToString();
                        break;
                }
                // Subscribing after the text is set means only later user edits reach the handler.
                textChangeWatcher = new TextChangeWatcher(this.textBox);
                textChangeWatcher.TextChanged += textChangeWatcher_TextChanged;
            }

            /// <summary>
            /// テキスト変化の監視を終了し、リソースを解放します。
            /// </summary>
            public void Dispose()
            {
                // The null check makes a repeated Dispose harmless, because the first call clears
                // the field.
                if (textChangeWatcher != null)
                {
                    // The handler is unsubscribed before disposing so that no text change can
                    // reach this control once it is released.
                    textChangeWatcher.TextChanged -= textChangeWatcher_TextChanged;
                    textChangeWatcher.Dispose();
                    textChangeWatcher = null;
                }
            }

            /// <summary>
            /// テキスト編集に使われるテキストボックスを取得します。
            /// </summary>
            public TextBox TextBox
            {
                // btnOK_Click uses this box to find the tab page that holds a failing value and to
                // move focus onto it.
                get { return textBox; }
            }


            /// <summary>
            /// 値の代入を適用します。代入チェックに失敗した場合は例外が発生します。
            /// </summary>
            public void Apply()
            {
                // Abort is held true for the whole apply and reset in the finally block, so it is
                // lowered again even when validation throws.
                textChangeWatcher.Abort = true;
                try
                {
                    // Rejecting here surfaces text that the live handler silently skipped; for
                    // example "0", "-3", "abc" or a value too large for int all fail and raise
                    // InvalidStageSpeed.
                    if (!Validate())
                    {
                        throw new Exception(Resources.MessageResource.InvalidStageSpeed);
                    }

                    switch (speedValue)
                    {
                        // Editing the initial speed also sets High to the same number, so for
                        // example "250" leaves Low = 250 and High = 250.
                        case SpeedValue.Low:
                            speed.Low = int.Parse(textBox.Text);
                            speed.High = speed.Low;
                            break;
                        case SpeedValue.Accel:
                            speed.Accel = int.Parse(textBox.Text);
                            break;
                    }
                }
                finally
                {
                    textChangeWatcher.Abort = false;
                }
            }


            /// <summary>
            /// テキストが変化したときの処理を行います。
            /// </summary>
            /// <param name="sender">Object that raised the event.</param>
            /// <param name="e">Event data.</param>
            private void textChangeWatcher_TextChanged(object sender, ValuedEventArgs<Control> e)
            {
                // Invalid text is ignored rather than reported, so while the user types an invalid
                // value the speed keeps the last valid number until Apply rejects it.
                if (Validate())
                {
                    switch (speedValue)
                    {
                        // Same write as in Apply, with High kept equal to Low.
                        case SpeedValue.Low:
                            speed.Low = int.Parse(textBox.Text);
                            speed.High = speed.Low;
                            break;
                        case SpeedValue.Accel:
                            speed.Accel = int.Parse(textBox.Text);
                            break;
                    }
                }
            }


            /// <summary>
            /// 値の代入チェックを行います。
            /// </summary>
            /// <returns>許可値の場合は true を返します。</returns>
            private bool Validate()
            {
                int temp;
                // A value passes only if it parses as an int and is at least 1; an empty box fails
                // the parse.
                if (!int.TryParse(textBox.Text, out temp) || (temp <= 0))
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        private StageOperationDeviceParameter parameter;

        /// <summary>
        /// 速度オブジェクトのリストを取得します。
        /// </summary>
        private List<SpeedControl> speedControls;

        /// <summary>
        /// FormStageOperationDeviceParameter オブジェクトを初期化します。
        /// </summary>
        internal FormStageOperationDeviceParameter(StageOperationDeviceParameter parameter, bool useZ)
        {
            // The designer layout is built first, so all the controls used below exist before the
            // font and scale are adjusted and values are loaded.
            InitializeComponent();
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
            this.parameter = parameter;

            // Twelve bindings are made: for each of the three XY and three Z speed objects, one
            // box edits Low and one edits Accel; this list order is also the order in which OK
            // validates them.
            speedControls = new List<SpeedControl>();
            speedControls.Add(new SpeedControl(parameter.XYHighSpeed, tbxXYHighLow, SpeedControl.SpeedValue.Low));
            speedControls.Add(new SpeedControl(parameter.XYHighSpeed, tbxXYHighAccel, SpeedControl.SpeedValue.Accel));
            speedControls.Add(new SpeedControl(parameter.XYMiddleSpeed, tbxXYMiddleLow, SpeedControl.SpeedValue.Low));
            speedControls.Add(new SpeedControl(parameter.XYMiddleSpeed, tbxXYMiddleAccel, SpeedControl.SpeedValue.Accel));
            speedControls.Add(new SpeedControl(parameter.XYLowSpeed, tbxXYLowLow, SpeedControl.SpeedValue.Low));
            speedControls.Add(new SpeedControl(parameter.XYLowSpeed, tbxXYLowAccel, SpeedControl.SpeedValue.Accel));

            // The Z bindings are made even when useZ is false, so their boxes are still filled and
            // still checked by OK.
            speedControls.Add(new SpeedControl(parameter.ZHighSpeed, tbxZHighLow, SpeedControl.SpeedValue.Low));
            speedControls.Add(new SpeedControl(parameter.ZHighSpeed, tbxZHighAccel, SpeedControl.SpeedValue.Accel));
            speedControls.Add(new SpeedControl(parameter.ZMiddleSpeed, tbxZMiddleLow, SpeedControl.SpeedValue.Low));
            speedControls.Add(new SpeedControl(parameter.ZMiddleSpeed, tbxZMiddleAccel, SpeedControl.SpeedValue.Accel));
            speedControls.Add(new SpeedControl(parameter.ZLowSpeed, tbxZLowLow, SpeedControl.SpeedValue.Low));
            speedControls.Add(new SpeedControl(parameter.ZLowSpeed, tbxZLowAccel, SpeedControl.SpeedValue.Accel));

            // Radio buttons are checked here, before OnLoad subscribes to CheckedChanged, so these
            // assignments do not write back into the parameter.
            switch (parameter.XMoveDirection)
            {
                // Any direction value other than Minus, including an unexpected one, falls through
                // to Plus.
                case StageOperationDeviceParameter.StageMoveDirection.Minus:
                    rbtXMinus.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveDirection.Plus:
                default:
                    rbtXPlus.Checked = true;
                    break;
            }
            switch (parameter.YMoveDirection)
            {
                case StageOperationDeviceParameter.StageMoveDirection.Minus:
                    rbtYMinus.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveDirection.Plus:
                default:
                    rbtYPlus.Checked = true;
                    break;
            }
            // Any selected speed other than High or Low is shown as Middle.
            switch (parameter.XYSelectedSpeed)
            {
                case StageOperationDeviceParameter.StageMoveSpeed.High:
                    rbtXYHigh.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Low:
                    rbtXYLow.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Middle:
                default:
                    rbtXYMiddle.Checked = true;
                    break;
            }

            switch (parameter.ZMoveDirection)
            {
                case StageOperationDeviceParameter.StageMoveDirection.Minus:
                    rbtZMinus.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveDirection.Plus:
                default:
                    rbtZPlus.Checked = true;
                    break;
            }
            switch (parameter.ZSelectedSpeed)
            {
                case StageOperationDeviceParameter.StageMoveSpeed.High:
                    rbtZHigh.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Low:
                    rbtZLow.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Middle:
                default:
                    rbtZMiddle.Checked = true;
                    break;
            }

            // Disabling the page blocks editing of the Z controls but leaves their bindings and
            // values in place.
            tbpZStage.Enabled = useZ;
       }

        /// <summary>
        /// フォームが読み込まれたときの処理を行います。
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Handlers are attached only once the form loads, after the constructor has set the
            // initial checked states.
            base.OnLoad(e);
            // The parameter can change its selected speed on its own, and these handlers keep the
            // radio buttons in step with it.
            parameter.XYSelectedSpeedChanged += parameter_XYSelectedSpeedChanged;
            parameter.ZSelectedSpeedChanged += parameter_ZSelectedSpeedChanged;

            // Only the Plus button of each direction pair is watched; each handler reads
            // Plus.Checked and stores Minus whenever Plus is not checked.
            rbtXPlus.CheckedChanged += rbtXPlus_CheckedChanged;
            rbtYPlus.CheckedChanged += rbtYPlus_CheckedChanged;
            rbtZPlus.CheckedChanged += rbtZPlus_CheckedChanged;

            // All three speed buttons share one handler, which works out the selection from
            // whichever button is checked.
            rbtXYLow.CheckedChanged += rbtXYSpeed_CheckedChanged;
            rbtXYMiddle.CheckedChanged += rbtXYSpeed_CheckedChanged;
            rbtXYHigh.CheckedChanged += rbtXYSpeed_CheckedChanged;

            rbtZLow.CheckedChanged += rbtZSpeed_CheckedChanged;
            rbtZMiddle.CheckedChanged += rbtZSpeed_CheckedChanged;
            rbtZHigh.CheckedChanged += rbtZSpeed_CheckedChanged;
        }


        /// <summary>
        /// 編集ウィンドウが閉じられるときの処理を行います。
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Disposing each SpeedControl unsubscribes and releases its text watcher; clearing the
            // list then leaves nothing for a later OK loop to apply.
            foreach (SpeedControl sc in speedControls)
            {
                sc.Dispose();
            }
            speedControls.Clear();
        }

        /// <summary>
        /// 編集ウィンドウが閉じられたときの処理を行います。
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            // The parameter outlives this dialog, so these subscriptions are removed to stop it
            // from holding on to the closed form's handlers.
            parameter.XYSelectedSpeedChanged -= parameter_XYSelectedSpeedChanged;
            parameter.ZSelectedSpeedChanged -= parameter_ZSelectedSpeedChanged;
            base.OnClosed(e);
        }



        #region event handler

        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Controls are applied in list order, so values that pass before the first failure
            // have already been written to the parameter.
            foreach (SpeedControl speedControl in speedControls)
            {
                try
                {
                    speedControl.Apply();
                }
                catch (Exception ex)
                {
                    // エラーが発生した値を編集しているタブを前面に表示
                    Control control = speedControl.TextBox.Parent;
                    // Walks up the parent chain until it reaches a TabPage; for example
                    // tbxZMiddleLow goes from groupBox3 to tbpZStage.
                    while ((control != null) && !(control is TabPage))
                    {
                        control = control.Parent;
                    }
                    // The is-check covers a box with no TabPage above it, in which case no tab is
                    // switched.
                    if (control is TabPage)
                    {
                        tabControl1.SelectedTab = (TabPage)control;
                    }
                    // Focus and select-all let the user retype the rejected value at once.
                    speedControl.TextBox.Focus();
                    speedControl.TextBox.SelectAll(); // エラーになった値をすぐに修正できるようにフォーカスを動かす

                    // エラーを表示してダイアログを閉じるとは呼び出し側に DialogResult.OK を返さない
                    ETMessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Returning here leaves DialogResult unset, so the dialog stays open and the
                    // remaining controls are not applied.
                    return;
                }
            }
            // The OK button has no DialogResult of its own in the designer, so the dialog closes
            // with OK only when every value has passed.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 選択された移動速度が変更されたときの処理を行います。
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void parameter_XYSelectedSpeedChanged(object sender, EventArgs e)
        {
            // Setting Checked on a button raises rbtXYSpeed_CheckedChanged, which writes the same
            // selected speed back into the parameter.
            switch (parameter.XYSelectedSpeed)
            {
                // The mapping and the Middle fallback match the ones the constructor uses.
                case StageOperationDeviceParameter.StageMoveSpeed.High:
                    rbtXYHigh.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Low:
                    rbtXYLow.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Middle:
                default:
                    rbtXYMiddle.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// 選択された移動速度が変更されたときの処理を行います。
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void parameter_ZSelectedSpeedChanged(object sender, EventArgs e)
        {
            // Z counterpart of the XY handler above, also writing the same value back through
            // rbtZSpeed_CheckedChanged.
            switch (parameter.ZSelectedSpeed)
            {
                case StageOperationDeviceParameter.StageMoveSpeed.High:
                    rbtZHigh.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Low:
                    rbtZLow.Checked = true;
                    break;
                case StageOperationDeviceParameter.StageMoveSpeed.Middle:
                default:
                    rbtZMiddle.Checked = true;
                    break;
            }
        }


        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void rbtXPlus_CheckedChanged(object sender, EventArgs e)
        {
            // Runs both when Plus becomes checked and when it is cleared by checking Minus, so one
            // handler covers both buttons of the pair.
            parameter.XMoveDirection = rbtXPlus.Checked ? StageOperationDeviceParameter.StageMoveDirection.Plus : StageOperationDeviceParameter.StageMoveDirection.Minus;
        }

        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void rbtYPlus_CheckedChanged(object sender, EventArgs e)
        {
            // Y counterpart of the X direction handler, reading only rbtYPlus.
            parameter.YMoveDirection = rbtYPlus.Checked ? StageOperationDeviceParameter.StageMoveDirection.Plus : StageOperationDeviceParameter.StageMoveDirection.Minus;
        }

        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void rbtXYSpeed_CheckedChanged(object sender, EventArgs e)
        {
            // Switching buttons raises CheckedChanged twice, once on the button losing its check
            // and once on the button gaining it; the Checked filter ignores the first call.
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                // The checked state of all three buttons is read, not the sender, so the value
                // stored depends only on which button ends up checked.
                if (rbtXYLow.Checked)
                {
                    parameter.XYSelectedSpeed = StageOperationDeviceParameter.StageMoveSpeed.Low;
                }
                else
                    if (rbtXYMiddle.Checked)
                    {
                        parameter.XYSelectedSpeed = StageOperationDeviceParameter.StageMoveSpeed.Middle;
                    }
                    else
                        if (rbtXYHigh.Checked)
                        {
                            parameter.XYSelectedSpeed = StageOperationDeviceParameter.StageMoveSpeed.High;
                        }
            }
        }


        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void rbtZPlus_CheckedChanged(object sender, EventArgs e)
        {
            // Z direction counterpart, stored as Minus whenever rbtZPlus is not checked.
            parameter.ZMoveDirection = rbtZPlus.Checked ? StageOperationDeviceParameter.StageMoveDirection.Plus : StageOperationDeviceParameter.StageMoveDirection.Minus;
        }


        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void rbtZSpeed_CheckedChanged(object sender, EventArgs e)
        {
            // Same two-event filtering as the XY speed handler.
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                // Low, then Middle, then High is checked; if none is checked, the Z selected speed
                // is left as it was.
                if (rbtZLow.Checked)
                {
                    parameter.ZSelectedSpeed = StageOperationDeviceParameter.StageMoveSpeed.Low;
                }
                else
                    if (rbtZMiddle.Checked)
                    {
                        parameter.ZSelectedSpeed = StageOperationDeviceParameter.StageMoveSpeed.Middle;
                    }
                    else
                        if (rbtZHigh.Checked)
                        {
                            parameter.ZSelectedSpeed = StageOperationDeviceParameter.StageMoveSpeed.High;
                        }
            }
        }


        #endregion
    }
}
