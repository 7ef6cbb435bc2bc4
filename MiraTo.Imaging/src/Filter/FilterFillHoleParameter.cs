/*
 * Parameter object for a fill-hole filter, holding a packed struct of connectivity and box-mode
 * settings that native code reads directly. It defaults to 8-connectivity with cut box mode, no
 * border lines and zero area rate.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class FilterFillHoleParameter : IVsFilterParameters
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterFillHoleParameter
        {
            public JaldanixConnection Connection;
            public BoxModeSetting.JaldanixBoxModeSetting BoxModeSetting;
        }

        internal JaldanixFilterFillHoleParameter parameter;
        
        public FilterFillHoleParameter()
        {
            parameter.Connection = JaldanixConnection.connection8;
            parameter.BoxModeSetting.BoxMode = JaldanixBoxModes.JaldanixBoxModeCut;
            parameter.BoxModeSetting.BorderLine = JaldanixBoxModeBorderMasks.None;
            parameter.BoxModeSetting.AreaRate = 0;
        }

        /// <summary>
        /// Only the connectivity is checked; the image argument and the box-mode settings play no
        /// part.
        /// </summary>
        public bool Validate(IJaldanixImage image)
        {
            if (!Validator.ValidateConnection(parameter.Connection))
            {
                return false;
            }

            return true;
        }

        public JaldanixConnection Connection
        {
            get
            {
                return parameter.Connection;
            }
            set
            {
                parameter.Connection = value;
            }

        }

        /// <summary>
        /// The getter builds a new wrapper around the stored settings on each call, so edits to it
        /// take effect only once the wrapper is assigned back through the setter.
        /// </summary>
        public BoxModeSetting BoxMode
        {
            get
            {
                return new BoxModeSetting(parameter.BoxModeSetting);
            }
            set
            {
                parameter.BoxModeSetting = value.parameter;
            }
        }
    }
}
