using System;
using System.Collections.Generic;
using System.Reflection;

using eTiling.Resources;

namespace eTiling.Microscope
{
    /// <summary>
    /// Contains extension methods for MicroscopeType
    /// </summary>
    internal static class MicroscopeTypeExtension
    {
        private static Dictionary<MicroscopeType, MicroscopeTypeAttribute> microscopeTypeAttributes =
            new Dictionary<MicroscopeType, MicroscopeTypeAttribute>();
        private static Dictionary<MicroscopeType, bool> microscopeEnabled =
            new Dictionary<MicroscopeType, bool>();

        /// <summary>
        /// Gets the name of the microscope.
        /// </summary>
        /// <param name="microscopeType">Type of the microscope.</param>
        /// <returns></returns>
        public static string GetName( this MicroscopeType microscopeType ) {
            // Returns null when the resource file has no entry named after the enum member.
            return MicroscopeNames.ResourceManager.GetString( Enum.GetName( typeof( MicroscopeType ), microscopeType ) );
        }

        /// <summary>
        /// Gets a value indicating whether the microscope can be selected or not.
        /// </summary>
        /// <param name="microscopeType">Type of the microscope.</param>
        /// <returns></returns>
        public static bool Enabled( this MicroscopeType microscopeType ) {
            bool ret;
            // The dictionaries are not locked, so first lookups are meant for a single thread such
            // as the UI thread.
            if ( !microscopeEnabled.TryGetValue( microscopeType, out ret ) ) {
                ret = true;
                // A driver class may expose a public static bool Enabled property; without one, or
                // with another type, the microscope stays selectable.
                PropertyInfo pi = microscopeType.GetAttribute()?.MicroscopeClassType?.GetProperty( "Enabled", BindingFlags.Public | BindingFlags.Static );
                if ( pi != null && pi.PropertyType == typeof( bool ) ) {
                    ret = (bool)pi.GetValue( null );
                }
                // The result is cached on first call, so a later change to the driver's Enabled
                // property is not seen.
                microscopeEnabled.Add( microscopeType, ret );
            }
            return ret;
        }

        /// <summary>
        /// Gets the order to show the microscope name on combobox.
        /// </summary>
        /// <param name="microscopeType">Type of the microscope.</param>
        /// <returns></returns>
        public static int Order( this MicroscopeType microscopeType ) {
            return microscopeType.GetAttribute()?.Order ?? 0;
        }

        /// <summary>
        /// Gets a value indicating whether it is a microscope simulator or not.
        /// </summary>
        /// <param name="microscopeType">Type of the microscope.</param>
        /// <returns></returns>
        public static bool IsSimulator( this MicroscopeType microscopeType ) {
            return microscopeType.GetAttribute()?.IsSimulator ?? false;
        }

        /// <summary>
        /// Creates an instance of the microscope which is associated with the specified microscope type.
        /// </summary>
        /// <param name="microscopeType">Type of the microscope.</param>
        /// <returns></returns>
        public static IMicroscope CreateMicroscope( this MicroscopeType microscopeType ) {
            Type type = microscopeType.GetAttribute()?.MicroscopeClassType;
            if ( type == null ) {
                return null;
            }
            // The driver class needs a public parameterless constructor, otherwise Activator
            // throws.
            return (IMicroscope)Activator.CreateInstance( type );
        }

        private static MicroscopeTypeAttribute GetAttribute( this MicroscopeType microscopeType ) {
            MicroscopeTypeAttribute ret = null;
            if ( !microscopeTypeAttributes.TryGetValue( microscopeType, out ret ) ) {
                // The lookup goes by enum member name, so a value with no named field makes
                // GetField return null and this line throws.
                ret = typeof( MicroscopeType ).GetField( microscopeType.ToString() ).GetCustomAttribute<MicroscopeTypeAttribute>();
                // A missing attribute is cached as null, and callers then fall back to order 0,
                // not a simulator, and no instance.
                microscopeTypeAttributes.Add( microscopeType, ret );
            }
            return ret;
        }
    }
}
