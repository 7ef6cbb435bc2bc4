using System;

namespace eTiling.Stage {
	/// <summary>
	/// Class to manage XYZ stage settings named.
	/// </summary>
	[Serializable]
	public class DummyStageSettings {
		#region Constructor/Destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public DummyStageSettings() {
			_name = "";

			// Each axis defaults to the range -100000 to 100000 micrometres. Nothing here enforces
			// that Min is at most Max.
			_xaxisMin = -100000;
			_xaxisMax = 100000;
			_yaxisMin = -100000;
			_yaxisMax = 100000;
			_zaxisMin = -100000;
			_zaxisMax = 100000;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Preset name.
		/// </summary>
		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// X Axis minimum position micro meter.
		/// </summary>
		public int XAxisMin {
			get { return _xaxisMin; }
			set { _xaxisMin = value; }
		}

		/// <summary>
		/// X Axis maximum position micro meter.
		/// </summary>
		public int XAxisMax {
			get { return _xaxisMax; }
			set { _xaxisMax = value; }
		}

		/// <summary>
		/// Y Axis minimum position micro meter.
		/// </summary>
		public int YAxisMin {
			get { return _yaxisMin; }
			set { _yaxisMin = value; }
		}

		/// <summary>
		/// Y Axis maximum position micro meter.
		/// </summary>
		public int YAxisMax {
			get { return _yaxisMax; }
			set { _yaxisMax = value; }
		}

		/// <summary>
		/// Z Axis minimum position micro meter.
		/// </summary>
		public int ZAxisMin {
			get { return _zaxisMin; }
			set { _zaxisMin = value; }
		}

		/// <summary>
		/// Z Axis maximum position micro meter.
		/// </summary>
		public int ZAxisMax {
			get { return _zaxisMax; }
			set { _zaxisMax = value; }
		}

		#endregion

		private string _name;

		private int _xaxisMin, _xaxisMax;
		private int _yaxisMin, _yaxisMax;
		private int _zaxisMin, _zaxisMax;
	}
}
