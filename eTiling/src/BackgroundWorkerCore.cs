/*
 * Runs a work delegate for the caller and records how it ended. It runs either on a separate
 * thread behind a modal progress dialog or, when no dialog was given, directly on the caller's
 * thread. With a dialog, DoWork starts the worker thread from the dialog's Shown event and blocks
 * in ShowDialog until the thread closes the dialog through Invoke, then rethrows any captured
 * exception. The work delegate calls Succeed, Failed or Cancel to set Result, and uses
 * ReportProgress, ChangeProgressFormMessageText and the Invoke/BeginInvoke overloads to touch the
 * dialog; these are marshalled to the dialog's thread when InvokeRequired. DoWork clears the
 * dialog reference when it ends, so afterwards every dialog member either does nothing or runs
 * inline.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using eTiling.Resources;

namespace eTiling
{
    /// <summary>
    /// ユーザーインターフェイスを持つスレッド処理等の基本クラスの
    /// ロジック部分を参照する形のプロキシ クラスです。
    /// </summary>
    internal class BackgroundWorkerCore : IDisposable
    {
        /// <summary>
        /// Outcome of the current run. DoWork resets it to None, then whichever of Succeed, Failed,
        /// Cancel or the dialog's Canceled event runs last decides it.
        /// </summary>
        private BackgroundWorkerResults result;
        /// <summary>
        /// Environment.TickCount in milliseconds, taken when the work starts or restarted by
        /// ChangeProgressFormMessageText. ReportProgress passes it to Progress.GetRemainTime to
        /// estimate the remaining time.
        /// </summary>
        private int workStartTime;
        /// <summary>
        /// errorMessage and error are each set only by the matching Failed overload and are never
        /// cleared here, so a value from one run stays after a later Succeed.
        /// </summary>
        private string errorMessage;
        private Exception error;
        private FormProgressBase formProgress;
        /// <summary>
        /// Last sub message set, kept even without a dialog so ReportProgress can put the
        /// remaining-time text after it.
        /// </summary>
        private string subMessageText;
        /// <summary>
        /// When true, ReportProgress builds the remaining-time text and
        /// ChangeProgressFormMessageText may restart the start time.
        /// </summary>
        private bool viewRemainTime;
        /// <summary>
        /// True only while a DoWork call is between its start and its finally.
        /// </summary>
        private bool isAlive;
        /// <summary>
        /// Both accessors of Tag read and write this under lock(this).
        /// </summary>
        private object tag;

        /// <summary>
        /// <see cref="BackgroundWorkerCore"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="formProgress">処理の進捗状況を外部に表示する為のコンポーネント</param>
        public BackgroundWorkerCore(FormProgressBase formProgress)
            : base()
        {
            // May be null; the work and all delegates then run on the calling thread and dialog
            // updates are skipped.
            this.formProgress = formProgress;
        }

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // Only drops the reference and does not dispose the dialog; BackgroundWorkerET
            // disposes its own form.
            this.formProgress = null;
        }

        /// <summary>
        /// 進捗表示用ダイアログの表示メッセージの文字列を設定します。
        /// </summary>
        public string ProgressDialogMessageText
        {
            set {
                // Without a dialog the value is discarded, unlike the sub message, which is also
                // kept in a field.
                if (this.formProgress != null) {
                    this.formProgress.MessageText = value;
                }
            }
        }
        /// <summary>
        /// 進捗表示用ダイアログの下部の表示メッセージの文字列を設定します。
        /// </summary>
        public string ProgressDialogSubMessageText
        {
            set {
                subMessageText = value;
                if (this.formProgress != null) {
                    this.formProgress.SubMessageText = value;
                }
            }
        }
        /// <summary>
        /// ダイアログ下部に表示する残り終了予測時間を表示するかを取得または設定します。
        /// </summary>
        public bool ViewRemainTime
        {
            get {
                return viewRemainTime;
            }
            set {
                viewRemainTime = value;
            }
        }
        /// <summary>
        /// 処理がキャンセルされたかを判断する値を取得します。
        /// </summary>
        public bool Canceled
        {
            get
            {
                // A later Succeed or Failed call replaces Canceled, after which this returns
                // false.
                return this.result == BackgroundWorkerResults.Canceled;
            }
        }
        /// <summary>
        /// 処理結果を取得します。
        /// </summary>
        public BackgroundWorkerResults Result
        {
            get
            {
                return this.result;
            }
        }
        /// <summary>
        /// エラーメッセージを取得します。
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
        }
        /// <summary>
        /// エラーを取得します。
        /// </summary>
        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
        /// <summary>
        /// 外部で定義したユーザー アイテム を取得または設定します。
        /// </summary>
        public object Tag
        {
            get {
                lock (this) {
                    return this.tag;
                }
            }
            set {
                lock (this) {
                    this.tag = value;
                }
            }
        }
        /// <summary>
        /// 処理の実行中かを判断する値を取得します。
        /// </summary>
        public bool IsAlive
        {
            get
            {
                return this.isAlive;
            }
        }

        /// <summary>
        /// このインスタンスの処理を実行します。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="workProcArgs">処理のデリゲートに渡された引数</param>
        /// <param name="allowCancel">処理中のユーザーキャンセルを許可するかどうかを指定する値</param>
        public void DoWork(Action<object> workProc, object workProcArgs, bool allowCancel)
        {
            // The cancel button starts enabled exactly when it is visible.
            this.DoWork(workProc, workProcArgs, allowCancel, allowCancel);
        }
        /// <summary>
        /// このインスタンスの処理を実行します。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="workProcArgs">処理のデリゲートに渡された引数</param>
        /// <param name="allowCancel">処理中のユーザーキャンセルを許可するかどうかを指定する値</param>
        /// <param name="defaultCancelEnabled">進捗表示用のダイアログのキャンセルボタンをデフォルトで有効にするかどうかを指定する値</param>
        public void DoWork(Action<object> workProc, object workProcArgs, bool allowCancel, bool defaultCancelEnabled)
        {
            // Set before the try so the finally resets it, even if the dialog setup throws.
            this.isAlive = true;

            try
            {
                // Prepares the dialog for a fresh run: progress is set to zero and any earlier
                // cancel state is cleared. The cancel button is shown per allowCancel and, because
                // the later assignment wins, enabled per defaultCancelEnabled.
                if (this.formProgress != null) {
                    this.formProgress.EnableCancelDialogResult = false;
                    this.formProgress.EnableCancelButton = true;
                    this.formProgress.IsCanceled = false;
                    this.formProgress.Percentage = 0;
                    this.formProgress.IsCanceled = false;
                    this.formProgress.VisibleCancelButton = allowCancel;
                    this.formProgress.EnableCancelButton = defaultCancelEnabled;
                }

                // Cleared so a result from a previous run is not reported. If the work calls none
                // of Succeed, Failed or Cancel, Result stays None.
                this.result = BackgroundWorkerResults.None;
                if (this.formProgress != null)
                {
                    // Written by the worker thread and read after ShowDialog returns, which
                    // happens only once that thread has closed the dialog.
                    Exception exception = null;
                    // The handler is attached on each call, but because DoWork then clears
                    // formProgress, one dialog serves a single run.
                    this.formProgress.Shown += delegate
                    {
                        // ダイアログが見えるようになったら処理に入る。
                        Thread thread = new Thread(delegate()
                        {
                            // スレッド内の処理はメインプロセスのスレッドと同じ環境を使用する。
                            workStartTime = Environment.TickCount;
                            try {
                                workProc.Invoke(workProcArgs);
                            }
                            catch (Exception ex) {
                                // 他スレッド処理が失敗した場合、例外を保持する。
                                Logging.TraceLog.WriteExceptionInfo(ex);
                                // The exception is not rethrown on the worker thread, so the
                                // dialog is still closed below and the failure surfaces from
                                // DoWork on the caller's thread.
                                exception = ex;
                            }

                            // 処理が終わったら、必ずダイアログを閉じる。
                            Invoke(new MethodInvoker(() => this.formProgress.Close()));
                        }) { CurrentCulture = CultureInfo.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentUICulture, IsBackground = true };
                        // IsBackground lets the process exit without waiting for this thread.
                        thread.Start();
                    };
                    // Raised by the dialog when the user cancels. It only disables the button and
                    // records the state without stopping the thread, so the work delegate has to
                    // check Canceled itself.
                    this.formProgress.Canceled += delegate
                    {
                        // キャンセルされたら、キャンセルを状態に入れる。
                        this.formProgress.EnableCancelButton = false;
                        this.result = BackgroundWorkerResults.Canceled;
                    };

                    // Blocks the caller, while still pumping the dialog's messages, until the
                    // worker thread closes the dialog.
                    this.formProgress.ShowDialog();
                    // UI描画スレッドがブロックされていた影響が出るので念の為メッセージを処理する
                    Application.DoEvents();

                    // 処理中に例外が発生した場合は再度、例外を発生させる。
                    if (exception != null) {
                        // Wraps with the same message and keeps the original exception, with its
                        // worker-thread stack trace, as InnerException.
                        throw new Exception(exception.Message, exception);
                    }
                }
                else
                {
                    // Without a dialog the work runs synchronously on the caller's thread, and
                    // cancellation exists only through Cancel calls made by the work.
                    this.workStartTime = Environment.TickCount;
                    try {
                        workProc.Invoke(workProcArgs);
                    }
                    catch (Exception ex) {
                        Logging.TraceLog.WriteExceptionInfo(ex);
                        // Same wrapping as the dialog path, so callers see the same exception
                        // shape either way.
                        throw new Exception(ex.Message, ex);
                    }
                }
            }
            finally
            {
                // Runs on success, failure and exception alike. From here on, the dialog members
                // of this instance are no-ops or run inline.
                this.formProgress = null;
                this.isAlive = false;
            }
        }

        /// <summary>
        /// 処理を終了して、結果として成功を入力します。
        /// </summary>
        public void Succeed()
        {
            // Overwrites any earlier result, including Canceled.
            this.result = BackgroundWorkerResults.Succeed;
        }
        /// <summary>
        /// 処理を終了して、結果として失敗とエラーメッセージを入力します。
        /// </summary>
        /// <param name="error">処理が失敗したことを説明する文字列</param>
        public void Failed(string error)
        {
            // Leaves Error as it was; call Failed(Exception) as well to set both.
            this.result = BackgroundWorkerResults.Failuer;
            this.errorMessage = error;
        }
        /// <summary>
        /// 処理を終了して、結果として失敗とエラーを入力します。
        /// </summary>
        /// <param name="error">処理が失敗したことを説明するエラー</param>
        public void Failed(Exception error)
        {
            // Leaves ErrorMessage as it was.
            this.result = BackgroundWorkerResults.Failuer;
            this.error = error;
        }
        /// <summary>
        /// 処理をキャンセルします。結果としてキャンセルを入力します。
        /// </summary>
        public void Cancel()
        {
            // Uses the synchronous Invoke, so when called from the worker thread the button is
            // disabled and the result set on the dialog thread before Cancel returns.
            Invoke(new MethodInvoker(delegate {
                if (formProgress != null) {
                    formProgress.EnableCancelButton = false;
                }
                this.result = BackgroundWorkerResults.Canceled;
            }));
        }
        /// <summary>
        /// 処理の進捗状況を外部に伝えます。
        /// </summary>
        /// <param name="percentProgress">進捗状況を数値で示す値。0~100を使います。</param>
        public void ReportProgress(int percentProgress)
        {
            // With remaining time on and percentProgress above 0, the sub line is the stored sub
            // message, two spaces, then the estimate, or the estimate alone if no sub message is
            // set. At 0 or below only the stored sub message is shown, since there is no progress
            // to estimate from.
            if (viewRemainTime)
            {
                string remainMessage;
                if (percentProgress > 0)
                {
                    TimeSpan spanRemain = Progress.GetRemainTime(this.workStartTime, percentProgress);
                    string remain = makeRemainMessage(spanRemain);
                    if (string.IsNullOrEmpty(subMessageText)) {
                        remainMessage = remain;
                    }
                    else {
                        remainMessage = string.Format("{0}  {1}", subMessageText, remain);
                    }
                }
                else
                {
                    remainMessage = subMessageText;
                }
                // BeginInvoke queues the update on the dialog thread and returns at once, so
                // reporting does not wait for the UI.
                if (formProgress != null) {
                    BeginInvoke(new MethodInvoker(delegate {
                        formProgress.SubMessageText = remainMessage;
                        formProgress.Percentage = percentProgress;
                    }));
                }
            }
            else if (formProgress != null)
            {
                // Without remaining time only the bar moves; the sub line keeps whatever was last
                // set.
                BeginInvoke(new MethodInvoker(delegate {
                    formProgress.Percentage = percentProgress;
                }));
            }
        }
        /// <summary>
        /// 進捗を変更します。
        /// </summary>
        /// <param name="messageText">表示メッセージ</param>
        /// <param name="percentProgress">進捗状況を数値で示す値。0~100を使います。</param>
        public void ChangeProgressFormMessageText(string messageText, int percentProgress)
        {
            // Starting a stage at 0% or less restarts the clock, so the estimate covers only that
            // stage. This happens only while remaining time is shown.
            if (viewRemainTime && percentProgress <= 0) {
                workStartTime = Environment.TickCount;
            }
            if (formProgress != null) {
                // Unlike ReportProgress, this waits until the dialog has taken the new text and
                // percentage.
                Invoke(new MethodInvoker(delegate {
                    formProgress.MessageText = messageText;
                    formProgress.Percentage = percentProgress;
                }));
            }
        }

        /// <summary>
        /// ワーカースレッドが参照先の UI スレッド処理を呼び出せる様にします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="args">処理のデリゲートに渡された引数</param>
        public void BeginInvoke(Action<object> workProc, object args)
        {
            // When called on the dialog's thread, or with no dialog, the delegate runs immediately
            // and synchronously instead of being queued.
            if (formProgress != null && formProgress.InvokeRequired)
            {
                formProgress.BeginInvoke(new MethodInvoker(delegate
                {
                    workProc.Invoke(args);
                }));
            }
            else
            {
                workProc.Invoke(args);
            }
        }
        /// <summary>
        /// ワーカースレッドが参照先の UI スレッド処理を呼び出せる様にします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        public void BeginInvoke(MethodInvoker workProc)
        {
            if (formProgress != null && formProgress.InvokeRequired)
            {
                formProgress.BeginInvoke(new MethodInvoker(delegate
                {
                    workProc.Invoke();
                }));
            }
            else
            {
                workProc.Invoke();
            }
        }
        /// <summary>
        /// ワーカースレッドが参照先の UI スレッド処理を呼び出せる様にします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="args">処理のデリゲートに渡された引数</param>
        public void Invoke(Action<object> workProc, object args)
        {
            // The delegate's exception is caught on the dialog thread and rethrown here on the
            // calling thread after Invoke returns. On the direct path, exceptions pass straight
            // through.
            if (formProgress != null && formProgress.InvokeRequired)
            {
                Exception exception = null;
                formProgress.Invoke(new MethodInvoker(delegate
                {
                    try
                    {
                        workProc.Invoke(args);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                }));

                if (exception != null) {
                    throw exception;
                }
            }
            else
            {
                workProc.Invoke(args);
            }
        }
        /// <summary>
        /// ワーカースレッドが参照先の UI スレッド処理を呼び出せる様にします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        public void Invoke(MethodInvoker workProc)
        {
            // Same marshalling and exception hand-back as the Action<object> overload.
            if (formProgress != null && formProgress.InvokeRequired)
            {
                Exception exception = null;
                formProgress.Invoke(new MethodInvoker(delegate {
                    try {
                        workProc.Invoke();
                    }
                    catch (Exception ex) {
                        exception = ex;
                    }
                }));

                if (exception != null) {
                    throw exception;
                }
            }
            else
            {
                workProc.Invoke();
            }
        }
        /// <summary>
        /// 処理の進捗が変わったら、参照先の UI スレッド処理を呼び出して、表示と再描画を通知します。
        /// </summary>
        public void UpdateProgress()
        {
            // Queues a repaint of the whole dialog; does nothing once there is no dialog.
            if (this.formProgress != null)
            {
                BeginInvoke(new MethodInvoker(delegate {
                    this.formProgress.Refresh();
                }));
            }
        }
        /// <summary>
        /// 経過時間情報から表示テキストを作成します。
        /// </summary>
        /// <param name="_remain">経過時間</param>
        /// <returns>表示テキスト</returns>
        private static string makeRemainMessage(TimeSpan _remain)
        {
            // 端数は切り上げる
            _remain += new TimeSpan(TimeSpan.TicksPerSecond);
            // For example, 4.3 s becomes 5.3 s and shows as 5 seconds. TimeSpan.Hours excludes
            // whole days, so a 25-hour estimate shows 1 hour. RemainFormat receives hours, minutes
            // and seconds in that order.
            return string.Format(MessageResource.RemainFormat, _remain.Hours, _remain.Minutes, _remain.Seconds);
        }
    }
}
