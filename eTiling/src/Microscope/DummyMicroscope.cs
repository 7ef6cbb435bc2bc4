/*
 * Implements the microscope device interfaces entirely in memory: lamps, epi aperture stop,
 * shutter, filter cassette, ND filter, nosepiece and observation mode. Two DummyLamp instances
 * back the epi and dia lamp members, and their events are re-raised with this object as sender.
 * Each setter raises its changed event only when the stored value changes, and Connect and
 * Disconnect only toggle IsConnecting, which no other member checks.
 */
using System;
using System.Linq;

namespace eTiling.Microscope {
	class DummyMicroscope : IMicroscope, INosepiece, IEpiLamp, IDiaLamp, IEpiApertureStop,
		IFilterBlockCassette, IEpiShutter, INDFilter, IObservationModeSet {
		/// <summary>
		/// Lens numbers run 1 to 5 in array order, and NosepiecePosition holds a lens number, not
		/// an index.
		/// </summary>
		private Lens[] lenses;

		//---------- ダミー制御（ランプ制御）----------
		private DummyLamp diaLamp = new DummyLamp();

		//------------------------------
		//ダミーメソッド
		//------------------------------

		public DummyMicroscope() {
			this.lenses = new[] {
				new Lens(1, "Lens1_x5", 5),
				new Lens(2, "Lens2_x10", 10),
				new Lens(3, "Lens3_x20", 20),
				new Lens(4, "Lens4_x50", 50),
				new Lens(5, "Lens5_x100", 100),
			};

			// epiLamp is declared further down, but field initializers run before the constructor
			// body, so it is already set here.
			this.epiLamp.LampStateChanged += this.EpiLamp_LampStateChanged;
			this.epiLamp.VoltageChanged += this.EpiLamp_VoltageChanged;
			this.diaLamp.LampStateChanged += this.DiaLamp_LampStateChanged;
			this.diaLamp.VoltageChanged += this.DiaLamp_VoltageChanged;
		}
		/// <summary>
		/// Each handler re-raises with this as sender, so subscribers receive the microscope rather
		/// than the lamp.
		/// </summary>
		private void EpiLamp_VoltageChanged(object sender, EventArgs e) {
			this.EpiVoltageChanged?.Invoke(this, EventArgs.Empty);
		}
		private void EpiLamp_LampStateChanged(object sender, EventArgs e) {
			this.EpiLampStateChanged?.Invoke(this, EventArgs.Empty);
		}
		private void DiaLamp_VoltageChanged(object sender, EventArgs e) {
			this.DiaVoltageChanged?.Invoke(this, EventArgs.Empty);
		}
		private void DiaLamp_LampStateChanged(object sender, EventArgs e) {
			this.DiaLampStateChanged?.Invoke(this, EventArgs.Empty);
		}
		public void Dispose() {
			this.Disconnect();
		}

		public bool IsConnecting {
			get;
			private set;
		}

		public void Connect() {
			this.IsConnecting = true;
		}

		public void Disconnect() {
			this.IsConnecting = false;
		}

		public event EventHandler DiaVoltageChanged;

		public event EventHandler DiaLampStateChanged;

		public bool DiaEnabled {
			get { return this.diaLamp.Enabled; }
		}

		public bool IsDiaLampOn {
			get { return this.diaLamp.IsLampOn; }
		}

		public int DiaVoltage {
			get { return this.diaLamp.Voltage; }
			set { this.diaLamp.Voltage = value; }
		}

		public decimal DiaVoltageReal {
			get { return this.diaLamp.VoltageReal; }
			set { this.diaLamp.VoltageReal = value; }
		}

		public int DiaVoltageLower {
			get { return this.diaLamp.VoltageLower; }
		}

		public decimal DiaVoltageLowerReal {
			get { return this.diaLamp.VoltageLowerReal; }
		}

		public int DiaVoltageUpper {
			get { return this.diaLamp.VoltageUpper; }
		}

		public decimal DiaVoltageUpperReal {
			get { return this.diaLamp.VoltageUpperReal; }
		}

		public string DiaVoltageUnit {
			get { return this.diaLamp.VoltageUnit; }
		}

		public int DiaVoltageDecimalPlaces {
			get { return this.diaLamp.VoltageDecimalPlaces; }
		}

		public int DiaVoltageSliderTickFrequency {
			get { return this.diaLamp.VoltageSliderTickFrequency; }
		}

		public int DiaValuePerUnit {
			get { return this.diaLamp.ValuePerUnit; }
		}

		public void TurnOnDiaLamp() {
			this.diaLamp.TurnOnLamp();
		}

		public void TurnOffDiaLamp() {
			this.diaLamp.TurnOffLamp();
		}

		public void PresetDiaVoltage() {
			this.diaLamp.PresetVoltage();
		}

		public void IncreaseDiaVoltage() {
			this.diaLamp.IncreaseVoltage();
		}

		public void DecreaseDiaVoltage() {
			this.diaLamp.DecreaseVoltage();
		}

		public event EventHandler EpiASChanged;
		public event EventHandler EpiASEnableChanged;

		public bool EpiASEnabled { get; } = true;
		public bool EpiASPresetEnabled { get; } = true;
		public int EpiASLower { get; } = 1;
		public int EpiASUpper { get; } = 100;
		public string EpiASUnit { get; } = "mm";
		public int EpiASDecimalPlaces { get; } = 1;
		public int EpiASSliderTickFrequency { get; } = 10;
		public int EpiASValuePerUnit { get; } = 10;

		/// <summary>
		/// Starts at EpiASLower.
		/// </summary>
		private int epiAs = 1;
		public int EpiAS {
			get {
				return this.epiAs;
			}
			// Clamping happens before the comparison, so 150 stores 100 and raises only if the
			// value was not already 100.
			set {
				var val = Math.Max(value, this.EpiASLower);
				val = Math.Min(val, this.EpiASUpper);

				if (this.epiAs != val) {
					this.epiAs = val;
					this.EpiASChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// EpiAS counts tenths of a millimetre: 75 reads as 7.5, and setting 7.56 gives 75.6, which
		/// truncates to 75.
		/// </summary>
		public decimal EpiASReal {
			get {
				return (decimal)this.EpiAS / this.EpiASValuePerUnit;
			}
			set {
				this.EpiAS = (int)(value * this.EpiASValuePerUnit);
			}
		}

		/// <summary>
		/// 1 / 10 gives 0.1; the upper bound gives 100 / 10 = 10.0.
		/// </summary>
		public decimal EpiASLowerReal {
			get {
				return (decimal)this.EpiASLower / this.EpiASValuePerUnit;
			}
		}

		public decimal EpiASUpperReal {
			get {
				return (decimal)this.EpiASUpper / this.EpiASValuePerUnit;
			}
		}

		/// <summary>
		/// 75 is 7.5 in the Real units.
		/// </summary>
		public void PresetEpiAS() {
			this.EpiAS = 75;
		}

		public void IncreaseEpiAS() {
			this.EpiAS += 1;
		}

		public void DecreaseEpiAS() {
			this.EpiAS -= 1;
		}

		//---------- ダミー制御（ランプ制御）----------
		private DummyLamp epiLamp = new DummyLamp();

		//蛍光ランプ
		public event EventHandler EpiVoltageChanged;

		public event EventHandler EpiLampStateChanged;

		public bool EpiEnabled => this.epiLamp.Enabled;

		public bool IsEpiLampOn => this.epiLamp.IsLampOn;

		public int EpiVoltage {
			get => this.epiLamp.Voltage;
			set => this.epiLamp.Voltage = value;
		}

		public decimal EpiVoltageReal {
			get => this.epiLamp.VoltageReal;
			set => this.epiLamp.VoltageReal = value;
		}

		public int EpiVoltageLower => this.epiLamp.VoltageLower;

		public decimal EpiVoltageLowerReal => this.epiLamp.VoltageLowerReal;

		public int EpiVoltageUpper => this.epiLamp.VoltageUpper;

		public decimal EpiVoltageUpperReal => this.epiLamp.VoltageUpperReal;

		public string EpiVoltageUnit => this.epiLamp.VoltageUnit;

		public int EpiVoltageDecimalPlaces => this.epiLamp.VoltageDecimalPlaces;

		public int EpiVoltageSliderTickFrequency => this.epiLamp.VoltageSliderTickFrequency;
		public int EpiValuePerUnit => this.epiLamp.ValuePerUnit;

		public void TurnOnEpiLamp() {
			this.epiLamp.TurnOnLamp();
		}

		public void TurnOffEpiLamp() {
			this.epiLamp.TurnOffLamp();
		}

		public void PresetEpiVoltage() {
			this.epiLamp.PresetVoltage();
		}

		public void IncreaseEpiVoltage() {
			this.epiLamp.IncreaseVoltage();
		}

		public void DecreaseEpiVoltage() {
			this.epiLamp.DecreaseVoltage();
		}

		//蛍光シャッタ
		public event EventHandler EpiShutterStateChanged;

		public bool EpiShutterEnabled { get; } = true;

		public bool IsEpiShutterOpend { get; private set; }

		public void OpenEpiShutter() {
			if (!this.IsEpiShutterOpend) {
				this.IsEpiShutterOpend = true;
				this.EpiShutterStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void CloseEpiShutter() {
			if (this.IsEpiShutterOpend) {
				this.IsEpiShutterOpend = false;
				this.EpiShutterStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		//蛍光キューブ
		public event EventHandler FBCassettePositionChanged;

		public bool FBCassetteEnabled { get; } = true;

		/// <summary>
		/// FilterBlock numbers are 1 and 2, and fbCassettePosition starts at 1.
		/// </summary>
		public FilterBlock[] FilterBlocks { get; } = new[] {
			new FilterBlock(true, "Filter_1", 1),
			new FilterBlock(true, "Filter_2", 2),
		};

		private int fbCassettePosition = 1;
		/// <summary>
		/// No check is made against FilterBlocks, yet Forward and Reverse need the current number
		/// to exist there, because otherwise First() throws InvalidOperationException.
		/// </summary>
		public int FBCassettePosition {
			get {
				return this.fbCassettePosition;
			}
			set {
				if (this.fbCassettePosition != value) {
					this.fbCassettePosition = value;
					this.FBCassettePositionChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Looks up the array index of the block with the current number and steps forward with
		/// wrap-around; from position 2, the index goes 1, then 2, which wraps to 0, giving number
		/// 1.
		/// </summary>
		public void ForwardFBCassette() {
			var index = Array.IndexOf(this.FilterBlocks,
				this.FilterBlocks.Where(f => f.No == this.fbCassettePosition).First());
			index++;
			if (index >= this.FilterBlocks.Length) {
				index = 0;
			}

			this.FBCassettePosition = this.FilterBlocks[index].No;
			// The setter has already raised the event when the position changed, so subscribers
			// are notified again here; ReverseFBCassette notifies only through the setter.
			this.FBCassettePositionChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// From position 1, the index goes 0, then -1, which wraps to 1, giving number 2.
		/// </summary>
		public void ReverseFBCassette() {
			var index = Array.IndexOf(this.FilterBlocks,
				this.FilterBlocks.Where(f => f.No == this.fbCassettePosition).First());
			index--;
			if (index < 0) {
				index = this.FilterBlocks.Length - 1;
			}

			this.FBCassettePosition = this.FilterBlocks[index].No;
		}

		//NDフィルタ
		public event EventHandler NDFilterTransmissivityChanged;

		public event EventHandler NDFilterEnableChanged;

		public bool NDFilterEnabled { get; } = true;

		/// <summary>
		/// Numbers 1 to 3 are the only values the Transmissivity setter accepts.
		/// </summary>
		public Transmissivity[] Transmissivities { get; } = new[] {
			new Transmissivity("Trans1", 1),
			new Transmissivity("Trans2", 2),
			new Transmissivity("Trans3", 3),
		};

		private int transmissivity = 1;
		public int Transmissivity {
			get {
				return this.transmissivity;
			}
			set {
				if (this.transmissivity == value) {
					return;
				}

				// An unlisted value, such as 4, is dropped silently without an event.
				if (!this.Transmissivities.Any(t => t.No == value)) {
					return;
				}

				this.transmissivity = value;
				this.NDFilterTransmissivityChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		//レボルバ位置
		public event EventHandler NosepiecePositionChanged;

		public bool NosepieceEnabled { get; } = true;

		public bool NosepieceControllable { get; } = true;

		private int nosepiecePos = 1;

		/// <summary>
		/// Any integer is stored, and Lens returns null for a position with no matching lens.
		/// </summary>
		public int NosepiecePosition {
			get {
				return this.nosepiecePos;
			}
			set {
				if (this.nosepiecePos != value) {
					this.nosepiecePos = value;
					this.NosepiecePositionChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Null when the nosepiece is disabled, the lens array is null, or no lens has the current
		/// number.
		/// </summary>
		public Lens Lens {
			get {
				if (!this.NosepieceEnabled) {
					return null;
				}
				if (this.lenses == null) {
					return null;
				}
				var no = this.NosepiecePosition;
				return this.lenses.Where(l => l.No == no).FirstOrDefault();
			}
		}

		public Lens[] Lenses {
			get {
				if (!this.NosepieceEnabled) {
					return null;
				}
				return this.lenses;
			}
		}

		/// <summary>
		/// Wraps by comparing the position with the lens count, so 5 goes to 1 and 3 goes to 4.
		/// </summary>
		public void ForwardNosepiece() {
			if (this.NosepiecePosition >= this.lenses.Length) {
				this.NosepiecePosition = 1;
				return;
			}
			this.NosepiecePosition += 1;
		}

		/// <summary>
		/// Wraps from 1 to the literal 5, which equals the current lens count, and otherwise steps
		/// down by one.
		/// </summary>
		public void ReverseNosepiece() {
			if (this.NosepiecePosition == 1) {
				this.NosepiecePosition = 5;
				return;
			}
			this.NosepiecePosition -= 1;
		}

		// 対物レンズ観察法
		public event EventHandler ObservationModeChanged;

		public ObservationMode[] ObservationModeList { get; } = new[] {
			new ObservationMode("ObservationMode 10", 10),
			new ObservationMode("ObservationMode 20", 20),
		};

		/// <summary>
		/// Starts at 10, the value of the first list entry.
		/// </summary>
		private int observationMode = 10;
		public int ObservationMode {
			get {
				return this.observationMode;
			}
			// Unlike Transmissivity, this accepts values not present in ObservationModeList.
			set {
				if (this.observationMode != value) {
					this.observationMode = value;
					this.ObservationModeChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}
	}
}
