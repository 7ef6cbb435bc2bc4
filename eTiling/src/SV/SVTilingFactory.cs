/*
 * Creates the SV variants of the export, main and focus-composite forms behind ITilingFactory.
 * Each method returns a new SV subclass of the form type it declares, built from the same
 * arguments as the standard factory.
 */
using System.Collections;
using System.Collections.Generic;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Imaging.MFocus;
using eTiling.ApplicationConfig;
using eTiling.Core.ImageProvider;

namespace eTiling.SV
{
    class SVTilingFactory : ITilingFactory
    {
        public FormExport CreateFormExport(System.Collections.ArrayList images, Dictionary<string, IImageProvider> additionalProviders, ScaleAppearance scaleAppear, string calibrationName, double sourceImageCalibration, string calibrationUnit)
        {
            return new SVExportForm(images, additionalProviders, scaleAppear, calibrationName, sourceImageCalibration, calibrationUnit);
        }

        public FormMain CreateFormMain()
        {
            return new SVMainForm();
        }

        public FormFocusComposite CreateFormFocusComposite(VcamHelperEx vcamHelper)
        {
            return new SVFormFocusComposite(vcamHelper);
        }
    }
}
