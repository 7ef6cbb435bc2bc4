/*
 * Simulates a lamp with an on/off state and an integer voltage held between 0 and 20 V. Both
 * events fire only when the stored state actually changes. ValuePerUnit is 1, so the decimal
 * voltage equals the integer one.
 */
using eTiling.Properties;
using System;

namespace eTiling.Microscope {
	class DummyLamp {
		public event EventHandler VoltageChanged;
		public event EventHandler LampStateChanged;

		public bool Enabled { get; } = true;

		public bool IsLampOn { get; private set; }

		private int voltage = 0;

		public int Voltage {
			get {
				return this.voltage;
			}
			set {
				// The value is stored first and clamped afterwards, so an out-of-range request
				// lands on the nearest bound; for example, 25 at voltage 20 clamps back to 20,
				// before equals voltage, and no event fires.
				if (this.voltage != value) {
					var before = this.voltage;

					this.voltage = value;

					this.voltage = Math.Max(this.voltage, this.VoltageLower);
					this.voltage = Math.Min(this.voltage, this.VoltageUpper);

					if (before != this.voltage) {
						this.VoltageChanged?.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}

		public decimal VoltageReal {
			get {
				return this.Voltage;
			}
			set {
				// The cast truncates toward zero, so 9.7 becomes 9.
				this.Voltage = (int)value;
			}
		}

		public int VoltageUpper { get; } = 20;

		public decimal VoltageUpperReal { get; } = 20;

		public int VoltageLower { get; } = 0;

		public decimal VoltageLowerReal { get; } = 0;

		public string VoltageUnit { get; } = "V";

		public int VoltageDecimalPlaces { get; } = 0;

		public int VoltageSliderTickFrequency { get; } = 1;

		public int ValuePerUnit { get; } = 1;

		public void TurnOnLamp() {
			if (!this.IsLampOn) {
				this.IsLampOn = true;
				this.LampStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void TurnOffLamp() {
			if (this.IsLampOn) {
				this.IsLampOn = false;
				this.LampStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void PresetVoltage() {
			// Ends at 9 whether the lamp is on or off.
			this.Voltage = 9;
		}

		public void IncreaseVoltage() {
			// At 20, this clamps back to 20 and raises no event; decreasing at 0 behaves the same
			// way.
			this.Voltage += 1;
		}

		public void DecreaseVoltage() {
			this.Voltage -= 1;
		}

	}
}
