using System;

namespace eTiling.Microscope {
	/// <summary>
	/// Represents an attribute of the Microscope definition.
	/// </summary>
	internal class MicroscopeTypeAttribute : Attribute {
		private Type microscopeClassType;

		/// <summary>
		/// Gets or sets a value indicating whether it is a microscope simulator or not.
		/// </summary>
		public bool IsSimulator { get; set; }

		/// <summary>
		/// Gets or sets the type of the microscope class.
		/// </summary>
		/// <exception cref="System.ArgumentException"></exception>
		public Type MicroscopeClassType {
			get {
				return microscopeClassType;
			}
			set {
				// A null value is accepted and clears the class type; any other type must
				// implement IMicroscope, so CreateMicroscope can cast without checking.
				if ( value != null && value.GetInterface( typeof( IMicroscope ).ToString() ) == null ) {
					throw new ArgumentException();
				}
				this.microscopeClassType = value;
			}
		}

		/// <summary>
		/// Gets or sets the order to show the microscope name on combobox.
		/// </summary>
		public int Order { get; set; }

	}
}
