// Strongly typed access to MessageResource.resx (written by hand, as ResGen /str would generate it).
namespace eTiling.Resources {
    internal class MessageResource {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("eTiling.Resources.MessageResource", typeof(MessageResource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AddXYPosition => ResourceManager.GetString("AddXYPosition", resourceCulture);
        internal static string AdjustCameraBrightnessResult => ResourceManager.GetString("AdjustCameraBrightnessResult", resourceCulture);
        internal static string AlreadyRunning => ResourceManager.GetString("AlreadyRunning", resourceCulture);
        internal static string AutoScanStageError => ResourceManager.GetString("AutoScanStageError", resourceCulture);
        internal static string CannotDeleteAttatchedCoordinates => ResourceManager.GetString("CannotDeleteAttatchedCoordinates", resourceCulture);
        internal static string CannotDeleteSelectedCoordinates => ResourceManager.GetString("CannotDeleteSelectedCoordinates", resourceCulture);
        internal static string CaptureComplete => ResourceManager.GetString("CaptureComplete", resourceCulture);
        internal static string CaptureCompleteCaption => ResourceManager.GetString("CaptureCompleteCaption", resourceCulture);
        internal static string CircleOffsetTooLarge => ResourceManager.GetString("CircleOffsetTooLarge", resourceCulture);
        internal static string ClearAll => ResourceManager.GetString("ClearAll", resourceCulture);
        internal static string ClearAllImages => ResourceManager.GetString("ClearAllImages", resourceCulture);
        internal static string ClearAllPositionList => ResourceManager.GetString("ClearAllPositionList", resourceCulture);
        internal static string ClearCaption => ResourceManager.GetString("ClearCaption", resourceCulture);
        internal static string Confirm => ResourceManager.GetString("Confirm", resourceCulture);
        internal static string ConfirmCoordinates => ResourceManager.GetString("ConfirmCoordinates", resourceCulture);
        internal static string ConfirmPoint => ResourceManager.GetString("ConfirmPoint", resourceCulture);
        internal static string ConfirmPositionList => ResourceManager.GetString("ConfirmPositionList", resourceCulture);
        internal static string ConfirmReset => ResourceManager.GetString("ConfirmReset", resourceCulture);
        internal static string ConfirmResetCaption => ResourceManager.GetString("ConfirmResetCaption", resourceCulture);
        internal static string ConfirmScanningPreview => ResourceManager.GetString("ConfirmScanningPreview", resourceCulture);
        internal static string ConvertGrid => ResourceManager.GetString("ConvertGrid", resourceCulture);
        internal static string ConvertPositionListLine => ResourceManager.GetString("ConvertPositionListLine", resourceCulture);
        internal static string ConvertPositionListRectangle => ResourceManager.GetString("ConvertPositionListRectangle", resourceCulture);
        internal static string DataNotExists => ResourceManager.GetString("DataNotExists", resourceCulture);
        internal static string DeleteCoordinates => ResourceManager.GetString("DeleteCoordinates", resourceCulture);
        internal static string DeleteCoordinatesCaption => ResourceManager.GetString("DeleteCoordinatesCaption", resourceCulture);
        internal static string DeletePosition => ResourceManager.GetString("DeletePosition", resourceCulture);
        internal static string DeletePositionCaption => ResourceManager.GetString("DeletePositionCaption", resourceCulture);
        internal static string DeleteSnapImages => ResourceManager.GetString("DeleteSnapImages", resourceCulture);
        internal static string Desktop => ResourceManager.GetString("Desktop", resourceCulture);
        internal static string DiskSpace => ResourceManager.GetString("DiskSpace", resourceCulture);
        internal static string DiskSpaceCaption => ResourceManager.GetString("DiskSpaceCaption", resourceCulture);
        internal static string DotNetFrameworkDamaged => ResourceManager.GetString("DotNetFrameworkDamaged", resourceCulture);
        internal static string Error => ResourceManager.GetString("Error", resourceCulture);
        internal static string FocusCompositeFail => ResourceManager.GetString("FocusCompositeFail", resourceCulture);
        internal static string GetStageFailed => ResourceManager.GetString("GetStageFailed", resourceCulture);
        internal static string ImageChanged => ResourceManager.GetString("ImageChanged", resourceCulture);
        internal static string ImageFilter => ResourceManager.GetString("ImageFilter", resourceCulture);
        internal static string ImageIsNot16bitGrayscale => ResourceManager.GetString("ImageIsNot16bitGrayscale", resourceCulture);
        internal static string ImageSize => ResourceManager.GetString("ImageSize", resourceCulture);
        internal static string InitMicroscopeFailed => ResourceManager.GetString("InitMicroscopeFailed", resourceCulture);
        internal static string InputCorrectValue => ResourceManager.GetString("InputCorrectValue", resourceCulture);
        internal static string InputPositionName => ResourceManager.GetString("InputPositionName", resourceCulture);
        internal static string InsertDisk => ResourceManager.GetString("InsertDisk", resourceCulture);
        internal static string InvalidLensDepthOfFocus => ResourceManager.GetString("InvalidLensDepthOfFocus", resourceCulture);
        internal static string InvalidNameChar => ResourceManager.GetString("InvalidNameChar", resourceCulture);
        internal static string InvalidProjectName => ResourceManager.GetString("InvalidProjectName", resourceCulture);
        internal static string InvalidStageSpeed => ResourceManager.GetString("InvalidStageSpeed", resourceCulture);
        internal static string LevelCorrectionInvalidReferencePoints => ResourceManager.GetString("LevelCorrectionInvalidReferencePoints", resourceCulture);
        internal static string LevelCorrectionInvalidTilingImage => ResourceManager.GetString("LevelCorrectionInvalidTilingImage", resourceCulture);
        internal static string LicenseFailed => ResourceManager.GetString("LicenseFailed", resourceCulture);
        internal static string LicenseFailedXD => ResourceManager.GetString("LicenseFailedXD", resourceCulture);
        internal static string LiveImageResolutionChanged => ResourceManager.GetString("LiveImageResolutionChanged", resourceCulture);
        internal static string LiveWideVisionLiveSopped => ResourceManager.GetString("LiveWideVisionLiveSopped", resourceCulture);
        internal static string LoadImageFileFailed => ResourceManager.GetString("LoadImageFileFailed", resourceCulture);
        internal static string MatchingRemainMessage => ResourceManager.GetString("MatchingRemainMessage", resourceCulture);
        internal static string MicroscopeError => ResourceManager.GetString("MicroscopeError", resourceCulture);
        internal static string MyComputer => ResourceManager.GetString("MyComputer", resourceCulture);
        internal static string MyDocuments => ResourceManager.GetString("MyDocuments", resourceCulture);
        internal static string NoStageRelativePosition => ResourceManager.GetString("NoStageRelativePosition", resourceCulture);
        internal static string NotFoundRestoreData => ResourceManager.GetString("NotFoundRestoreData", resourceCulture);
        internal static string OemApplicationTitle => ResourceManager.GetString("OemApplicationTitle", resourceCulture);
        internal static string OlsZoomDifferent => ResourceManager.GetString("OlsZoomDifferent", resourceCulture);
        internal static string ProcessingFailed => ResourceManager.GetString("ProcessingFailed", resourceCulture);
        internal static string ProjectFilter => ResourceManager.GetString("ProjectFilter", resourceCulture);
        internal static string RegisterPositionList => ResourceManager.GetString("RegisterPositionList", resourceCulture);
        internal static string RemainFormat => ResourceManager.GetString("RemainFormat", resourceCulture);
        internal static string RemainTime => ResourceManager.GetString("RemainTime", resourceCulture);
        internal static string RequireAllZPosition => ResourceManager.GetString("RequireAllZPosition", resourceCulture);
        internal static string SameCalibrationName => ResourceManager.GetString("SameCalibrationName", resourceCulture);
        internal static string SameCoordinates => ResourceManager.GetString("SameCoordinates", resourceCulture);
        internal static string SameProjectName => ResourceManager.GetString("SameProjectName", resourceCulture);
        internal static string ScanRemainMessage => ResourceManager.GetString("ScanRemainMessage", resourceCulture);
        internal static string SelectBackImage => ResourceManager.GetString("SelectBackImage", resourceCulture);
        internal static string SelectCalibFile => ResourceManager.GetString("SelectCalibFile", resourceCulture);
        internal static string SelectCaptureFolder => ResourceManager.GetString("SelectCaptureFolder", resourceCulture);
        internal static string SelectCoordinates => ResourceManager.GetString("SelectCoordinates", resourceCulture);
        internal static string SelectFolder => ResourceManager.GetString("SelectFolder", resourceCulture);
        internal static string SelectOriginalImage => ResourceManager.GetString("SelectOriginalImage", resourceCulture);
        internal static string SelectProect => ResourceManager.GetString("SelectProect", resourceCulture);
        internal static string SelectSameSize => ResourceManager.GetString("SelectSameSize", resourceCulture);
        internal static string SelectScaleImage => ResourceManager.GetString("SelectScaleImage", resourceCulture);
        internal static string SetBackImage => ResourceManager.GetString("SetBackImage", resourceCulture);
        internal static string SetBackImageCaption => ResourceManager.GetString("SetBackImageCaption", resourceCulture);
        internal static string StageError => ResourceManager.GetString("StageError", resourceCulture);
        internal static string StringCamInitFailed => ResourceManager.GetString("StringCamInitFailed", resourceCulture);
        internal static string StringClearImage => ResourceManager.GetString("StringClearImage", resourceCulture);
        internal static string StringFocusImageIsNotCreated => ResourceManager.GetString("StringFocusImageIsNotCreated", resourceCulture);
        internal static string StringMessageTitle => ResourceManager.GetString("StringMessageTitle", resourceCulture);
        internal static string TilingSameFileFormat => ResourceManager.GetString("TilingSameFileFormat", resourceCulture);
        internal static string TimeoutError => ResourceManager.GetString("TimeoutError", resourceCulture);
        internal static string UnauthorizedAccessError => ResourceManager.GetString("UnauthorizedAccessError", resourceCulture);
        internal static string UndoZPositionConversion => ResourceManager.GetString("UndoZPositionConversion", resourceCulture);
        internal static string UpdatePositionList => ResourceManager.GetString("UpdatePositionList", resourceCulture);
        internal static string UpdatePositionListRect => ResourceManager.GetString("UpdatePositionListRect", resourceCulture);
        internal static string WinRoofBridgeExit => ResourceManager.GetString("WinRoofBridgeExit", resourceCulture);
        internal static string XmlFilter => ResourceManager.GetString("XmlFilter", resourceCulture);
        internal static string ZPositionPlaneFailed => ResourceManager.GetString("ZPositionPlaneFailed", resourceCulture);
        internal static string ZPositionSphere => ResourceManager.GetString("ZPositionSphere", resourceCulture);
        internal static string ZPositionSphereFailed => ResourceManager.GetString("ZPositionSphereFailed", resourceCulture);
    }
}
