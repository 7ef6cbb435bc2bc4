namespace eTiling.Stage
{
	using System;
	using System.Threading;
	using System.Windows.Forms;
	using Error = StageCtrl.Error;

	class DummyStageController : IStageController
	{
		#region Fields

		System.Threading.Thread jogMoveThread;
		bool jogMoveTerminate = false;
		readonly DummyStageForm form;
		readonly string sendDataFilePath;
		readonly StageAxisSettings axisSetting;

		readonly int[] axisSpeed = new int[] { 5000, 5000, 5000 };
		readonly int[] axisJogStartTime = new int[] { -1, -1, -1 };
		readonly int[] axisJogDirection = new int[3];
		#endregion

		#region Constructors

		public DummyStageController(string name, StageAxisSettings axisSetting)
		{
			this.sendDataFilePath = ApplicationSetting.CombineAppDataFolder(
				string.Format("DummyStage_{0}.txt", name));

			this.form = new DummyStageForm(name, this.sendDataFilePath);
			this.axisSetting = axisSetting;
		}
		#endregion

		#region IDisposable 実装

		public void Dispose()
		{
		}
		#endregion

		public StageAxisSettings AxisSettings
		{
			get { return this.axisSetting; }
		}

		/// <summary>The limits the stage window keeps the position in.</summary>
		internal DummyStageSettings Settings
		{
			get { return this.form.Settings; }
		}

		void IsBackground()
		{
#if !DEBUG
			if (System.Threading.Thread.CurrentThread.IsBackground) {
				throw new InvalidOperationException("is background");
			}
#endif
		}

		public void SendStageCtrl()
		{
			this.IsBackground();
		}

		public void SendSetUseStageName(string strStageName)
		{
			this.IsBackground();
		}

		public void SendSetUseMakerType(short sMaker)
		{
			this.IsBackground();
		}

		public int SendSetCommunicationParams(int nComPort,
											  int nSpeed,
											  int nParityBit,
											  int nBitLen,
											  int nStopBit,
											  int nFlow,
											  int nDelim)
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SendSetCommunicationParams(int nComPort,
											  int nSpeed,
											  int nParityBit,
											  int nBitLen,
											  int nStopBit,
											  int nFlow,
											  int nDelim,
											  int nTimeOut)
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SendOpenComPort()
		{
			this.IsBackground();

			try {
				this.form.Show();
			} catch {
			}

			return (int)Error.SUCCESS;
		}

		public int SendCloseComPort()
		{
			this.IsBackground();

			try {
				this.form.Hide();
			} catch {
			}

			return (int)Error.SUCCESS;
		}

		public int SendGetStagePosition(ref int iXpos, ref int iYpos, ref int iZpos)
		{
			this.IsBackground();
			iXpos = this.form.X;
			iYpos = this.form.Y;
			iZpos = this.form.Z;
			return (int)Error.SUCCESS;
		}

		public int SendMoveABS(int lXpos, int lYpos, int lZpos)
		{
			this.IsBackground();

			this.form.X = lXpos;
			this.form.Y = lYpos;
			this.form.Z = lZpos;
			return (int)Error.SUCCESS;
		}

		public int SendMoveREL(int lXpos, int lYpos, int lZpos)
		{
			this.IsBackground();

			this.form.X += lXpos;
			this.form.Y += lYpos;
			this.form.Z += lZpos;

			return (int)Error.SUCCESS;
		}

		public int SendMoveJOG(short iDirectionX, short iDirectionY, short iDirectionZ)
		{
			this.IsBackground();

			int[] directions = { iDirectionX, iDirectionY, iDirectionZ };
			for (int i = 0; i < directions.Length; ++i) {
				if (this.axisJogDirection[i] != directions[i]) {
					this.axisJogDirection[i] = directions[i];
					this.axisJogStartTime[i] = Environment.TickCount;
				}
			}

			if (iDirectionX != 0 || iDirectionY != 0 || iDirectionZ != 0) {
				// 移動開始
				if (this.jogMoveThread == null) {
					this.jogMoveTerminate = false;
					this.jogMoveThread = new Thread(new ThreadStart(this.axisJogTimer_Tick));
					this.jogMoveThread.Start();
				}
			} else if (iDirectionX == 0 && iDirectionY == 0 && iDirectionZ == 0) {
				// 移動終了
				this.jogMoveTerminate = true;
				if (this.jogMoveThread != null) {
					if (!this.jogMoveThread.Join(1000)) {
						this.jogMoveThread.Abort();
					}
					this.jogMoveThread = null;
				}
			}

			return (int)Error.SUCCESS;
		}

		public int SendStopMove()
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SendStopNow()
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SendMoveOriginPosition()
		{
			this.IsBackground();

			return this.SendMoveABS(0, 0, 0);
		}

		/// <summary>
		/// Stageの各速度指定パラメータを各軸独立に指定します
		/// </summary>
		public int SendSetMoveSpeeds(short sAxis, int lFirstSpeed, int lSpeed, int lUpDown)
		{
			this.IsBackground();

			this.axisSpeed[(int)sAxis] = lFirstSpeed;
			return (int)Error.SUCCESS;
		}

		public int SendRemoteStage(int bRemote)
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		/// <summary>
		/// stage動作中かどうか判定する
		/// </summary>
		public int SendIsStageRunning()
		{
			this.IsBackground();

			return 0;
		}

		/// <summary>
		/// SendIsStageRunningのExtensionメソッド
		/// </summary>
		public int SendIsStageRunningEx()
		{
			this.IsBackground();

			return 0;
		}

		public int SendIsStopByLimit(short sAxis)
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SendGetStageStatus()
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SetStageDirection(int iAxis,
									 int iDirection)
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SendInitialize()
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		public int SendGetStageFunctionProperty(StageFunctionPropertyId id, ref int value)
		{
			this.IsBackground();

			return 0;
		}

		public int SendData(string strData)
		{
			this.IsBackground();

			if (this.form != null && this.form.Visible) {
				this.form.OutputReceiveData(strData);
			}

			return (int)Error.SUCCESS;
		}


		public int SetStagePosition(int lXpos, int lYpos, int lZpos)
		{
			this.IsBackground();

			return (int)Error.SUCCESS;
		}

		void axisJogTimer_Tick()
		{
			while (!this.jogMoveTerminate) {
				int now = Environment.TickCount;
				this.form.Invoke(new MethodInvoker(() => {
					if (this.axisJogDirection[0] != 0) {
						int d = (int)((now - this.axisJogStartTime[0]) / 1000.0 * this.axisSpeed[0]);
						if (d > 0) {
							this.form.X += d * this.axisJogDirection[0];
							this.axisJogStartTime[0] = now;
						}
					}
					if (this.axisJogDirection[1] != 0) {
						int d = (int)((now - this.axisJogStartTime[1]) / 1000.0 * this.axisSpeed[1]);
						if (d > 0) {
							this.form.Y += d * this.axisJogDirection[1];
							this.axisJogStartTime[1] = now;
						}
					}
					if (this.axisJogDirection[2] != 0) {
						int d = (int)((now - this.axisJogStartTime[2]) / 1000.0 * this.axisSpeed[2]);
						if (d > 0) {
							this.form.Z += d * this.axisJogDirection[2];
							this.axisJogStartTime[2] = now;
						}
					}
				}));
				Thread.Sleep(50);
			}
		}

		public int ReceiveData(ref string strData, ref int iStatus)
		{
			this.IsBackground();

			if (System.IO.File.Exists(this.sendDataFilePath)) {
				using (var sr = new System.IO.StreamReader(this.sendDataFilePath)) {
					strData = sr.ReadLine();
				}
			}

			return (int)Error.SUCCESS;
		}
	}
}
