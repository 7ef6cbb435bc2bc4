using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using System.Management;

using eTiling.Resources;
using Logging;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using eTiling.Microscope;

using eTiling.Stage.OperationDevice;

namespace eTiling.Stage {
	/// <summary>
	/// メイン
	/// </summary>
	public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow {
		/// <summary>
		/// ステージのシリアルポートのフロー コントロールの種類を指定する
		/// </summary>
		/// 
		/// <remarks>
		/// <note type="caution">値は SIOprmFlow とは一致しない。</note>
		/// <para>SZ8XX.dll READMEファイルより抜粋</para>
		/// <include file='IOole_SZ8XX.AxSZ8XX.AXSZ8XX.xml' path='/doc/type[@name="SZ8XX.AxSZ8XX.AXSZ8XX.SIOprmFlow"]/*' />
		/// </remarks>
		public enum ENUM_FLOW {
			/// <summary>
			/// なし
			/// </summary>
			EN_FLOW_NONE,
			/// <summary>
			/// Xon/Xoffフロー コントロール
			/// </summary>
			EN_FLOW_XONOFF,
			/// <summary>
			/// ハードウェアフロー コントロール
			/// </summary>
			EN_FLOW_HARD,
			/// <summary>
			/// SIRCS フロー コントロール
			/// </summary>
			EN_FLOW_RSCS,
		}

		/// <summary>
		/// ビット長の指定
		/// </summary>
		/// 
		/// <remarks>
		/// <note type="caution">値は SIOprmBit とは一致しない。</note>
		/// <para>SZ8XX.dll READMEファイルより抜粋</para>
		/// <include file='IOole_SZ8XX.AxSZ8XX.AXSZ8XX.xml' path='/doc/type[@name="SZ8XX.AxSZ8XX.AXSZ8XX.SIOprmBit"]/*' />
		/// </remarks>
		public enum ENUM_BITLENGTH {
			/// <summary>
			/// 7ビット
			/// </summary>
			EN_LEN_7BIT,
			/// <summary>
			/// 8ビット
			/// </summary>
			EN_LEN_8BIT,
		}

		/// <summary>
		/// ステージのシリアルポートのストップビット指定
		/// </summary>
		/// 
		/// <remarks>
		/// <note type="caution">値は SIOprmStop とは一致しない。</note>
		/// <para>SZ8XX.dll READMEファイルより抜粋</para>
		/// <include file='IOole_SZ8XX.AxSZ8XX.AXSZ8XX.xml' path='/doc/type[@name="SZ8XX.AxSZ8XX.AXSZ8XX.SIOprmStop"]/*' />
		/// </remarks>
		public enum ENUM_STOPBIT {
			/// <summary>
			/// 1ビット
			/// </summary>
			EN_STOP_1BIT,
			/// <summary>
			/// 1.5ビット（データ長7ビットを設定している場合選択不可能です。）
			/// </summary>
			EN_STOP_15BIT,
			/// <summary>
			/// 2ビット
			/// </summary>
			EN_STOP_2BIT,
		}

		/// <summary>
		/// ステージのシリアルポートのパリティ指定
		/// </summary>
		/// 
		/// <remarks>
		/// <note type="caution">値は SIOprmParity とは一致しない。</note>
		/// <para>SZ8XX.dll READMEファイルより抜粋</para>
		/// <include file='IOole_SZ8XX.AxSZ8XX.AXSZ8XX.xml' path='/doc/type[@name="SZ8XX.AxSZ8XX.AXSZ8XX.SIOprmParity"]/*' />
		/// </remarks>
		public enum ENUM_PARITY {
			/// <summary>
			/// なし
			/// </summary>
			EN_PARITY_NONE,
			/// <summary>
			/// 偶
			/// </summary>
			EN_PARITY_EVEN,
			/// <summary>
			/// 奇
			/// </summary>
			EN_PARITY_ODD,
			/// <summary>
			/// 常に1
			/// </summary>
			EN_PARITY_MARK,
			/// <summary>
			/// 常に0
			/// </summary>
			EN_PARITY_SPACE,
		}

		/// <summary>
		/// ステージのシリアルポートのボーレートを指定する
		/// </summary>
		/// 
		/// <remarks>
		/// <note type="caution">値は SIOprmBaudRate とは一致しない。</note>
		/// <para>SZ8XX.dll READMEファイルより抜粋</para>
		/// <include file='IOole_SZ8XX.AxSZ8XX.AXSZ8XX.xml' path='/doc/type[@name="SZ8XX.AxSZ8XX.AXSZ8XX.SIOprmBaudRate"]/*' />
		/// </remarks>
		public enum ENUM_BAUDRATE {
			/// <summary>
			/// 110 bps
			/// </summary>
			EN_BAUD_110,
			/// <summary>
			/// 300 bps
			/// </summary>
			EN_BAUD_300,
			/// <summary>
			/// 600 bps
			/// </summary>
			EN_BAUD_600,
			/// <summary>
			/// 1200 bps
			/// </summary>
			EN_BAUD_1200,
			/// <summary>
			/// 2400 bps
			/// </summary>
			EN_BAUD_2400,
			/// <summary>
			/// 4800 bps
			/// </summary>
			EN_BAUD_4800,
			/// <summary>
			/// 9600 bps
			/// </summary>
			EN_BAUD_9600,
			/// <summary>
			/// 14400 bps
			/// </summary>
			EN_BAUD_14400,
			/// <summary>
			/// 19200 bps
			/// </summary>
			EN_BAUD_19200,
			/// <summary>
			/// 38400 bps
			/// </summary>
			EN_BAUD_38400,
			/// <summary>
			/// 56000 bps
			/// </summary>
			EN_BAUD_56000,
			/// <summary>
			/// 57600 bps
			/// </summary>
			EN_BAUD_57600,
			/// <summary>
			/// 115200 bps
			/// </summary>
			EN_BAUD_115200,
			/// <summary>
			/// 128000 bps
			/// </summary>
			EN_BAUD_128000,
			/// <summary>
			/// 256000 bps
			/// </summary>
			EN_BAUD_256000,
		}

		/// <summary>
		/// メッセージ終端を指定する
		/// </summary>
		/// 
		/// <remarks>
		/// <note type="caution">値は SIOprmDelimit とは一致しない。</note>
		/// <para>SZ8XX.dll READMEファイルより抜粋</para>
		/// <include file='IOole_SZ8XX.AxSZ8XX.AXSZ8XX.xml' path='/doc/type[@name="SZ8XX.AxSZ8XX.AXSZ8XX.SIOprmDelimit"]/*' />
		/// </remarks>
		public enum ENUM_DELIMIT {
			/// <summary>
			/// 改行(CRLF)
			/// </summary>
			EN_DELIMIT_CRLF,
			/// <summary>
			/// 改行(CR)
			/// </summary>
			EN_DELIMIT_CR,
			/// <summary>
			/// 改行(LF)
			/// </summary>
			EN_DELIMIT_LF,
		}

		#region フォーカス移動関連

		/// <summary>
		/// フォーカスを移動する
		/// </summary>
		/// <param name="z"></param>
		internal void MoveZ(int z, bool requestCurPos) {
			// Runs the absolute move on a worker thread that takes the caller's thread name, and
			// blocks until it finishes, so the move is complete when MoveZ returns. X and Y stay
			// at the current capture position and only Z changes.
			System.Threading.ThreadStart ts;
			
			ts = delegate() {
				_activeStageCtrler.SendMoveABS(capturePosX, capturePosY, z);
			};
			System.Threading.Thread th = new System.Threading.Thread(ts);
			th.Name = Thread.CurrentThread.Name;
			th.Start();
			th.Join();
		}

		#endregion // フォーカス移動関連 endregion
		#region ステージ移動完了待ち関連

		/// <summary>
		/// ステージが移動中かどうかを返します。
		/// </summary>
		/// <returns>移動中なら true、移動していないなら false を返します。</returns>
		bool IsStageRunning() {
			int ret = 0;
			ThreadStart ts;

			// If the query throws StageException, ret stays 0 and the method reports "not running"
			// after showing the error and failing the background work.
			ts = delegate() {
				try {
					ret = _activeStageCtrler.SendIsStageRunningEx();
				} catch(StageException) {
					ETMessageBox.Show(MessageResource.AutoScanStageError
						, MessageResource.Error, MessageBoxButtons.OK
						, MessageBoxIcon.Warning);
					bgw.Failed(MessageResource.AutoScanStageError);
				}
			};
			// The same pattern as MoveZ: a named worker thread joined at once, so the call is
			// synchronous for the caller.
			Thread th = new Thread(ts);
			th.Name = Thread.CurrentThread.Name;
			th.Start();
			th.Join();

			return (ret != 0);
		}

		#endregion

		/// <summary>
		/// Shows the stage error box on a separate thread and waits for it to be closed before
		/// returning.
		/// </summary>
		private void ShowMessageBoxOfStageError(string message) {
			ThreadStart ts = delegate() {
				ETMessageBox.Show(message
					, MessageResource.Error, MessageBoxButtons.OK
					, MessageBoxIcon.Warning);
			};
			Thread th = new Thread(ts);
			th.Name = Thread.CurrentThread.Name;
			th.Start();
			th.Join();
		}

		#region Capture

		/// <summary>
		/// ワンショット画像をキャプチャーします。
		/// </summary>
		public void OneShotImageCapture() {
			bool status = false;

			// The body runs on a worker thread that is joined, so capture, autofocus and any
			// failure reporting all finish before OneShotImageCapture returns.
			ThreadStart ts = delegate() {
				int retry = 0;
				int width, height, stride;
				JaldanixPixelFormat pixFmt;
				// Polls the frame size until every dimension is positive. There are at most
				// cameraRetryCount retries, each cameraRetryInterval apart; with a count of 3 this
				// means up to 4 attempts in total.
				while(true) {
					Logging.TraceLog.WriteLine("[CamGetOneShotSize]");
					status = _vcamHelper.CamGetOneShotSize(out width, out height, out stride, out pixFmt);
					Logging.TraceLog.WriteLine("Return: {0}", status);
					Logging.TraceLog.WriteLine("Size: Witdh={0}, Height={1}, Stride={2}, PixelFormat={3}", width, height, stride, pixFmt);
					if( status == true && width > 0 && height > 0 && stride > 0 ) break;

					if( retry >= cameraRetryCount ) {
						Logging.TraceLog.WriteLine("CamGetOneShotSize failed.");
						break;
					}

					System.Threading.Thread.Sleep( cameraRetryInterval );
					retry += 1;
					Logging.TraceLog.WriteLine("Retry: Count={0}", retry);
				}

				// When the size or pixel format no longer matches the allocated buffer, the buffer
				// is rebuilt before capture. A nonpositive size aborts here instead, because no
				// buffer could hold the frame.
				if( width != _oneShotImage.ImageWidth || height != _oneShotImage.ImageHeight || pixFmt != _oneShotImage.SrcImagePixelFormat) {
					ETMessageBox.Show(MessageResource.ConfirmReset
						, MessageResource.ConfirmResetCaption, MessageBoxButtons.OK
						, MessageBoxIcon.Warning);
					if( width <= 0 || height <= 0 ) {
						ETMessageBox.Show("Failed Capture .",
							MessageResource.Error, MessageBoxButtons.OK,
							MessageBoxIcon.Hand);
						bgw.Failed("Failed Capture .");
						return;
					}

					FreeImageData();
					AllocImageData();
				}

				if( doAutoFocus ) {
					bool doAF = false;

					// Autofocus always runs on the first capture. After that it runs only on every
					// nudAutoFocus-th capture, for example 0, 5, 10 when the value is 5. It is
					// skipped after a failure unless a recovery Z position is available.
					if( captureCount == 0 ) { // 最初のキャプチャ
						doAF = true;
					} else {
						// nudAutoFocus.Value must not be 0, or the modulo throws.
						if( captureCount % (int)nudAutoFocus.Value == 0 ) {
							doAF = (autoFocusFailed == false) || _autoFocusUnitOperator.IsAFRecoveryZPos;
						}
					}
					decimal? zPosUm;

					if( doAF ) {
						autoFocusFailed = false == _autoFocusUnitOperator.DoAutoFocus(out zPosUm);
					} else {
						// オートフォーカスを実行しない回数
						zPosUm = _autoFocusUnitOperator.GetZPosUm();
					}

					// capturePosZUm keeps its previous value whenever no Z position is reported.
					if( zPosUm.HasValue ) {
						capturePosZUm = zPosUm.Value;
					}
				}

				// A return of 0 means the capture failed. That is reported, but the method still
				// returns normally.
				if( _vcamHelper.CamCaptureOneShot(_oneShotImage.SrcImage) == 0 ) {
					ETMessageBox.Show("Failed Capture .",
						MessageResource.Error, MessageBoxButtons.OK,
						MessageBoxIcon.Hand);
					bgw.Failed("Failed Capture .");
				}
			};
			Thread th = new Thread(ts);
			th.Name = Thread.CurrentThread.Name;
			th.Start();
			th.Join();
		}

		#endregion

		/// <summary>
		/// Repaints the map view synchronously on the UI thread; calls from other threads are
		/// marshalled through Invoke.
		/// </summary>
		private void FonMapViewUpdate(Rectangle prevBounds, Rectangle bounds, bool bAllImage = false) {
			if(mapViewPanel.InvokeRequired) {
				mapViewPanel.Invoke(new MethodInvoker(delegate {
					FonMapViewUpdate(prevBounds, bounds, bAllImage);
				}));
			} else {
				if(bAllImage) {
					mapViewPanel.Invalidate(bounds);
					mapViewPanel.Update();
				} else {
					if(prevBounds.IsEmpty) {
						mapViewPanel.Invalidate(bounds);
						mapViewPanel.Update();
					} else {
						// Overlapping areas are merged into one repaint. Disjoint areas are
						// painted separately, so the space between them is not redrawn.
						if(prevBounds.IntersectsWith(bounds)) {
							Rectangle union = Rectangle.Union(prevBounds, bounds);
							mapViewPanel.Invalidate(union);
							mapViewPanel.Update();
						} else {
							mapViewPanel.Invalidate(prevBounds);
							mapViewPanel.Update();

							mapViewPanel.Invalidate(bounds);
							mapViewPanel.Update();
						}
					}
				}
			}
		}

	}
}
