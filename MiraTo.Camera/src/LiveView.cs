/*
 * Shows a live camera preview. It repeatedly asks a VsCamera for the frame size, makes sure the
 * displayed JaldanixImageData matches that size, captures into it and repaints. The grab is driven
 * either by a WinForms timer on the UI thread or by a separate thread, as chosen by ThreadProc;
 * the thread hands every change of ImageData and every repaint to the UI thread with BeginInvoke.
 * Both loops share cancelCapture as their stop signal. StartLive and StopLive each pick the driver
 * from ThreadProc, so that flag must not change while live, and Camera must be set before
 * StartLive.
 */
namespace MiraTo.Camera {
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using MiraTo.Imaging;
    using MiraTo.Imaging.Forms;
    using MiraTo.Win32;

    /// <summary>
    /// VsCamera ライブビューコントロールを表します。
    /// </summary>
    public class LiveView : ImageViewBase {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Drives timer mode; its Interval is also the pause between grabs in thread mode, and
        /// IsLive reads its Enabled flag.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private VsCamera camera;
        private Thread captureThread;
        /// <summary>
        /// Stop signal for both loops: the capture thread checks it on each pass and before each
        /// repaint step, and timer_Tick's finally block reads it to decide whether to restart the
        /// timer.
        /// </summary>
        private bool cancelCapture;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                // Ends the capture loop after its current pass and makes any repaint still queued
                // skip its steps.
                cancelCapture = true;
                this.timer.Dispose();
            }
            if(disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        public LiveView() {
            InitializeComponent();
            // Default of 80 ms; in thread mode it is the pause between grabs, while StartLive in
            // timer mode replaces it with 10 ms.
            this.timer.Interval = 80;
            this.timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// カメラを取得または設定します。
        /// </summary>
        public VsCamera Camera {
            get { return this.camera; }
            set { this.camera = value; }
        }

        /// <summary>
        /// Live 映像の更新間隔の取得または設定をします。
        /// 単位はミリ秒です。
        /// </summary>
        public int Interval {
            get { return this.timer.Interval; }
            set { this.timer.Interval = value; }
        }

        /// <summary>
        /// Live プレビューが開始しているかどうかを示す値を取得します。
        /// </summary>
        public bool IsLive {
            // Only timer mode starts the timer, so this stays false in thread mode; it is also
            // false for the length of each tick, since timer_Tick stops the timer while it grabs.
            get { return this.timer.Enabled; }
        }

        /// <summary>
        /// キャプチャが失敗した際に発生します。
        /// </summary>
        public event System.EventHandler<ExceptionEventArgs> FailedCapture;

        /// <summary>
        /// Live プレビューを開始します。
        /// </summary>
        public void StartLive() {
            // The camera is started on every call, even when a capture thread already exists; a
            // null Camera throws here before any other state changes.
            this.camera.StartLive(this);
            if(!this.threadProc) {
                // Overwrites any Interval set earlier, so a different timer rate has to be set
                // after StartLive.
                this.timer.Interval = 10;
                cancelCapture = false;
                this.timer.Start();
            }
            else {
                // Keeps a second call from starting a second thread; StopLive clears the field so
                // that a later start creates a new thread.
                if(this.captureThread == null) {
                    cancelCapture = false;
                    this.captureThread = new Thread(this.CaptureThread);
                    this.captureThread.Start();
                }
            }
        }

        /// <summary>
        /// Live プレビューを停止します。
        /// </summary>
        public void StopLive() {
            this.camera.StopLive();
            if(!this.threadProc) {
                cancelCapture = true;
                this.timer.Stop();
            }
            else {
                if(this.captureThread != null) {
                    cancelCapture = true;
                    // Blocks the caller until the loop sees the flag and returns, which can take
                    // one capture plus one Interval of sleep.
                    this.captureThread.Join();
                    this.captureThread.Abort();
                    this.captureThread = null;
                }
            }
        }

        #region キャプチャスレッド実行フラグ

        /// <summary>
        /// 画像取得処理を別スレッドで実行するかどうかを示す値を取得または設定します。
        /// </summary>
        public bool ThreadProc {
            get { return this.threadProc; }
            set { this.threadProc = value; }
        }

        /// <summary>
        /// False uses the UI timer, true the capture thread.
        /// </summary>
        private bool threadProc;

        #endregion

        #region 汎用型スレッド

        /// <summary>
        /// Runs on the capture thread. current mirrors the image this loop last handed to
        /// ImageData, because the UI-thread assignment queued by BeginInvoke may not have run yet
        /// when the next frame is captured.
        /// </summary>
        private void CaptureThread() {
            int width = 0, height = 0;
            JaldanixPixelFormat pixelFormat = JaldanixPixelFormat.Unknown;
            MethodInvoker repainter = null;
            // Starts from the control's current image, so an image set before StartLive is reused
            // when its size and format still match.
            JaldanixImageData current = ImageData;
            while(!cancelCapture) {
                try {
                    MethodInvoker proc1 = null;
                    MethodInvoker proc2 = null;
                    VsCaptureResults result;
                    {
                        // A false return becomes an exception, which the catch below turns into a
                        // FailedCapture event before sleeping and trying again.
                        if(!this.camera.GetSize(out width, out height, out pixelFormat)) throw new Exception();
                        JaldanixImageData image = current;
                        if(image == null) {
                            image = new JaldanixImageData(width, height, pixelFormat);
                            current = image;
                            if(proc1 == null) {
                                proc1 = new MethodInvoker(delegate() {
                                    // Runs later on the UI thread; image is declared inside the
                                    // loop, so each delegate keeps the image of its own pass.
                                    ImageData = image;
                                });
                            }
                            // BeginInvoke queues this ahead of the repaint below, so ImageData
                            // holds the new image before it is painted.
                            base.BeginInvoke(proc1);
                        }
                        else if(image.Width != width || image.Height != height || image.PixelFormat != pixelFormat) {
                            JaldanixImageData old = image;
                            // Example: when frames change from 640x480 to 1280x960, a new image is
                            // made here while the old one stays on screen until proc2 swaps it.
                            image = new JaldanixImageData(width, height, pixelFormat);
                            current = image;
                            if(proc2 == null) {
                                proc2 = new MethodInvoker(delegate() {
                                    ImageData = image;
                                    // The old image is disposed on the UI thread only after
                                    // ImageData already points at the new one.
                                    old.Dispose();
                                });
                            }
                            base.BeginInvoke(proc2);
                        }
                        // Capture fills the image chosen above, so after a size change the frame
                        // never goes into a buffer with the old dimensions.
                        result = this.camera.Capture(image);
                    }
                    if(result == VsCaptureResults.Failure) throw new Exception();
                    if(!cancelCapture) {
                        if(repainter == null) {
                            repainter = () => {
                                // Each step is gated because the delegate may run after StopLive
                                // or Dispose has set the flag.
                                if(!cancelCapture) ChangeImage();
                                if(!cancelCapture) Invalidate();
                                if(!cancelCapture) Update();
                            };
                        }
                        this.BeginInvoke(repainter);   // InvokeだとForm.Closeでデッドロックする可能性がある。
                    }
                }
                catch(Exception ex) {
                    // Any handler runs on the capture thread, not the UI thread, so it has to
                    // marshal any access to controls itself.
                    Console.WriteLine(ex.ToString());
                    if(this.FailedCapture != null) {
                        this.FailedCapture(this, new ExceptionEventArgs(ex));
                    }
                }
                // The sleep follows a failure too, which spaces out repeated FailedCapture events
                // by Interval.
                Thread.Sleep(this.Interval);
            }
        }

        #endregion

        #region Timerバージョン

        /// <summary>
        /// Does the same size check and capture as CaptureThread, but synchronously on the UI
        /// thread, so ImageData can be replaced directly.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e) {
            // The timer is stopped during the grab so ticks cannot pile up while capture and
            // repaint run. Unless StopLive ran, the finally block restarts it even after a
            // failure, so FailedCapture may fire on every tick.
            this.timer.Stop();
            try {
                {
                    int width = 0, height = 0;
                    JaldanixPixelFormat pxiselFormat = JaldanixPixelFormat.Unknown;
                    if(!this.camera.GetSize(out width, out height, out pxiselFormat)) throw new Exception();
                    JaldanixImageData image = ImageData;
                    if(image == null) {
                        image = new JaldanixImageData(width, height, pxiselFormat);
                        ImageData = image;
                    }
                    else if(image.Width != width || image.Height != height || image.PixelFormat != pxiselFormat) {
                        // Disposing before replacing is possible here because no paint can run in
                        // between while this handler holds the UI thread.
                        image.Dispose();
                        image = new JaldanixImageData(width, height, pxiselFormat);
                        ImageData = image;
                    }
                    VsCaptureResults result = this.camera.Capture(image);
                    if(result == VsCaptureResults.Failure) throw new Exception();
                }
                ChangeImage();
                // Refresh invalidates and repaints at once, so the frame is drawn before the
                // finally block restarts the timer.
                Refresh();
            }
            catch(Exception ex) {
                Console.WriteLine(ex.ToString());
                if(this.FailedCapture != null) {
                    this.FailedCapture(this, new ExceptionEventArgs(ex));
                }
            }
            finally {
                if(!cancelCapture) this.timer.Start();
            }
        }

        #endregion
    }
}
