/*
 * Keeps one optional microscope connection and its control window for the whole application,
 * storing window location, visibility, connection state and chosen type in a profile. The static
 * constructor decides availability once and lists the selectable types. StartControl tears down
 * any previous session, then creates the microscope and form and hands over the saved connection
 * state. TerminateControl saves the profile and releases both. Show and hide calls update a flag,
 * so the next session and the saved profile remember visibility. When the feature is unavailable,
 * no profile is created and every call does nothing or returns defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace eTiling.Microscope
{
    /// <summary>
    /// 透過率
    /// </summary>
    internal class Transmissivity
    {
        private string name;
        private int no;

        /// <summary>
        /// Pairs a display name with a number; both are fixed at construction.
        /// </summary>
        public Transmissivity(string _name, int _no)
        {
            this.name = _name;
            this.no = _no;
        }

        /// <summary>
        /// 表示名を取得する
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// 番号を取得する
        /// </summary>
        public int No
        {
            get { return this.no; }
        }
    }

    /// <summary>
    /// 顕微鏡の管理クラス
    /// </summary>
    internal static class MicroscopeManager
    {
        /// <summary>
        /// WindowPlacement
        /// </summary>
        private static readonly ProfileMicroscope profileMicroscope;
        /// <summary>
        /// 制御フォーム
        /// </summary>
        private static FormMicroscopeControl form;
        /// <summary>
        /// 制御フォームに表示
        /// </summary>
        private static bool formVisible;
        /// <summary>
        /// 顕微鏡
        /// </summary>
        private static IMicroscope microscope;

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static MicroscopeManager()
        {
            // Availability needs both the configuration switch and the protection option; Enabled
            // is get-only, so it is fixed for the process.
            if (TilingConfig.Instance.MicroscopeEnabled)
            {
                Enabled = ProtectCheck.ProtectChecker.HasMicroscopeOption;
            }
            else
            {
                Enabled = false;
            }
            if (Enabled)
            {
                profileMicroscope = new ProfileMicroscope();

                profileMicroscope.Reload();
                formVisible = profileMicroscope.Visible;

                List<MicroscopeType> microscopeTypes = new List<MicroscopeType>();
                // Simulator types are offered only when the profile's Dummy flag is set, and every
                // type must also report itself enabled.
                bool dummy = profileMicroscope.Dummy;
                foreach (MicroscopeType microscopeType in Enum.GetValues(typeof(MicroscopeType)))
                {
                    if (!dummy && microscopeType.IsSimulator())
                    {
                        continue;
                    }
                    if (microscopeType.Enabled())
                    {
                        microscopeTypes.Add(microscopeType);
                    }
                }
                // The types are sorted by each type's Order value rather than by enum declaration
                // order.
                MicroscopeTypes = microscopeTypes.OrderBy(m => m.Order()).ToArray();

                // A saved type that is no longer offered is reset to None; the change stays in
                // memory until the profile is next saved.
                if (!MicroscopeTypes.Contains(profileMicroscope.MicroscopeType))
                {
                    profileMicroscope.MicroscopeType = MicroscopeType.None;
                }
            }
            else
            {
                // MicroscopeTypes stays null, not empty, when unavailable, so callers check
                // Enabled first.
                MicroscopeTypes = null;
            }
        }

        /// <summary>
        /// 顕微鏡が利用可能
        /// </summary>
        public static bool Enabled { get; }
        /// <summary>
        /// 顕微鏡の種類
        /// </summary>
        public static MicroscopeType[] MicroscopeTypes { get; }
        /// <summary>
        /// 顕微鏡の種類
        /// </summary>
        public static MicroscopeType MicroscopeType
        {
            // profileMicroscope is null when unavailable, so this falls back to None.
            get { return profileMicroscope?.MicroscopeType ?? MicroscopeType.None; }
        }
        /// <summary>
        /// 制御フォームを表示しているかどうかを取得する
        /// </summary>
        public static bool ControlFormVisible
        {
            get { return form != null && form.Visible; }
        }
        /// <summary>
        /// 顕微鏡の現在の状態を取得する
        /// </summary>
        public static MicroscopeStatus MicroscopeStatus
        {
            get
            {
                if (form != null)
                {
                    return form.MicroscopeStatus;
                }
                else
                {
                    return MicroscopeStatus.Empty;
                }
            }
        }

        /// <summary>
        /// 制御開始
        /// </summary>
        /// <param name="_calibrationManager">補正管理</param>
        /// <param name="_listener">顕微鏡制御リスナー</param>
        public static void StartControl(IMicroscopeCalibrationManager _calibrationManager, IMicroscopeListener _listener)
        {
            StartControl(MicroscopeType, _calibrationManager, _listener);
        }

        /// <summary>
        /// 制御開始
        /// </summary>
        /// <param name="_microscopeType">顕微鏡の種類</param>
        /// <param name="_calibrationManager">顕微鏡較正管理</param>
        /// <param name="_listener">顕微鏡制御リスナー</param>
        public static void StartControl(MicroscopeType _microscopeType, IMicroscopeCalibrationManager _calibrationManager, IMicroscopeListener _listener)
        {
            if (!Enabled)
            {
                return;
            }
            if (!_microscopeType.Enabled())
            {
                return;
            }
            // Any running session is saved and closed before the new type is applied, so only one
            // form and one microscope exist at a time.
            TerminateControl();
            if (_microscopeType == MicroscopeType.None)
            {
                // Choosing None ends control and saves the choice at once, without creating a
                // form.
                profileMicroscope.MicroscopeType = _microscopeType;
                profileMicroscope.Save();
                return;
            }
            // 作成
            MicroscopeManager.microscope = _microscopeType.CreateMicroscope();
            MicroscopeManager.form = new FormMicroscopeControl();
            // 顕微鏡リスナーを設定する
            MicroscopeManager.form.SetCalibrationManager(_calibrationManager);
            MicroscopeManager.form.SetListener(_listener);
            // ウィンドウサイズ・表示状態をセットする
            MicroscopeManager.form.Location = profileMicroscope.Location;
            // 顕微鏡を接続する
            MicroscopeManager.form.Initialize(MicroscopeManager.microscope, profileMicroscope.Connected);
            // The visibility from the previous session, or from the last Show or Hide call,
            // decides whether the form appears.
            if (MicroscopeManager.formVisible)
            {
                ShowControlForm();
            }
            // The new type is stored in the profile here but written to disk only when
            // TerminateControl or a later None selection saves it.
            profileMicroscope.MicroscopeType = _microscopeType;

            // 開かれた状態を持続させる必要がある。
            form.ConnectionStatusChanged += Form_ConnectionStatusChanged;
        }
        /// <summary>
        /// 制御終了
        /// </summary>
        public static void TerminateControl()
        {
            try
            {
                // Returning from inside try still runs the finally block, so a microscope is
                // disconnected even when no form exists.
                if (MicroscopeManager.form == null)
                {
                    return;
                }
                // Profile state is captured before the form is closed and disposed, while its
                // Location is still readable.
                profileMicroscope.Location = MicroscopeManager.form.Location;
                profileMicroscope.Visible = MicroscopeManager.formVisible;
                profileMicroscope.Save();
                // The handler is detached before closing, so any status change raised while the
                // form shuts down no longer updates the profile.
                form.ConnectionStatusChanged -= Form_ConnectionStatusChanged;

                // close
                if (MicroscopeManager.form.Visible)
                {
                    MicroscopeManager.form.Close();
                }
                MicroscopeManager.form.Dispose();
                MicroscopeManager.form = null;
            }
            finally
            {
                // This runs even if saving or closing throws, so the microscope is always
                // disconnected and cleared.
                microscope?.Disconnect();
                microscope = null;
            }
        }
        /// <summary>
        /// 顕微鏡補正管理をセットする
        /// </summary>
        /// <param name="_calibrationManager">補正管理</param>
        public static void SetCalibrationManager(IMicroscopeCalibrationManager _calibrationManager)
        {
            // Without a running form the manager is dropped and must be passed again through
            // StartControl.
            MicroscopeManager.form?.SetCalibrationManager(_calibrationManager);
        }
        /// <summary>
        /// 顕微鏡制御フォームをアクティブにする
        /// </summary>
        public static void ActiveControlForm()
        {
            if (MicroscopeManager.form == null)
            {
                return;
            }
            MicroscopeManager.form.Activate();
        }
        /// <summary>
        /// 顕微鏡制御フォームを隠す
        /// </summary>
        public static void HideControlForm()
        {
            if (MicroscopeManager.form == null)
            {
                return;
            }
            MicroscopeManager.form.Visible = false;
            // The profile saves this flag rather than the form's state, so hiding carries over to
            // the next session.
            MicroscopeManager.formVisible = false;
        }
        /// <summary>
        /// 顕微鏡制御フォームを表示
        /// </summary>
        public static void ShowControlForm()
        {
            if (MicroscopeManager.form == null)
            {
                return;
            }
            MicroscopeManager.form.Visible = true;
            MicroscopeManager.formVisible = true;
        }

        /// <summary>
        /// フォームの接続状態が変更されたとき
        /// </summary>
        /// <param name="sender">発生元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private static void Form_ConnectionStatusChanged(object sender, EventArgs e)
        {
            // 接続状態
            profileMicroscope.Connected = form.IsConnecting;
        }
    }
}
