/*
 * Holds the settings for an automatic threshold filter in one sequential, byte-packed struct;
 * every public property reads or writes a field of that struct directly. The constructor fills in
 * defaults, and Validate accepts any image.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    /// <summary>
    /// Autoしきい値のパラメータ
    /// </summary>
    public class AutoThresholdParameters : IVsFilterParameters
    {
        /// <summary>
        /// All of the filter state lives in this single struct instance, so each property setter
        /// changes the values held here.
        /// </summary>
        internal JaldanixFilterAutoThresholdParameter parameter = new JaldanixFilterAutoThresholdParameter();

        /// <summary>
        /// パラメータをデフォルト初期化する。
        /// </summary>
        public AutoThresholdParameters()
        {
            // The defaults are the Distinction calculation on Bright targets, a brightness range
            // of 0 to 255, and a ratio range of 1 to 100 (percent, per the struct's field
            // comment).
            parameter.ThresholdCalc = JaldanixFilterThresholdCalcType.Distinction;
            parameter.ThresholdBrightness = JaldanixTargetObjects.Bright;
            parameter.Range.Lo = 0;
            parameter.Range.Hi = 255;
            parameter.Ratio.Lo = 1;
            parameter.Ratio.Hi = 100;
        }


        public bool Validate(IJaldanixImage image)
        {
            // This returns true whatever image is passed, including null, so no parameter
            // combination is rejected here.
            return true;
        }

        # region Parrameters

        public JaldanixFilterThresholdCalcType ThresholdCalc
        {
            get { return parameter.ThresholdCalc; }
            set { parameter.ThresholdCalc = value; }
        }
        public JaldanixTargetObjects ThresholdBrightness
        {
            get { return parameter.ThresholdBrightness; }
            set { parameter.ThresholdBrightness = value; }
        }
        public VsRange Range
        {
            get { return parameter.Range; }
            set { parameter.Range = value; }
        }
        public VsRange Ratio
        {
            get { return parameter.Ratio; }
            set { parameter.Ratio = value; }
        }


        # endregion

        # region 内部構造体

        /// <summary>
        /// Sequential layout with Pack = 1 places the fields in declaration order with no padding
        /// between them. Reordering or retyping a field changes the byte layout of the struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterAutoThresholdParameter
        {
            public JaldanixFilterThresholdCalcType ThresholdCalc;                        // しきい値計算方法
            public JaldanixTargetObjects ThresholdBrightness;
            public VsRange Range;                               // 明暗度
            public VsRange Ratio;                               // 割合(%)
        }


        # endregion
    }
}
