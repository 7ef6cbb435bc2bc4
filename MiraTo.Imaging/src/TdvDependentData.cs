/*
 * Format-specific data for Tdv images: a packed struct holding a height image pointer, X and Y
 * scale factors with their units, and a calibration record named G, all exposed as properties.
 * Other code in the assembly reads the whole struct through the internal DependentData property.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
    public class TdvDependentData : IFormatDependentData
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixTdvDependentData
        {
            public IntPtr HeightImageData;
            public double XCalibration;
            public JaldanixCalibrationUnit XCalibrationUnit;
            public double YCalibration;
            public JaldanixCalibrationUnit YCalibrationUnit;
            /// <summary>
            /// Embedded by value, so the GCalibration* properties below change its fields in place.
            /// </summary>
            public JaldanixCalibration GCalibration;
        }

        /// <summary>
        /// Holds a zero height image pointer until HeightImageData is assigned.
        /// </summary>
        JaldanixTdvDependentData tdvDependentData = new JaldanixTdvDependentData();


        /// <summary>
        /// Defaults to X and Y scales of 1.0 in Um. G is Linear with A = 1.0 and B = 0.0 in Um,
        /// while C, D, E, the minus flag and all other fields stay zero.
        /// </summary>
        public TdvDependentData()
        {
            tdvDependentData.XCalibration = 1.0;
            tdvDependentData.XCalibrationUnit = JaldanixCalibrationUnit.Um;

            tdvDependentData.YCalibration = 1.0;
            tdvDependentData.YCalibrationUnit = JaldanixCalibrationUnit.Um;

            tdvDependentData.GCalibration.Type = JaldanixEquationTypes.Linear;
            tdvDependentData.GCalibration.Coefficient.A = 1.0;
            tdvDependentData.GCalibration.Coefficient.B = 0.0;
            tdvDependentData.GCalibration.Unit = JaldanixCalibrationUnit.Um;
        }

        /// <summary>
        /// Write-only. It stores the image's raw data pointer rather than the object, and a null
        /// value throws NullReferenceException.
        /// </summary>
        public JaldanixImageData HeightImageData
        {
            set
            {
                tdvDependentData.HeightImageData = value.ImageDataPointer;
            }
        }

        public double XCalibration
        {
            get
            {
                return tdvDependentData.XCalibration;
            }
            set
            {
                tdvDependentData.XCalibration = value;
            }
        }

        public JaldanixCalibrationUnit XCalibrationUnit
        {
            get
            {
                return tdvDependentData.XCalibrationUnit;
            }
            set
            {
                tdvDependentData.XCalibrationUnit = value;
            }
        }

        public double YCalibration
        {
            get
            {
                return tdvDependentData.YCalibration;
            }
            set
            {
                tdvDependentData.YCalibration = value;
            }
        }

        public JaldanixCalibrationUnit YCalibrationUnit
        {
            get
            {
                return tdvDependentData.YCalibrationUnit;
            }
            set
            {
                tdvDependentData.YCalibrationUnit = value;
            }
        }


        /// <summary>
        /// The getter returns a copy of the record, so editing the copy has no effect until it is
        /// assigned back; the GCalibration* properties below change single fields directly.
        /// </summary>
        public JaldanixCalibration GCalibration
        {
            get
            {
                return tdvDependentData.GCalibration;
            }
            set
            {
                tdvDependentData.GCalibration = value;
            }
        }


        public JaldanixEquationTypes GCalibrationType
        {
            get
            {
                return tdvDependentData.GCalibration.Type;
            }
            set
            {
                tdvDependentData.GCalibration.Type = value;
            }
        }
        public double GCalibrationCoefficientA
        {
            get
            {
                return tdvDependentData.GCalibration.Coefficient.A;
            }
            set
            {
                tdvDependentData.GCalibration.Coefficient.A = value;
            }
        }
        public double GCalibrationCoefficientB
        {
            get
            {
                return tdvDependentData.GCalibration.Coefficient.B;
            }
            set
            {
                tdvDependentData.GCalibration.Coefficient.B = value;
            }
        }
        public double GCalibrationCoefficientC
        {
            get
            {
                return tdvDependentData.GCalibration.Coefficient.C;
            }
            set
            {
                tdvDependentData.GCalibration.Coefficient.C = value;
            }
        }
        public double GCalibrationCoefficientD
        {
            get
            {
                return tdvDependentData.GCalibration.Coefficient.D;
            }
            set
            {
                tdvDependentData.GCalibration.Coefficient.D = value;
            }
        }
        public double GCalibrationCoefficientE
        {
            get
            {
                return tdvDependentData.GCalibration.Coefficient.E;
            }
            set
            {
                tdvDependentData.GCalibration.Coefficient.E = value;
            }
        }
        public JaldanixCalibrationUnit GCalibrationUnit
        {
            get
            {
                return tdvDependentData.GCalibration.Unit;
            }
            set
            {
                tdvDependentData.GCalibration.Unit = value;
            }
        }

        /// <summary>
        /// Returns a copy of the whole struct as it stands at the moment of the call.
        /// </summary>
        internal JaldanixTdvDependentData DependentData
        {
            get
            {
                return tdvDependentData;
            }
        }
    }
}
