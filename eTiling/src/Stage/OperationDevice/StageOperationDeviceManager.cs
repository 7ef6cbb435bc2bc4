using System;
using eTiling.OperationDevice;
using eTiling.OperationDevice.D3connexion;

namespace eTiling.Stage.OperationDevice
{
	/// <summary>
	/// ステージ操作デバイス管理
	/// </summary>
	class StageOperationDeviceManager
	{
		/// <summary>
		/// ステージ操作デバイスWindow: 3Dconnexion
		/// </summary>
		class D3connexion3DMouseWindow : ID3connexion3DMouseWindow
		{
			/// <summary>
			/// ウィンドウ
			/// </summary>
			System.Windows.Forms.Form window;

			/// <summary>
			/// 3DconnexionWindowのウィンドウ
			/// </summary>
			public D3connexion3DMouseWindow( IStageControlWindow window )
			{
				// The wrapper needs a real Form so it can hook HandleCreated and HandleDestroyed;
				// any other IStageControlWindow is rejected here.
				this.window = window as System.Windows.Forms.Form;
				if( this.window == null ) {
					throw new ArgumentException();
				}
				// Window messages are relayed through OnWindowMessage so the 3D mouse watcher can
				// subscribe and unsubscribe on this wrapper without touching the main window.
				window.WindowMessage += new WndProcEventHandler( OnWindowMessage );
				this.window.HandleCreated += ( sender, e ) => {
					if( HandleCreated != null )
						HandleCreated.Invoke( this, EventArgs.Empty );
				};
				this.window.HandleDestroyed += ( sender, e ) => {
					if( HandleDestroyed != null )
						HandleDestroyed.Invoke( this, EventArgs.Empty );
				};
			}

			/// <summary>
			/// イベント: ウィンドウメッセージ
			/// </summary>
			public event WndProcEventHandler WindowMessage;

			/// <summary>
			/// イベント: WM_CREATE処理後にハンドルが作成された
			/// </summary>
			public event EventHandler HandleCreated;

			/// <summary>
			/// イベント: WM_DESTROY処理前にハンドルが破棄された
			/// </summary>
			public event EventHandler HandleDestroyed;

			/// <summary>
			/// ハンドル
			/// </summary>
			public IntPtr Handle
			{
				get { return window.Handle; }
			}

			/// <summary>
			/// ウインドウメッセージ処理
			/// </summary>
			/// <param name="m">ウィンドウメッセージが渡されます</param>
			private void OnWindowMessage( ref System.Windows.Forms.Message m )
			{
				// With no subscriber the message is simply dropped, so nothing passed in by
				// reference is ever changed.
				if( WindowMessage != null ) {
					WindowMessage.Invoke( ref m );
				}
			}
		}

		/// <summary>
		/// 初期化フラグ
		/// </summary>
		static bool initialized = false;

		/// <summary>
		/// ステージ操作デバイス
		/// </summary>
		static IStageOperationDevice device = null;

		/// <summary>
		/// ステージ操作コマンド実行インスタンス
		/// </summary>
		static StageCommandInvoker stageCommandInvoker = null;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="mainWindow">メインウィンドウ</param>
		public static void Initialize( IStageControlWindow mainWindow )
		{
			// The watcher must be initialised before GetStageOperationDevice can return a device;
			// until then that method returns null.
			D3connexion3DMouseWatcher.Initialize( new D3connexion3DMouseWindow( mainWindow ) );
			initialized = true;
		}

		/// <summary>
		/// ステージ操作デバイス取得
		/// </summary>
		/// <param name="stage">ステージ</param>
		/// <param name="stageAxes">ステージ制御軸数</param>
		/// <param name="xyStageModel">XYステージ モデル</param>
		/// <param name="zStageModel">Zステージ モデル</param>
		/// <param name="yAxisDisabled">Y軸が無い XYステージ</param>
		/// <param name="xyStageSpeed">XYステージの運用時のスピードとモーション係数</param>
		/// <param name="zStageSpeed">Zステージの運用時のスピードとモーション係数</param>
		/// <returns>
		/// ステージ操作デバイスを返します。
		/// </returns>
		public static IStageOperationDevice GetStageOperationDevice( IStageController stage, 
					int stageAxes, ModelOfStage xyStageModel, ModelOfStage zStageModel, bool yAxisDisabled,
					StageSpeed xyStageSpeed, StageSpeed zStageSpeed )
		{
			// The device and its invoker are created once and then reused, so the stage, axis
			// count, models and speeds passed on later calls are ignored until
			// DisposeStageOperationDevice clears them.
			if( D3connexion3DMouseWatcher.Initialized ) {
				if( device == null ) {
					stageCommandInvoker = new StageCommandInvoker( stage, stageAxes, xyStageModel, zStageModel, yAxisDisabled, xyStageSpeed, zStageSpeed );
					device = new eTiling.Stage.OperationDevice.D3connexion.StageOperationD3connexion3DMouse( stageCommandInvoker );
				}

				return device;
			}
			return null;
		}

		/// <summary>
		/// ステージ操作デバイス破棄
		/// </summary>
		public static void DisposeStageOperationDevice()
		{
			// The device is disposed before the invoker because the device was constructed around
			// that invoker.
			if( device != null ) {
				if( device is IDisposable ) {
					( device as IDisposable ).Dispose();
				}
				device = null;
			}

			if( stageCommandInvoker != null ) {
				stageCommandInvoker.Dispose();
				stageCommandInvoker = null;
			}
		}

		/// <summary>
		/// ウィンドウハンドルから3Dconnexionデバイスが接続しているかどうかを取得
		/// </summary>
		/// <param name="hWnd">対象とするウィンドウのハンドル</param>
		/// <returns>
		/// 3Dconnexionデバイスが接続している場合はtrueを返します
		/// </returns>
		public static bool IsDeviceConnected( IntPtr hWnd )
		{
			// StageOperationDeviceが既に存在している場合には、そちらに確認する
			if( device != null ) {
				// An existing device is asked first so that no second device instance is opened on
				// the same hardware.
				return device.IsConnecting;
			}

			if( D3connexion3DMouseWatcher.Initialized ) {
				return D3connexion3DMouseWatcher.MouseInstance.IsConnecting;
			}

			//初期化されていない場合
			//完全な精度ではないが、デバイスが１つしか接続されることを前提として下記のことを行う
			//1.デバイスインスタンスを生成する
			//2.デバイスインスタンス.IsConnectingを返す
			try {
				// This is a fallback when nothing is initialised: it opens a short-lived device
				// just to probe for a connection and disposes it straight away. It assumes only
				// one device is attached.
				using( eTiling.OperationDevice.D3connexion.D3connexion3DMouse device = D3connexion3DMouseFactory.Create( hWnd ) ) {
					return device.IsConnecting;
				}
			}
			catch {
				// Any failure while creating or probing the device is reported as not connected.
				return false;
			}
		}
	}
}
