namespace eTiling.Microscope {
	/// <summary>
	/// Current status of microscope
	/// </summary>
	internal struct MicroscopeStatus {
		private bool isConnecting;
		private bool hasNosepiece;
		private double depthOfFocus;

		/// <summary>
		/// マイクロスコープが接続しているか否かを表します。
		/// </summary>
		public bool IsConnecting {
			get {
				return this.isConnecting;
			}
			set {
				this.isConnecting = value;
			}
		}

		/// <summary>
		/// 対物レンズ切替機構が動作しているか否かを表します。
		/// </summary>
		public bool HasNosepiece {
			get {
				return this.hasNosepiece;
			}
			set {
				this.hasNosepiece = value;
			}
		}

		/// <summary>
		/// 焦点深度情報を表します。
		/// </summary>
		public double DepthOfFocus {
			get{
				return this.depthOfFocus;
			}
			set {
				this.depthOfFocus=value;
			}
		}

		/// <summary>
		/// Singleton instance that represents the default value of the MicroscopeStatus structure.
		/// </summary>
		public static MicroscopeStatus Empty {
			// Being a struct, each read returns a fresh copy, so changing it never alters later
			// reads.
			get {
				return new MicroscopeStatus() {
					IsConnecting = false,
					HasNosepiece = false,
					DepthOfFocus = double.NaN
				};
			}
		}
	}
}
