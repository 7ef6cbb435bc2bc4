/*
 * A dialog that shows one panel for each device feature the microscope supports and drives
 * connecting and disconnecting it. Initialize gives each panel the matching interface cast, which
 * is null when the feature is absent, and hides that panel; OnLoad then closes the gaps left by
 * hidden panels and shrinks the form by the same height. Connect and Disconnect enable or disable
 * the panels, add or remove their device event handlers, and refresh device information and
 * status. After connecting, the current lens calibration goes to the calibration manager and its
 * depth of focus to the listener. Initialize must run before Connect, because Connect reads both
 * the microscope and the loaded settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using eTiling.CustomControls;
using eTiling.Logging;
using eTiling.Resources;

namespace eTiling.Microscope
{
	/// <summary>
	/// uCT}\
	/// </summary>
	internal class FormMicroscopeControl : Form
	{
		#region \
		/// <summary>
		/// Remembers each control's starting position and restacks the controls so that visible
		/// ones move up into the space of hidden ones.
		/// </summary>
		class ControlLayout
		{
			public void Add(Control control)
			{
				// The location is captured when Add is called, so the constructor calls it after
				// AutoFormScale to store scaled positions.
				this.defaultLayout.Add(Tuple.Create( control, control.Location ));
			}

			public int Layout()
			{
				// Controls are sorted by their original Y, and every saved location is restored
				// first, so calling Layout again does not add to earlier shifts.
				var layouts = this.defaultLayout.OrderBy(m => m.Item2.Y).ToList();
				layouts.ForEach(m => m.Item1.Location = m.Item2);

				int hideLength = 0;
				for (int i = 0; i < layouts.Count; i++)
				{
					if (layouts[i].Item1.Visible)
					{
						continue;
					}
					int length;
					if (i < layouts.Count - 1)
					{
						// The gap for a hidden control runs from its top to the next control's
						// top. Earlier shifts moved both tops by the same amount, so this still
						// equals the original spacing. Example: tops 10, 80 and 150 with the
						// middle one hidden give length 70, and the third control moves to 80.
						length = layouts[i + 1].Item1.Top - layouts[i].Item1.Top;
					}
					else
					{
						// The last control has no successor, so its gap runs from its original Y
						// to the bottom of the form's client area.
						length = layouts[i].Item1.FindForm().ClientSize.Height - layouts[i].Item2.Y;
					}
					hideLength += length;
					for (int j = i + 1; j < layouts.Count; j++)
					{
						layouts[j].Item1.Top -= length;
					}
				}
				// The total height removed is returned so that OnLoad can shrink the form by the
				// same amount.
				return hideLength;
			}

			private List<Tuple<Control, Point>> defaultLayout = new List<Tuple<Control, Point>>();
		}
		#endregion

		#region Private Field
		/// <summary>
		/// Mmscope
		/// </summary>
		private IMicroscope microscope;

		/// <summary>
		/// Persisted lens data; Connect copies the calibration name and depth of focus onto device
		/// lenses with the same No.
		/// </summary>
		private MicroscopeSettings settings;

		/// <summary>
		/// R}[
		/// </summary>
		private static Bitmap remoteOnImage;

		/// <summary>
		/// T[oR}[
		/// </summary>
		private static Bitmap remoteOffImage;

		/// <summary>
		/// Controls are registered in the constructor and laid out once in OnLoad.
		/// </summary>
		private ControlLayout controlLayout = new ControlLayout();

		/// <summary>
		/// \
		/// </summary>
		private bool isUpdating;

		private IMicroscopeCalibrationManager calibrationManager;

		/// <summary>
		/// //
		/// </summary>
		private IMicroscopeListener listener;

		private System.ComponentModel.IContainer components;
		private CustomCheckBox chkConnect;
		private Button btnSetLensCalibration;
		private MicFBCassetteControl micFBCassetteControl;
		private MicEpiAsControl micEpiAsControl;
		private MicFiberIlluminationsControl micFiberIlluminationsControl;
		private MicDiaLampControl micDiaLampControl;
		private MicEpiLampControl micEpiLampControl;
		private MicNosepieceControl micNosepieceControl;
		private MicObservationModeSetControl micObservationModeSetControl;
		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// RXgN^
		/// </summary>
		public FormMicroscopeControl()
		{
			this.InitializeComponent();

			if (TilingConfig.ApplicationIcon != null)
			{
				this.Icon = TilingConfig.ApplicationIcon;
			}

			// Both images are static, so they are scaled once for the first form and shared by
			// later instances; they are assigned together, which makes checking one enough.
			if (remoteOnImage == null)
			{
				remoteOnImage = (Bitmap)ApplicationScale.ScaleImage(Properties.Resources.remote_on);
				remoteOffImage = (Bitmap)ApplicationScale.ScaleImage(Properties.Resources.remote_off);
			}

			ApplicationUIControlFont.SetApplicationFont(this);
			ApplicationScale.AutoFormScale(this);
			// Registration order does not matter, because Layout sorts by original Y.
			this.controlLayout.Add(micObservationModeSetControl);
			this.controlLayout.Add(micNosepieceControl);
			this.controlLayout.Add(micEpiLampControl);
			this.controlLayout.Add(micDiaLampControl);
			this.controlLayout.Add(micFiberIlluminationsControl);
			this.controlLayout.Add(micEpiAsControl);
			this.controlLayout.Add(micFBCassetteControl);
		}

		/// <summary>
		/// Xs
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// A connected microscope is disconnected first, which removes the panels' device event
			// handlers and notifies the listener.
			if (this.IsConnecting)
			{
				this.Disconnect();
			}
			this.microscope = null;

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Public Property
		/// <summary>
		/// ~eξԂԂ?
		/// </summary>
		public bool IsConnecting
		{
			// Reports false while no microscope has been set.
			get { return this.microscope?.IsConnecting ?? false; }
		}
		/// <summary>
		/// ~eξԂ擾B
		/// </summary>
		public MicroscopeStatus MicroscopeStatus
		{
			get
			{
				// DepthOfFocus stays NaN unless the microscope is a nosepiece and has a current
				// lens.
				MicroscopeStatus status = MicroscopeStatus.Empty;
				status.IsConnecting = this.IsConnecting;

				INosepiece nosepiece = this.microscope as INosepiece;
				if (nosepiece == null)
				{
					status.HasNosepiece = false;
					status.DepthOfFocus = double.NaN;
				}
				else
				{
					status.HasNosepiece = true;
					status.DepthOfFocus = double.NaN;
					Lens lens = nosepiece.Lens;
					if (lens != null)
					{
						status.DepthOfFocus = lens.DepthOfFocus;
					}
				}
				return status;
			}
		}
		#endregion

		#region Public Event
		/// <summary>
		/// Subscribe the connection status changed event.
		/// </summary>
		public event EventHandler ConnectionStatusChanged;

		#endregion

		#region Public Method
		/// <summary>
		/// ~etHCXg
		/// </summary>
		/// <param name="_microscope">~e</param>
		/// <param name="_connect">^XL</param>
		public void Initialize(IMicroscope _microscope, bool _connect)
		{
			Cursor oldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				this.microscope = _microscope;
				// Each panel's visibility uses the same type test as its SetDevice cast, so OnLoad
				// collapses every unsupported panel if Initialize runs before the form is shown.
				this.micObservationModeSetControl.SetDevice(this.microscope as IObservationModeSet);
				this.micObservationModeSetControl.Visible = this.microscope is IObservationModeSet;
				this.btnSetLensCalibration.Visible = this.microscope is INosepiece;
				this.micNosepieceControl.SetDevice(this.microscope as INosepiece);
				this.micNosepieceControl.Visible = this.microscope is INosepiece;
				this.micEpiLampControl.SetDevice(this.microscope as IEpiLamp);
				this.micEpiLampControl.Visible = this.microscope is IEpiLamp;
				this.micDiaLampControl.SetDevice(this.microscope as IDiaLamp);
				this.micDiaLampControl.Visible = this.microscope is IDiaLamp;
				this.micFiberIlluminationsControl.SetNDFilter(this.microscope as INDFilter);
				this.micFiberIlluminationsControl.SetEpiShutter(this.microscope as IEpiShutter);
				// The fiber panel appears when either the ND filter or the epi shutter is
				// supported.
				this.micFiberIlluminationsControl.Visible = this.microscope is INDFilter || this.microscope is IEpiShutter;
				this.micEpiAsControl.SetDevice(this.microscope as IEpiApertureStop);
				this.micEpiAsControl.Visible = this.microscope is IEpiApertureStop;
				this.micFBCassetteControl.SetDevice(this.microscope as IFilterBlockCassette);
				this.micFBCassetteControl.Visible = this.microscope is IFilterBlockCassette;

				try
				{
					// If loading fails for any reason, empty default settings are used instead.
					this.settings = MicroscopeSettingsPersister.Load();
				}
				catch
				{
					this.settings = new MicroscopeSettings();
				}

				// Without connecting, only the information displays are refreshed.
				if (_connect)
				{
					this.Connect();
				}
				else
				{
					this.UpdateDeviceInformation();
				}
			}
			finally
			{
				Cursor.Current = oldCursor;
			}
		}

		/// <summary>
		/// Setup the calibration manager.
		/// </summary>
		/// <param name="_calibrationManager"></param>
		public void SetCalibrationManager(IMicroscopeCalibrationManager _calibrationManager)
		{
			// Passing the current manager again does nothing.
			if (this.calibrationManager == _calibrationManager)
			{
				return;
			}
			this.calibrationManager = _calibrationManager;
			// The calibration button needs both a manager and a nosepiece, and it follows the
			// nosepiece's NosepieceEnabled flag.
			if ((this.calibrationManager != null) && (this.microscope as INosepiece != null))
			{
				this.btnSetLensCalibration.Enabled = ((INosepiece)this.microscope).NosepieceEnabled;
			}
			else
			{
				this.btnSetLensCalibration.Enabled = false;
			}
			// The current lens calibration is applied right away only while connected; otherwise
			// Connect applies it later.
			if ((this.calibrationManager != null) && (this.microscope as INosepiece != null) && true == this.microscope?.IsConnecting)
			{
				this.SetCalibration();
			}
		}

		/// <summary>
		/// Setup the display microscope information event listener.
		/// </summary>
		/// <param name="_listener">Listener</param>
		public void SetListener(IMicroscopeListener _listener)
		{
			this.listener = _listener;
		}
		#endregion

		#region Private Method
		/// <summary>
		/// ~eɐڑ?
		/// </summary>
		private void Connect()
		{
			Cursor oldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				bool success = false;
				try
				{
					// success becomes true only after Connect returns, so a failed connect leaves
					// the panels disabled.
					this.microscope.Connect();
					success = true;
					Lens[] lenses = (this.microscope as INosepiece)?.Lenses;
					if ((this.settings.Lenses != null) && (lenses != null))
					{
						foreach (Lens lens in lenses)
						{
							// Device lenses with no saved entry for their No keep the values the
							// device reported.
							Lens sl = this.settings.Lenses.Where(s => s.No == lens.No).FirstOrDefault();
							if (sl != null)
							{
								lens.CalibrationName = sl.CalibrationName;
								lens.DepthOfFocus = sl.DepthOfFocus;
							}
						}
					}

				}
				catch (MicroscopeException ex)
				{
					// A MicroscopeException is shown in a message box when the form is visible and
					// written to the trace log otherwise. Other exceptions are shown only when the
					// form is visible.
					string message = MessageResource.InitMicroscopeFailed + "\n" + ex.Message;
					if (this.Visible)
					{
						ETMessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						TraceLog.WriteLine(message);
					}
				}
				catch (System.Exception ex)
				{
					if (this.Visible)
					{
						ETMessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				if (success)
				{
					// The argument false means the panels add their device event handlers.
					this.SetDeviceEventHandller(false);
					this.micObservationModeSetControl.Enabled = true;
					this.micNosepieceControl.Enabled = true;
					this.micEpiLampControl.Enabled = true;
					this.micDiaLampControl.Enabled = true;
					this.micFiberIlluminationsControl.Enabled = true;
					this.micEpiAsControl.Enabled = true;
					this.micFBCassetteControl.Enabled = true;
				}
				// These refreshes also run after a failure, so UpdateDeviceStatus can set the
				// connect check box back to unchecked.
				this.UpdateDeviceInformation();
				this.UpdateDeviceStatus();
				if (success)
				{
					// Calibration and depth of focus are pushed only after the status refresh, and
					// only when the connection succeeded.
					this.SetCalibration();
					this.DepthOfFocusChanged();
				}
			}
			finally
			{
				Cursor.Current = oldCursor;
			}
		}
		/// <summary>
		/// ~e𐫈т?
		/// </summary>
		private void Disconnect()
		{
			Cursor oldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Handlers are removed and the panels disabled before the device disconnects, so
				// no device events reach panels for a closed connection.
				this.SetDeviceEventHandller(true);
				this.btnSetLensCalibration.Enabled = false;
				this.micObservationModeSetControl.Enabled = false;
				this.micNosepieceControl.Enabled = false;
				this.micEpiLampControl.Enabled = false;
				this.micDiaLampControl.Enabled = false;
				this.micFiberIlluminationsControl.Enabled = false;
				this.micEpiAsControl.Enabled = false;
				this.micFBCassetteControl.Enabled = false;

				this.microscope.Disconnect();
				this.UpdateDeviceInformation();
				this.UpdateDeviceStatus();

				if (this.listener != null)
				{
					// The listener is told only after the device is disconnected and the display
					// refreshed.
					this.listener.Deconnected();
				}
			}
			finally
			{
				Cursor.Current = oldCursor;
			}
		}

		/// <summary>
		/// @̏X?
		/// </summary>
		private void UpdateDeviceInformation()
		{
			this.micObservationModeSetControl.UpdateObservationModeInformation();
			this.micNosepieceControl.UpdateNosepieceInformation();
			this.micEpiLampControl.UpdateEpiLampInformation();
			this.micDiaLampControl.UpdateDiaInformation();
			this.micFBCassetteControl.UpdateFBCassetteInformation();
			this.micEpiAsControl.UpdateEpiASInformation();
			this.micFiberIlluminationsControl.UpdateFiberInformation();
			// The calibration button is evaluated here only while connected; Disconnect disables
			// it itself.
			if (this.IsConnecting)
			{
				if ((this.calibrationManager != null) && (this.microscope as INosepiece != null))
				{
					this.btnSetLensCalibration.Enabled = ((INosepiece)this.microscope).NosepieceEnabled;
				}
				else
				{
					this.btnSetLensCalibration.Enabled = false;
				}
			}
		}

		/// <summary>
		/// @̏Ԃ擾ĕ\?
		/// </summary>
		private void UpdateDeviceStatus()
		{
			// Skipped while another status refresh or a programmatic check box change is running.
			if (this.isUpdating)
			{
				return;
			}
			if ((this.microscope == null) || (!this.microscope.IsConnecting))
			{
				if (this.chkConnect.Checked)
				{
					// The flag is set around the change so that chkConnect_CheckedChanged returns
					// early instead of calling Disconnect again.
					this.isUpdating = true;
					this.chkConnect.Checked = false;
					this.isUpdating = false;
				}
				this.chkConnect.Image = remoteOffImage;
			}
			else
			{
				// The flag also covers setting Checked to true, so the handler does not call
				// Connect again; finally clears it even if a panel throws.
				this.isUpdating = true;
				try
				{
					if (!this.chkConnect.Checked)
					{
						this.chkConnect.Checked = true;
					}
					this.chkConnect.Image = remoteOnImage;
					this.micObservationModeSetControl.UpdateObservationModeStatus();
					this.micNosepieceControl.UpdateNosepieceStatus();
					this.micEpiLampControl.UpdateEpiLampStatus();
					this.micDiaLampControl.UpdateDiaLampStatus();
					this.micFBCassetteControl.UpdateFBCassetteStatus();
					this.micEpiAsControl.UpdateEpiASStatus();
					this.micFiberIlluminationsControl.UpdateEpiShutterStatus();
					this.micFiberIlluminationsControl.UpdateNDFilterStatus();

				}
				finally
				{
					this.isUpdating = false;
				}
			}
		}
		/// <summary>
		/// Exʒuӏ?
		/// </summary>
		/// <param name="_isDelete">o^t?</param>
		private void SetDeviceEventHandller(bool _isDelete)
		{
			// All seven panels receive the same add-or-remove request.
			this.micObservationModeSetControl.SetDeviceEventHandller(_isDelete);
			this.micNosepieceControl.SetDeviceEventHandller(_isDelete);
			this.micEpiLampControl.SetDeviceEventHandller(_isDelete);
			this.micDiaLampControl.SetDeviceEventHandller(_isDelete);
			this.micFBCassetteControl.SetDeviceEventHandller(_isDelete);
			this.micEpiAsControl.SetDeviceEventHandller(_isDelete);
			this.micFiberIlluminationsControl.SetDeviceEventHandller(_isDelete);
		}

		/// <summary>
		/// Setup the calibration setting.
		/// </summary>
		private void SetCalibration()
		{
			// Does nothing without a manager or a nosepiece, which lets callers invoke it whatever
			// the device supports.
			if (this.calibrationManager == null)
			{
				return;
			}
			if (!(this.microscope is INosepiece))
			{
				return;
			}

			INosepiece nosepiece = (INosepiece)this.microscope;

			Lens currentLens = nosepiece.Lens;
			if (currentLens != null && !string.IsNullOrEmpty(currentLens.CalibrationName))
			{
				// A calibration is selected only when the current lens has a non-empty calibration
				// name.
				this.calibrationManager.SelectCalibration(currentLens.CalibrationName);
			}


		}

		/// <summary>
		/// Call the listener with the depth of focus value of the current lens.
		/// </summary>
		private void DepthOfFocusChanged()
		{
			if (this.listener == null)
			{
				return;
			}
			if (!(this.microscope is INosepiece))
			{
				return;
			}

			INosepiece nosepiece = (INosepiece)this.microscope;
			Lens currentLens = nosepiece.Lens;
			if (currentLens == null)
			{
				return;
			}
			// Reports the current lens's depth of focus; without a listener, a nosepiece or a
			// current lens, nothing is sent.
			this.listener.DepthOfFocusChanged(currentLens.DepthOfFocus);
		}

		/// <summary>
		/// Creates the child controls and wires three handlers; positions and texts come from the
		/// form's resource file through ApplyResources.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMicroscopeControl));
			this.btnSetLensCalibration = new Button();
			this.chkConnect = new CustomCheckBox();
			this.micNosepieceControl = new MicNosepieceControl();
			this.micEpiLampControl = new MicEpiLampControl();
			this.micDiaLampControl = new MicDiaLampControl();
			this.micFiberIlluminationsControl = new MicFiberIlluminationsControl();
			this.micEpiAsControl = new MicEpiAsControl();
			this.micFBCassetteControl = new MicFBCassetteControl();
			this.micObservationModeSetControl = new MicObservationModeSetControl();
			this.SuspendLayout();
			// 
			// btnSetLensCalibration
			// 
			resources.ApplyResources(this.btnSetLensCalibration, "btnSetLensCalibration");
			this.btnSetLensCalibration.Name = "btnSetLensCalibration";
			this.btnSetLensCalibration.UseVisualStyleBackColor = true;
			this.btnSetLensCalibration.Click += new EventHandler(this.btnSetLensCalibration_Click);
			// 
			// chkConnect
			// 
			resources.ApplyResources(this.chkConnect, "chkConnect");
			this.chkConnect.Name = "chkConnect";
			this.chkConnect.UseVisualStyleBackColor = true;
			this.chkConnect.CheckedChanged += new EventHandler(this.chkConnect_CheckedChanged);
			// 
			// micNosepieceControl
			// 
			resources.ApplyResources(this.micNosepieceControl, "micNosepieceControl");
			this.micNosepieceControl.Name = "micNosepieceControl";
			this.micNosepieceControl.NosepiecePositionChanged += new EventHandler(this.NosepiecePositionChanged);
			// 
			// micEpiLampControl
			// 
			resources.ApplyResources(this.micEpiLampControl, "micEpiLampControl");
			this.micEpiLampControl.Name = "micEpiLampControl";
			// 
			// micDiaLampControl
			// 
			resources.ApplyResources(this.micDiaLampControl, "micDiaLampControl");
			this.micDiaLampControl.Name = "micDiaLampControl";
			// 
			// micFiberIlluminationsControl
			// 
			resources.ApplyResources(this.micFiberIlluminationsControl, "micFiberIlluminationsControl");
			this.micFiberIlluminationsControl.Name = "micFiberIlluminationsControl";
			// 
			// micEpiAsControl
			// 
			resources.ApplyResources(this.micEpiAsControl, "micEpiAsControl");
			this.micEpiAsControl.Name = "micEpiAsControl";
			// 
			// micFBCassetteControl
			// 
			resources.ApplyResources(this.micFBCassetteControl, "micFBCassetteControl");
			this.micFBCassetteControl.Name = "micFBCassetteControl";
			// 
			// micObservationModeSetControl
			// 
			resources.ApplyResources(this.micObservationModeSetControl, "micObservationModeSetControl");
			this.micObservationModeSetControl.Name = "micObservationModeSetControl";
			// 
			// FormMicroscopeControl
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.micObservationModeSetControl);
			this.Controls.Add(this.micNosepieceControl);
			this.Controls.Add(this.micEpiLampControl);
			this.Controls.Add(this.micDiaLampControl);
			this.Controls.Add(this.micFiberIlluminationsControl);
			this.Controls.Add(this.micEpiAsControl);
			this.Controls.Add(this.micFBCassetteControl);
			this.Controls.Add(this.btnSetLensCalibration);
			this.Controls.Add(this.chkConnect);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMicroscopeControl";
			this.ResumeLayout(false);
		}
		#endregion

		#region overrait
		/// <summary>
		/// Onload
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Runs after the base load, when Initialize has already set panel visibility; the form
			// height shrinks by the total height of the hidden panels.
			int change = this.controlLayout.Layout();
			this.Height -= change;
		}
		#endregion

		#region UI Event
		/// <summary>
		/// Mmscope̐ڑ̏󋵂ύXꂽB
		/// </summary>
		private void chkConnect_CheckedChanged(object sender, EventArgs e)
		{
			// Programmatic check box changes from UpdateDeviceStatus end here, so only user clicks
			// connect or disconnect.
			if (this.isUpdating)
			{
				return;
			}

			if (this.chkConnect.Checked)
			{
				this.Connect();
				// The event is raised only when the resulting state matches the request, so a
				// failed connect raises nothing.
				if (this.IsConnecting)
				{
					this.ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			else
			{
				// Unchecking always calls Disconnect, which disables the panels even if the device
				// then throws.
				this.Disconnect();
				if (!this.IsConnecting)
				{
					this.ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			return;
		}

		/// <summary>
		/// Guݒ?buBN
		/// </summary>
		private void btnSetLensCalibration_Click(object sender, EventArgs e)
		{
			// Without a nosepiece there are no lenses to edit.
			INosepiece nosepiece = this.microscope as INosepiece;
			if (nosepiece == null)
			{
				return;
			}

			Lens[] lenses = nosepiece.Lenses;
			using (FormLensSetting form = new FormLensSetting(lenses, this.calibrationManager))
			{
				// On cancel, nothing is applied or saved.
				if (form.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				this.SetCalibration();
				this.DepthOfFocusChanged();
				// ݒۑ?
				this.settings.Lenses = lenses;
				try
				{
					// A failed save is ignored; the values stay in memory for this session.
					MicroscopeSettingsPersister.Save(this.settings);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Raised by the nosepiece panel when the lens position changes. It reapplies calibration
		/// and depth of focus for the new lens, and any exception from either call is swallowed.
		/// </summary>
		private void NosepiecePositionChanged(object sender, EventArgs e)
		{
			try
			{
				this.SetCalibration();
				this.DepthOfFocusChanged();
			}
			catch
			{
			}
		}
		#endregion
	}
}
