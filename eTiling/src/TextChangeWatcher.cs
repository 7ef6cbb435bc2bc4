using System;
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// テキストボックスのテキスト変更を監視します。
    /// </summary>
    internal class TextChangeWatcher : IDisposable
    {
        /// <summary>
        /// Quiet period in milliseconds after the last edit before the change is reported. It
        /// is checked against the 100 ms timer interval, so the actual delay is up to 100 ms
        /// longer.
        /// </summary>
        public int Timeout { get; set; } = 500;

        /// <summary>
        /// 監視するテキストボックスを取得します。
        /// </summary>
        private readonly Control textBox;
        /// <summary>
        /// テキストが変更されたかどうかを取得または設定します。
        /// </summary>
        private bool textChanged;
        /// <summary>
        /// テキストが変更された時刻を取得または設定します。
        /// </summary>
        private int textChangedTick;
        /// <summary>
        /// 処理が有効かどうかを取得または設定します。
        /// </summary>
        private bool abort;
        /// <summary>
        /// タイマーを取得します。
        /// </summary>
        private readonly Timer timer = new Timer();
        /// <summary>
        /// テキスト変化イベントです。
        /// </summary>
        public event EventHandler<ValuedEventArgs<Control>> TextChanged;

        /// <summary>
        /// TextChangeWatcher オブジェクトを初期化します。
        /// </summary>
        /// <param name="textBox">テキスト変更を監視する TextBox を指定します。</param>
        public TextChangeWatcher(Control textBox)
        {
            this.textBox = textBox;
            this.textBox.TextChanged += this.textBox_TextChanged;
            this.textBox.Validated += this.textBox_Validated;

            this.timer.Tick += this.timer_Tick;
            this.timer.Interval = 100;
            this.timer.Enabled = true;
        }


        /// <summary>
        /// 監視を終了し、リソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // Stopping the timer and clearing the flag together ensure that no event is raised
            // after Dispose.
            this.timer.Stop();
            this.textChanged = false;
            this.textBox.TextChanged -= this.textBox_TextChanged;
            this.textBox.Validated -= this.textBox_Validated;
        }


        /// <summary>
        /// テキスト変更の監視を中断するかどうかを取得または設定します。
        /// </summary>
        public bool Abort
        {
            get { return this.abort; }
            set
            {
                this.abort = value;
                if (this.abort)
                {
                    // Turning Abort on also drops any pending change, so a timer tick or
                    // Validated after Apply cannot raise the event again for text that has
                    // already been applied.
                    this.textChanged = false;
                }
            }
        }


        /// <summary>
        /// 監視するテキストボックスを参照します。
        /// </summary>
        public Control TextBox
        {
            get { return this.textBox; }
        }


        /// <summary>
        /// テキストが変更されたときの処理を行います。
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // While Abort is set, edits are not recorded, so text written by code during Apply
            // cannot schedule a later event.
            if (!this.abort)
            {
                this.textChanged = true;
                this.textChangedTick = Environment.TickCount;
            }
        }

        /// <summary>
        /// テキストが有効になったときの処理を行います。
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void textBox_Validated(object sender, EventArgs e)
        {
            // Leaving the box commits a pending change at once without waiting for the
            // timeout. Clearing the flag first means the timer will not raise the same change
            // a second time.
            if (this.textChanged)
            {
                this.textChanged = false;
                if (this.TextChanged != null)
                {
                    this.TextChanged(this, new ValuedEventArgs<Control>(this.textBox));
                }
            }
        }

        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // The Forms timer polls every 100 ms and raises the event only once the text has
            // been still for more than Timeout. For example, with the last keystroke at 300
            // ms, the event fires on the first tick after 800 ms, so somewhere between 801 and
            // 900 ms. The subtraction stays correct when Environment.TickCount wraps to
            // negative, because int arithmetic is unchecked by default.
            if (this.textChanged && (Environment.TickCount - this.textChangedTick > this.Timeout))
            {
                this.textChanged = false;
                if (this.TextChanged != null)
                {
                    this.TextChanged(this, new ValuedEventArgs<Control>(this.textBox));
                }
            }
        }
    }
}
