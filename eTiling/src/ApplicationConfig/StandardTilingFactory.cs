/*
 * Creates the standard export, main and focus-composite forms behind ITilingFactory. Each method
 * passes its arguments straight to the matching form constructor and returns a new instance on
 * every call.
 */
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Imaging.MFocus;
using eTiling.Core.ImageProvider;
using System.Collections;
using System.Collections.Generic;

namespace eTiling.ApplicationConfig
{
    /// <summary>
    /// ティリングUIの生成
    /// </summary>
    class StandardTilingFactory : ITilingFactory
    {
        #region ITilingFactory Implements
        public FormExport CreateFormExport(ArrayList images, Dictionary<string, IImageProvider> additionalProviders, ScaleAppearance scaleAppear, string calibrationName, double sourceImageCalibration, string calibrationUnit)
        {
            return new FormExport(images, additionalProviders, scaleAppear, calibrationName, sourceImageCalibration, calibrationUnit);
        }

        public FormMain CreateFormMain()
        {
            return new FormMain();
        }

        public FormFocusComposite CreateFormFocusComposite(VcamHelperEx vcamHelper)
        {
            return new FormFocusComposite(vcamHelper);
        }
        #endregion
    }
}
