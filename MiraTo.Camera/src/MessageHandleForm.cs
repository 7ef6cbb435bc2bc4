/*
 * Turns custom window messages sent to this form's handle into .NET events for a closed setting
 * dialog, preview start, preview update and preview end. WndProc matches the message number and
 * raises the matching event synchronously on the thread that pumps this form's messages. It then
 * always passes the message on to the base Form, so default window handling still happens for
 * every message.
 */
namespace MiraTo.Camera {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Security.Permissions;
    using System.Windows.Forms;
    /// <summary>
    /// メッセージハンドルフォームを表します。
    /// </summary>
    internal class MessageHandleForm:Form {
        /// <summary>
        /// These numbers have to match what the sender posts; if a value changes, its case never
        /// fires.
        /// </summary>
        private enum VCamWindowMessage {
            WM_VCAM_PREVIEW_CAPTURE = 0x8001,
            WM_VCAM_SETTING_DIALOG_CLOSED = 0x8002,
        }

        /// <summary>
        /// Only the first three values are matched in WndProc; the move and option messages go to
        /// base handling with no event.
        /// </summary>
        private enum CamWindowMessage {
            WM_CAM_PREVIEW_MAKE = 0x500,
            WM_CAM_PREVIEW_DESTROY = 0x501,
            WM_CAM_PREVIEW_UPDATE = 0x502,
            WM_CAM_PREVIEW_MOVE1 = 0x903,
            WM_CAM_PREVIEW_MOVE2 = 0x904,
            WM_CAM_PREVIEW_MOVE3 = 0x905,
            WM_CAM_PREVIEW_MOVE4 = 0x906,
            WM_CAM_PREVIEW_OPT1 = 0x907,
            WM_CAM_PREVIEW_OPT2 = 0x908,
            WM_CAM_PREVIEW_OPT3 = 0x909,
            WM_CAM_PREVIEW_OPT4 = 0x90a,
        }

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "MessageHandleForm";
        }

        #endregion

        /// <summary>
        /// 設定ダイアログを閉じたときに発生します。
        /// </summary>
        public event EventHandler OnCloseSettingDialog;

        /// <summary>
        /// プレビュー開始時に発生します。
        /// </summary>
        public event EventHandler PreviewStart;

        /// <summary>
        /// プレビュー更新時に発生します。
        /// </summary>
        public event EventHandler PreviewUpdate;

        /// <summary>
        /// プレビュー終了時に発生します。
        /// </summary>
        public event EventHandler PreviewTerminate;

        /// <summary>
        /// MessageHandleFormクラスのインスタンスを初期化します。
        /// </summary>
        public MessageHandleForm() {
            InitializeComponent();
        }

        /// <summary>
        /// メッセージ処理を行います。
        /// </summary>
        /// <param name="m">メッセージ</param>
        [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
        protected override void WndProc(ref Message m) {
            // Messages not listed here raise no event and go straight on to base.WndProc.
            switch(m.Msg) {
                case (int)VCamWindowMessage.WM_VCAM_SETTING_DIALOG_CLOSED: {
                        if(this.OnCloseSettingDialog != null) {
                            // Handlers run inside message dispatch, so a slow handler delays every
                            // other message of this form.
                            this.OnCloseSettingDialog(this, EventArgs.Empty);
                        }
                    } break;

                case (int)CamWindowMessage.WM_CAM_PREVIEW_MAKE: {
                        if(PreviewStart != null) {
                            PreviewStart(this, EventArgs.Empty);
                        }
                    } break;

                case (int)CamWindowMessage.WM_CAM_PREVIEW_DESTROY: {
                        if(PreviewTerminate != null) {
                            PreviewTerminate(this, EventArgs.Empty);
                        }
                    } break;

                case (int)CamWindowMessage.WM_CAM_PREVIEW_UPDATE: {
                        if(PreviewUpdate != null) {
                            PreviewUpdate(this, EventArgs.Empty);
                        }
                    } break;

                // Recognised but given no event; it still reaches base.WndProc.
                case (int)VCamWindowMessage.WM_VCAM_PREVIEW_CAPTURE: {
                        break;
                    }
            }

            // Reached for every message, handled or not, so the form keeps its normal window
            // behaviour.
            base.WndProc(ref m);
        }
    }
}
