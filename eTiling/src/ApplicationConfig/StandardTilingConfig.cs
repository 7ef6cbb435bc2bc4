/*
 * Supplies the default application settings behind ITilingConfig: the window title and icon, the
 * paths of two ini profile files, the defaults for the image save dialog, and the flags that
 * switch camera, overlap, capture-property and microscope features on. Each value is a property
 * getter, so the paths and the title are worked out again on each read. Subclasses replace only
 * ApplicationTitle.
 */
using System.Drawing;

namespace eTiling.ApplicationConfig
{
    class StandardTilingConfig : ITilingConfig
    {
        private Icon appIcon;

        public StandardTilingConfig()
        {
            // The icon is read from resources once, here, and the same instance is returned on
            // every read of ApplicationIcon.
            this.appIcon = eTiling.Properties.Resources.TilingAppIcon;
        }

        public virtual string ApplicationTitle
        {
            get
            {
                // When the OEM flag is set, the title comes from a localized resource string
                // instead of the fixed product name.
                if (ApplicationInfo.IsOEM)
                {
                    return eTiling.Resources.MessageResource.OemApplicationTitle;
                }
                else
                {
                    return "e-Tiling";
                }
            }
        }

        public Icon ApplicationIcon
        {
            get { return this.appIcon; }
        }

        public string ProfileMainIniFilePath
        {
            get { return ApplicationSetting.CombineAppDataFolder("ProfileMain.ini"); }
        }

        public string FocusCompositionIniFilePath
        {
            get { return ApplicationSetting.CombineAppDataFolder("ProfileVsFocus.ini"); }
        }

        public string D2SaveFileDialogFilter
        {
            // Pairs of display text and pattern separated by '|', in the form the WinForms file
            // dialog Filter expects; this one offers four image types.
            get { return "Bitmap Image|*.bmp|Jpeg Image|*.jpg|Tiff Image|*.tif|FRN Image|*.frn"; }
        }

        public string D2SaveInitialDirectory
        {
            // A null directory leaves the save dialog's starting folder unset.
            get { return null; }
        }

        public string D2SaveInitialFileName
        {
            get { return "ResultImage"; }
        }

        /// <summary>
        /// オーバーラップ指定が可能かどうか
        /// </summary>
        public bool CameraModeOverlapEnabled
        {
            get { return true; }
        }

        public string CameraModeLiveImageDefaultDir
        {
            get { return ApplicationSetting.DefaultCaptureFolder; }
        }

        public bool CameraModeCanCustomizeCaptureProperty
        {
            get { return true; }
        }

        public FormCommonProperty.PropertyGroup[] PropertyFormDisabledGroups
        {
            get
            { 
                // Null means no property group is disabled in the common property form.
                return null;
            }
        }

        public bool MicroscopeEnabled
        {
            get { return true; }
        }
    }
}
