/*
 * Subclasses the window that hosts a docking pane's control so that right mouse button presses and
 * releases are swallowed, which keeps a context menu from opening on right click. The constructor
 * attaches to the window's handle straight away if it exists, or waits for HandleCreated if it
 * does not. HandleDestroyed detaches it, so the filter follows the window's lifetime. All other
 * messages go to the default processing unchanged.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;

namespace eTiling
{
    /// <summary>
    /// ペインにコンテキストメニューを禁止させるクラス。
    /// このクラスは DockableControlPane.Control.NativeWindow のコントロールをハンドルを使って
    /// NativeWindow クラスを継承します。
    /// 右ボタンダウン・アップイベントを拾って処理しないことでコンテキストメニューを抑止します。
    /// </summary>
    public class DenyContextMenuPane : System.Windows.Forms.NativeWindow
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="_pane">コンテキストメニュー表示を禁止したいDockableControlPaneを渡す。</param>
        public DenyContextMenuPane(DockableControlPane _pane)
        {
            // The parent window of the pane's control is subclassed, not the control itself.
            Control _target = _pane.Control.Parent;
            if (_target.IsHandleCreated)
            {
                this.AssignHandle(_target.Handle);
            }
            else
            {
                // Until the handle exists, no messages are filtered.
                _target.HandleCreated += new EventHandler(control_HandleCreated);
            }
            // This is subscribed in both branches, so the handle is released whenever the window
            // is destroyed.
            _target.HandleDestroyed += new EventHandler(control_HandleDestroyed);
        }
        /// <summary>
        /// Windowメッセージ処理メソッド。
        /// </summary>
        /// <param name="m">Windowメッセージ</param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                // Breaking without calling base.WndProc drops the message, so the window never
                // sees the click.
                case Win32.WM_RBUTTONDOWN:
                    break;
                case Win32.WM_RBUTTONUP:
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
        /// <summary>
        /// コントロールのウィンドウハンドル生成イベントハンドラ。
        /// </summary>
        /// <param name="sender">control_HandleCreatedイベントを起こした元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void control_HandleCreated(object sender, EventArgs e)
        {
            Control _target = (Control)sender;
            this.AssignHandle(_target.Handle);
        }
        /// <summary>
        /// コントロールのウィンドウハンドル破棄イベントハンドラ。
        /// </summary>
        /// <param name="sender">control_HandleDestroyedイベントを起こした元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void control_HandleDestroyed(object sender, EventArgs e)
        {
            this.ReleaseHandle();
        }
    }
}
