/*
 * Gives callers one worker object that runs a work delegate behind its own FormProgress dialog,
 * passing almost every member through to a BackgroundWorkerCore built around that dialog. On top
 * of the core it controls the dialog's preview check box, both before a run and during it. It also
 * owns the dialog's lifetime: DoWork disposes the dialog when the run ends, and Dispose releases
 * whatever is left. Empty yields an instance with no dialog, whose core runs work and delegates on
 * the caller's thread. PreviewOn, ChangeProgressFormEnabled and ChangeProgressFormVisible use the
 * dialog directly, so they need a run in progress on an instance that has one.
 */
using System;

namespace eTiling
{
    /// <summary>
    /// <see cref="BackgroundWorkerCore"/> で提供されている機能を利用する形で、
    /// <see cref="FormProgress"/> を参照表示する形のワークスレッドを用意します。
    /// </summary>
    internal class BackgroundWorkerET : IDisposable, IBackgroundWorker
    {
        /// <summary>
        /// Does the running, result keeping and thread marshalling; it stays non-null until
        /// Dispose.
        /// </summary>
        private BackgroundWorkerCore core;
        /// <summary>
        /// The dialog this instance owns; null for Empty and after DoWork or Dispose.
        /// </summary>
        private FormProgress formProgress;

        /// <summary>
        /// <see cref="BackgroundWorkerET"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public BackgroundWorkerET()
            : this(new FormProgress())
        {
        }

        /// <summary>
        /// formProgress may be null, which is how Empty builds a worker without a dialog; the core
        /// receives the same reference.
        /// </summary>
        private BackgroundWorkerET(FormProgress formProgress)
        {
            this.formProgress = formProgress;
            this.core = new BackgroundWorkerCore(this.formProgress);
        }
        /// <summary>
        /// オブジェクトに割り当てられているすべてのリソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // Each field is nulled after release, so a second Dispose does nothing. However, any
            // other member that uses core throws NullReferenceException afterwards.
            if (this.core != null)
            {
                this.core.Dispose();
                this.core = null;
            }
            if (this.formProgress != null)
            {
                this.formProgress.Dispose();
                this.formProgress = null;
            }
        }

