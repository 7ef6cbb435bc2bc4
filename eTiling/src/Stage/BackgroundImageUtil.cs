using System;
using System.Windows.Forms;
using eTiling.Resources;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling.Stage
{
    /// <summary>
    /// Takes the background image for shading: one capture of the empty field at the size of the
    /// scan images, saved in the application data folder.
    /// </summary>
    internal static class BackgroundImageUtil
    {
        /// <summary>
        /// Captures and saves the background; it becomes the shading background, kept in the
        /// settings, when noConfirm is set or the user agrees.
        /// </summary>
        public static void Setup(IntPtr liveImage, VcamHelperEx camera, CommonProperties props, Form owner, bool noConfirm)
        {
            int width, height, stride;
            JaldanixPixelFormat format;
            if (camera == null || !camera.CamGetOneShotSize(out width, out height, out stride, out format))
            {
                return;
            }
            IntPtr image = JaldanixCommon.JaldanixAllocImageData(width, height, format);
            try
            {
                if (camera.CamCaptureOneShot(image) == 0)
                {
                    return;
                }
                string path = ApplicationSetting.CombineAppDataFolder("StageBackGround.bmp");
                JaldanixCommon.JaldanixSaveImageDataToBmp(image, path);
                if (noConfirm || ETMessageBox.Show(owner, MessageResource.SetBackImage, MessageResource.SetBackImageCaption,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    props.BackGroundImagePath = path;
                    props.UseBackGroundImage = 1;
                    var profile = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini"));
                    profile.SetValue("BackRemove", "UseBackGroundImage", props.UseBackGroundImage);
                    profile.SetValue("BackRemove", "BackGroundFilePath", path);
                }
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(image);
            }
        }
    }
}
