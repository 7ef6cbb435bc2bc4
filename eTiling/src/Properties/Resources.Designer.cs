// Strongly typed access to Resources.resx (written by hand, as ResGen /str would generate it).
namespace eTiling.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("eTiling.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Icon TilingAppIcon => (global::System.Drawing.Icon)ResourceManager.GetObject("TilingAppIcon", resourceCulture);
        internal static global::System.Drawing.Bitmap remote_on => (global::System.Drawing.Bitmap)ResourceManager.GetObject("remote_on", resourceCulture);
        internal static global::System.Drawing.Bitmap remote_off => (global::System.Drawing.Bitmap)ResourceManager.GetObject("remote_off", resourceCulture);
        internal static global::System.Drawing.Bitmap dia_on => (global::System.Drawing.Bitmap)ResourceManager.GetObject("dia_on", resourceCulture);
        internal static global::System.Drawing.Bitmap dia_off => (global::System.Drawing.Bitmap)ResourceManager.GetObject("dia_off", resourceCulture);
        internal static global::System.Drawing.Bitmap epi_on => (global::System.Drawing.Bitmap)ResourceManager.GetObject("epi_on", resourceCulture);
        internal static global::System.Drawing.Bitmap epi_off => (global::System.Drawing.Bitmap)ResourceManager.GetObject("epi_off", resourceCulture);
        internal static global::System.Drawing.Bitmap shutter_open => (global::System.Drawing.Bitmap)ResourceManager.GetObject("shutter_open", resourceCulture);
        internal static global::System.Drawing.Bitmap shutter_close => (global::System.Drawing.Bitmap)ResourceManager.GetObject("shutter_close", resourceCulture);
        internal static global::System.Drawing.Bitmap stage_up => (global::System.Drawing.Bitmap)ResourceManager.GetObject("stage_up", resourceCulture);
        internal static global::System.Drawing.Bitmap stage_up_stop => (global::System.Drawing.Bitmap)ResourceManager.GetObject("stage_up_stop", resourceCulture);
        internal static global::System.Drawing.Bitmap stage_down => (global::System.Drawing.Bitmap)ResourceManager.GetObject("stage_down", resourceCulture);
        internal static global::System.Drawing.Bitmap stage_down_stop => (global::System.Drawing.Bitmap)ResourceManager.GetObject("stage_down_stop", resourceCulture);
        internal static global::System.Drawing.Bitmap LEFTU => (global::System.Drawing.Bitmap)ResourceManager.GetObject("LEFTU", resourceCulture);
        internal static global::System.Drawing.Bitmap RIGHTU => (global::System.Drawing.Bitmap)ResourceManager.GetObject("RIGHTU", resourceCulture);
        internal static global::System.Drawing.Bitmap LEFTU2 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("LEFTU2", resourceCulture);
        internal static global::System.Drawing.Bitmap RIGHTU2 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("RIGHTU2", resourceCulture);
        internal static global::System.Drawing.Bitmap THUMBU => (global::System.Drawing.Bitmap)ResourceManager.GetObject("THUMBU", resourceCulture);
        internal static global::System.Drawing.Bitmap THUMBU1 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("THUMBU1", resourceCulture);
        internal static global::System.Drawing.Bitmap THUMBU2 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("THUMBU2", resourceCulture);
        internal static global::System.Drawing.Bitmap LEFTD => (global::System.Drawing.Bitmap)ResourceManager.GetObject("LEFTD", resourceCulture);
        internal static global::System.Drawing.Bitmap RIGHTD => (global::System.Drawing.Bitmap)ResourceManager.GetObject("RIGHTD", resourceCulture);
        internal static global::System.Drawing.Bitmap LEFTD2 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("LEFTD2", resourceCulture);
        internal static global::System.Drawing.Bitmap RIGHTD2 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("RIGHTD2", resourceCulture);
        internal static global::System.Drawing.Bitmap THUMBD => (global::System.Drawing.Bitmap)ResourceManager.GetObject("THUMBD", resourceCulture);
        internal static global::System.Drawing.Bitmap THUMBD1 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("THUMBD1", resourceCulture);
        internal static global::System.Drawing.Bitmap THUMBD2 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("THUMBD2", resourceCulture);
    }
}