        /// <summary>
        /// <see cref="BackgroundWorkerET"/> クラスの初期化されていない新しいインスタンスを取得します。
        /// </summary>
        public static BackgroundWorkerET Empty
        {
            get
            {
                // Returns a new instance on every access, each with no dialog.
                return new BackgroundWorkerET(null);
            }
        }
        /// <summary>
        /// 進捗表示の内容メッセージを設定します。
        /// </summary>
        public string ProgressDialogMessageText
        {
            set
            {
                this.core.ProgressDialogMessageText = value;
            }
        }
        /// <summary>
        /// 進捗表示の下部の付随メッセージを設定します。
        /// </summary>
        public string ProgressDialogSubMessageText
        {
            set
            {
                this.core.ProgressDialogSubMessageText = value;
            }
        }
        /// <summary>
        /// ダイアログ下部に表示する残り終了予測時間を表示するかを設定します。
        /// </summary>
        public bool ViewRemainTime
        {
            set
            {
                this.core.ViewRemainTime = value;
            }
        }
        /// <summary>
        /// 処理がキャンセルされたかを判定する値を取得します。
        /// </summary>
        public bool Canceled
        {
            get
            {
                return this.core.Canceled;
            }
        }
        /// <summary>
        /// 処理の結果を取得します。
        /// </summary>
        public BackgroundWorkerResults Result
        {
            get
            {
                return this.core.Result;
            }
        }
        /// <summary>
        /// 処理失敗のエラーメッセージを取得します。
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return core.ErrorMessage;
            }
        }
        /// <summary>
        /// 処理失敗のエラーを取得します。
        /// </summary>
        public Exception Error
        {
            get {
                return core.Error;
            }
        }
        /// <summary>
        /// 確認用顕微鏡画像を表示するかを判定する値を取得します。
        /// </summary>
        public bool PreviewOn
        {
            get
            {
                // Read from the dialog directly, so it throws NullReferenceException on Empty
                // instances and after DoWork has disposed the dialog.
                return this.formProgress.PreviewOn;
            }
        }
        /// <summary>
        /// ユーザーアイテムを取得または設定します。
        /// </summary>
        public object Tag
        {
            get {
                return core.Tag;
            }
            set {
                core.Tag = value;
            }
        }

        /// <summary>
        /// このインスタンスの処理を実行します。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="workProcArgs">processDelegate で指定した処理のデリゲートに渡された引数</param>
        /// <param name="allowCancel">ユーザーの処理のキャンセルを許可するかどうかを指定する値</param>
        public void DoWork(Action<object> workProc, object workProcArgs, bool allowCancel)
        {
            // The preview check box is hidden and not enabled, and the cancel button starts
            // enabled exactly when it is shown.
            this.DoWork(workProc, workProcArgs, allowCancel, allowCancel, false, false);
        }

        /// <summary>
        /// このインスタンスの処理を実行します。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="workProcArgs">processDelegate で指定した処理のデリゲートに渡された引数</param>
        /// <param name="allowCancel">ユーザーの処理のキャンセルを許可するかどうかを指定する値</param>
        /// <param name="defaultCancelEnabled">進捗表示用のダイアログのキャンセルボタンをデフォルトで有効にするかどうかを指定する値</param>
        /// <param name="allowPreview">プレビューのチェックボックスを表示するかどうかを指定する値</param>
        /// <param name="defaultPreviewEnabled">プレビューのチェックボックスをデフォルトで有効にするかどうかを指定する値</param>
        public void DoWork(Action<object> workProc, object workProcArgs, bool allowCancel, bool defaultCancelEnabled, bool allowPreview, bool defaultPreviewEnabled)
        {
            // Preview settings go on the dialog before the core shows it; the core sets up the
            // cancel button itself.
            try
            {
                if (this.formProgress != null)
                {
                    this.formProgress.VisiblePreviewCheckBox = allowPreview;
                    this.formProgress.EnablePreviewCheckBox = defaultPreviewEnabled;
                }

                this.core.DoWork(workProc, workProcArgs, allowCancel, defaultCancelEnabled);
            }
            finally
            {
                // The dialog is disposed even when the work threw, so an instance shows a dialog
                // for one run only and a second DoWork runs on the caller's thread.
                if (this.formProgress != null)
                {
                    this.formProgress.Dispose();
                    this.formProgress = null;
                }
            }
        }

        /// <summary>
        /// 処理を終了して、結果として正常を入力します。
        /// </summary>
        public void Succeed()
        {
            this.core.Succeed();
        }
        /// <summary>
        /// 処理を終了して、結果として失敗とエラーメッセージを入力します。
        /// </summary>
        /// <param name="error">処理が失敗したことを説明する文字列</param>
        public void Failed(string error)
        {
            this.core.Failed(error);
        }
        /// <summary>
        /// 処理を終了して、結果として失敗とエラーを入力します。
        /// </summary>
        /// <param name="error">処理が失敗したことを説明するエラー</param>
        public void Failed(Exception error)
        {
            this.core.Failed(error);
        }
        /// <summary>
        /// 処理をキャンセルします。結果としてキャンセルを入力します。
        /// </summary>
        public void Cancel()
        {
            this.core.Cancel();
        }
        /// <summary>
        /// アイテムの進捗状況を外部に伝えます。
        /// </summary>
        /// <param name="percentProgress">進捗状況を数値で示す値。0～100を使うことを想定しています。</param>
        public void ReportProgress(int percentProgress)
        {
            // Also refreshes the remaining-time text when ViewRemainTime was set.
            this.core.ReportProgress(percentProgress);
        }
        /// <summary>
        /// 進捗フォームのメッセージを変更します。
        /// </summary>
        /// <param name="messageText">進捗フォームのメッセージ内容</param>
        /// <param name="percentProgress">進捗状況を数値で示す値。0～100を使うことを想定しています。</param>
        public void ChangeProgressFormMessageText(string messageText, int percentProgress)
        {
            // When ViewRemainTime is on and percentProgress is 0 or less, this also restarts the
            // remaining-time clock.
            this.core.ChangeProgressFormMessageText(messageText, percentProgress);
        }
        /// <summary>
        /// 進捗フォームの有効状態を変更します。
        /// </summary>
        /// <param name="enableCancel">キャンセルボタンのEnabled</param>
        /// <param name="enablePreview">作業確認顕微鏡映像チェックボックスのEnabled</param>
        public void ChangeProgressFormEnabled(bool enableCancel, bool enablePreview)
        {
            // core.Invoke runs this on the dialog thread and waits. formProgress is used without a
            // null check, so this works only while the dialog of a run is alive.
            this.core.Invoke(new System.Windows.Forms.MethodInvoker(delegate {
                this.formProgress.EnableCancelButton = enableCancel;
                this.formProgress.EnablePreviewCheckBox = enablePreview;
            }));
        }
        /// <summary>
        /// 進捗フォームの表示状態を変更します。
        /// </summary>
        /// <param name="visibleCancel">キャンセルボタンのVisible</param>
        /// <param name="visiblePreview">作業確認顕微鏡映像チェックボックスのVisible</param>
        public void ChangeProgressFormVisible(bool visibleCancel, bool visiblePreview)
        {
            // Same marshalling and precondition as ChangeProgressFormEnabled, for visibility
            // instead of enabled state.
            this.core.Invoke(new System.Windows.Forms.MethodInvoker(delegate {
                this.formProgress.VisibleCancelButton = visibleCancel;
                this.formProgress.VisiblePreviewCheckBox = visiblePreview;
            }));
        }

        /// <summary>
        /// ワーカー スレッドが、System.Windows.Forms.Control 作成されたベース ハンドルと同じスレッドで存在する、
        /// コントロールのいずれかのメソッドを呼び出せるようにします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="args">processDelegate で指定した処理のデリゲートに渡された引数</param>
        public void BeginInvoke(Action<object> workProc, object args)
        {
            // Queued on the dialog thread when needed, otherwise run at once on the caller's
            // thread.
            this.core.BeginInvoke(workProc, args);
        }
        /// <summary>
        /// ワーカー スレッドが、System.Windows.Forms.Control 作成されたベース ハンドルと同じスレッドで存在する、
        /// コントロールのいずれかのメソッドを呼び出せるようにします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        public void BeginInvoke(System.Windows.Forms.MethodInvoker workProc)
        {
            this.core.BeginInvoke(workProc);
        }
        /// <summary>
        /// ワーカー スレッドが、System.Windows.Forms.Control 作成されたベース ハンドルと同じスレッドで存在する、
        /// コントロールのいずれかのメソッドを呼び出せるようにします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        /// <param name="args">processDelegate で指定した処理のデリゲートに渡された引数</param>
        public void Invoke(Action<object> workProc, object args)
        {
            // Waits for the delegate and rethrows its exception on the calling thread.
            this.core.Invoke(workProc, args);
        }
        /// <summary>
        /// ワーカー スレッドが、System.Windows.Forms.Control 作成されたベース ハンドルと同じスレッドで存在する、
        /// コントロールのいずれかのメソッドを呼び出せるようにします。
        /// </summary>
        /// <param name="workProc">処理として呼ばれるデリゲート</param>
        public void Invoke(System.Windows.Forms.MethodInvoker workProc)
        {
            this.core.Invoke(workProc);
        }
        /// <summary>
        /// 進捗表示の再描画を通知します。
        /// </summary>
        public void UpdateProgress()
        {
            core.UpdateProgress();
        }
    }
}
