/*
 * Wraps one native calibration record (equation type, coefficients, minus flag and unit), held in
 * m_calib, and exposes it through properties, while the arithmetic itself runs in VSImaging.dll.
 * Constructors fill the record, and GetCalibrationValue hands it to native code to turn a raw
 * value into a calibrated one. CreateCalibrationTable repeats that per index to fill a lookup
 * array. Static helpers convert values between units and read or register the display string of a
 * unit, independent of any instance.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
    public class Calibration
    {
        /// <summary>
        /// Value-type record behind every property; native calls receive it by reference.
        /// </summary>
        JaldanixCalibration m_calib;

        [DllImport("VSImaging.dll", EntryPoint = "JaldanixGetCalibrationValue")]
        private static extern double JaldanixGetCalibrationValue(
            ref JaldanixCalibration calib, double value);
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixConvertUnit")]
        private static extern double JaldanixConvertUnit(
            double value, JaldanixCalibrationUnit srcUnit, JaldanixCalibrationUnit destUnit);

        [DllImport("VSImaging.dll", EntryPoint = "JaldanixGetCalibrationUnit")]
        internal static extern JaldanixCalibrationUnit JaldanixGetCalibrationUnit(
            IntPtr s);
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixGetCalibrationUnitString")]
        private static extern IntPtr JaldanixGetCalibrationUnitString(JaldanixCalibrationUnit unit);
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixRegistCalibrationUnitString")]
        private static extern void JaldanixRegistCalibrationUnitString(JaldanixCalibrationUnit unit,
            IntPtr s);

        /// <summary>
        /// Defaults to coefficient B of 1 in pixel units, through the two-argument constructor.
        /// </summary>
        public Calibration()
            : this(1, JaldanixCalibrationUnit.Pixel)
        {
        }
        public Calibration(double clb)
            : this(clb, JaldanixCalibrationUnit.Pixel)
        {
        }
        /// <summary>
        /// The record is cleared first, so A, the equation type, the minus flag and every other
        /// field start at zero and only B and the unit take the given values.
        /// </summary>
        public Calibration(double clb, JaldanixCalibrationUnit unit)
        {
            unsafe
            {
                fixed (JaldanixCalibration* c = &m_calib)
                {
                    MiraTo.Win32.Kernel32.ZeroMemory((void*)c, (uint)sizeof(JaldanixCalibration));
                }
            }
            m_calib.Coefficient.B = clb;
            m_calib.Unit = unit;
        }
        public Calibration(JaldanixCalibration clb)
        {
            m_calib = clb;
        }
        /// <summary>
        /// Only Coefficient and Unit are taken from the simple form; the rest is zeroed as in the
        /// two-argument constructor.
        /// </summary>
        public Calibration(JaldanixSimpleCalibration clb)
            : this(clb.Coefficient, clb.Unit)
        {
        }

        public JaldanixEquationTypes EquationTyoe
        {
            get
            {
                return m_calib.Type;
            }
            set { m_calib.Type = value; }
        }
        public VsmCoefficient Coefficient
        {
            get
            {
                return m_calib.Coefficient;
            }
            set { m_calib.Coefficient = value; }
        }
        public double CoefficientA
        {
            get
            {
                return m_calib.Coefficient.A;
            }
            set { m_calib.Coefficient.A = value; }
        }
        public double CoefficientB
        {
            get
            {
                return m_calib.Coefficient.B;
            }
            set { m_calib.Coefficient.B = value; }
        }
        public bool EnableMinus
        {
            get
            {
                return m_calib.IsEnableMinus;
            }
            set { m_calib.IsEnableMinus = value; }
        }
        public JaldanixCalibrationUnit Unit
        {
            get
            {
                return m_calib.Unit;
            }
            set { m_calib.Unit = value; }
        }
        public string UnitString
        {
            get
            {
                return GetUnitString(m_calib.Unit);
            }
        }
        /// <summary>
        /// Returns a copy of the record, so changing the returned value leaves this instance
        /// unchanged until it is assigned back.
        /// </summary>
        public JaldanixCalibration JaldanixCalibration
        {
            get
            {
                return m_calib;
            }
            set
            {
                m_calib = value;
            }
        }

        public static double ConvertUnit(double value, JaldanixCalibrationUnit srcUnit, JaldanixCalibrationUnit destUnit)
        {
            return JaldanixConvertUnit(value, srcUnit, destUnit);
        }

        /// <summary>
        /// Reads a UTF-16 string from the pointer the native lookup returns; a zero pointer yields
        /// null.
        /// </summary>
        public static string GetUnitString(JaldanixCalibrationUnit unit)
        {
            IntPtr p = JaldanixGetCalibrationUnitString(unit);
            String s = Marshal.PtrToStringUni(p);
            return s;
        }
        /// <summary>
        /// Native code sees a temporary unmanaged UTF-16 copy that is freed as soon as the call
        /// returns, even if it throws.
        /// </summary>
        public static void RegistUnitString(JaldanixCalibrationUnit unit, string s)
        {
            IntPtr p = Marshal.StringToHGlobalUni(s);
            try
            {
                JaldanixRegistCalibrationUnitString(unit, p);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }
        /// <summary>
        /// Widens to double; long values above 2^53 can lose precision in the conversion.
        /// </summary>
        public double GetCalibrationValue(int value)
        {
            return GetCalibrationValue((double)value);
        }
        public double GetCalibrationValue(long value)
        {
            return GetCalibrationValue((double)value);
        }

        public double GetCalibrationValue(double value)
        {
            return JaldanixGetCalibrationValue(ref m_calib, value);
        }
        /// <summary>
        /// Only the Linear type is handled: the result is (clb - A + B / 100) / B truncated toward
        /// zero. For example, A = 0, B = 2 and clb = 5 give 5.02 / 2 = 2.51, which returns 2. Any
        /// other type throws NotSupportedException.
        /// </summary>
        public int GetOriginalValue(double clb)
        {
            if (m_calib.Type == JaldanixEquationTypes.Linear)
            {
                return (int)((clb - m_calib.Coefficient.A + m_calib.Coefficient.B / 100) / m_calib.Coefficient.B);
            }
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// count is an exclusive end index, not a length. Entries min through count - 1 are written
        /// at their own index, so pTable needs at least count slots and slots below min are left
        /// untouched; min &gt;= count writes nothing.
        /// </summary>
        public void CreateCalibrationTable(double[] pTable, int min, int count)
        {
            for (int i = min; i < count; i++)
            {
                double clb = GetCalibrationValue(i);
                // With minus disabled, a negative calibrated value such as -0.5 is stored as 0.
                if (!m_calib.IsEnableMinus && (clb < 0))
                {
                    clb = 0;
                }
                pTable[i] = clb;
            }
        }
    }
}
