/*
 * Holds the state that project-file loading shares with its caller: the main form that owns a
 * progress dialog, the dialog itself while it is open, and a list of HeightMapImageInfo entries
 * that callers fill through HeightInfos. ShowProgress must run before UpdateProgress, IsCanceled
 * or EnablePreview, because those read the dialog directly. CloseProgress closes and disposes the
 * dialog and clears the reference.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace eTiling
{
    // ------------------------------------------------------------------
    // ユーザーデータ・クラス
    // ------------------------------------------------------------------
    internal class ProjectFilePersisterUserData
    {
        // メインフォーム
        private Form formMain;

        // プログレスフォーム
        private FormProgress formProgress;

        /// <summary>
        /// 読み込み情報のリスト
        /// </summary>
        private List<HeightMapImageInfo> heightInfos =
            new List<HeightMapImageInfo>();

        // コンストラクタ
        public ProjectFilePersisterUserData(Form mainForm)
        {
            // メインフォームの参照を保存します。
            formMain = mainForm;
        }

        // プログレスを表示
        public void ShowProgress()
        {
            // Each call creates a new dialog that starts at 0 percent, not cancelled, with the
            // preview check box shown.
            formProgress = new FormProgress();
            formProgress.MessageText = "Loading files...";
            formProgress.Percentage = 0;
            formProgress.IsCanceled = false;
            formProgress.VisiblePreviewCheckBox = true;

            // The dialog is registered as owned by the main form, so WinForms keeps it above the
            // owner and minimizes it along with the owner.
            formMain.AddOwnedForm(formProgress);
            formProgress.Show();
        }

        // プログレスを閉じる
        public void CloseProgress()
        {
            // The null check lets this run safely when the dialog was never shown or has already
            // been closed.
            if (formProgress != null)
            {
                formProgress.Close();
                formProgress.Dispose();
                formProgress = null;
            }
        }

        // プログレスを更新
        public void UpdateProgress(float p)
        {
            // p is a fraction: 0.5 becomes 50. The cast truncates, so 0.999 becomes 99, not 100.
            formProgress.Percentage = (int)(p * 100);
        }

        // キャンセルボタンが押されているか判定する
        public bool IsCanceled
        {
            get
            {
                // Reads the live dialog, so this is only valid between ShowProgress and
                // CloseProgress. Outside that window formProgress is null.
                return formProgress.IsCanceled;
            }
        }


        /// <summary>
        /// プレビューが有効か
        /// </summary>
        public bool EnablePreview
        {
            get
            {
                return formProgress.EnablePreview;
            }
        }

        /// <summary>
        /// 読み込み情報のリスト
        /// </summary>
        public List<HeightMapImageInfo> HeightInfos
        {
            get
            {
                // Returns the same list instance every time, so additions made by callers stay in
                // this object.
                return heightInfos;
            }
        }


    }
}
