/*
 * Holds the tiling, background-removal, capture, stage and autofocus settings for a run, filled
 * from the common settings form. Load builds that form without showing it and copies its values
 * through SetProperties. Configure shows the form modally and, on OK, saves the stage settings and
 * then copies the same values. ConfigureXD shows a separate dialog that overrides only a few
 * matching values. Apart from these, a static capture display range is read once from
 * ProfileCommon.ini in the application data folder and written back whenever it changes.
 */
using System;
using MiraTo;
using MiraTo.Profile;
using eTiling.ProtectCheck;
using eTiling.Stage;
using eTiling.AutoFocus;

namespace eTiling
{
    /// <summary>
    /// 基本動作の設定クラス
    /// </summary>
    public class CommonProperties
    {
        /// <summary>
        /// ini 内の画像形式の表示範囲の設定が格納されているセクション名
        /// </summary>
        private const string Section_View = "View";

        /// <summary>
        /// ini 内の画像形式の表示範囲の設定用キー名
        /// </summary>
        private const string Key_ViewDisplayRange = "DisplayRange";

        ///**<summary>タイリング設定クラス </summary>**/
        private TilingProperty _tilingProperty = new TilingProperty();

        ///**<summary>バックグランド削除パラメーター </summary>**/
        private ParamBackRemove _paramBackRemove;

        ///**<summary>バックグランド画像を使用するかどうか </summary>**/
        private int _useBackGroundImage;

        ///**<summary>バックグランド画像のファイルパス </summary>**/
        private string _strBackGroundImagePath;


        ///** ステージ制御設定用クラス **/
        private StageProperties _stageProperties;

        ///** オートフォーカス設定用クラス **/
        private AutoFocusProperties _autoFocusProperties;

        ///** D3画像形式を反転させるかどうか **/
        private bool _d3ShapeInvert;


        /// <summary>
        /// キャプチャ設定クラス 
        /// </summary>
        private CaptureProperties _captureProperties;
        /// <summary>
        /// The INI file path used for common properties.
        /// </summary>
        private static readonly string commonIniFilePath;

        /// <summary>
        /// キャプチャー画像の表示範囲。
        /// </summary>
        private static VsRange displayRange = new VsRange(0, 65535);

        /// <summary>
        /// Initializes the <see cref="CommonProperties"/> class.
        /// </summary>
        static CommonProperties()
        {
            // Resolving this path runs ApplicationSetting's static constructor first, and that
            // constructor creates the data folder if it does not exist.
            commonIniFilePath = ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini");

            Ini ini = new Ini(commonIniFilePath);
            // An absent key returns the empty default, which leaves the range at 0 to 65535.
            string displayRangeIni = ini.GetValue(Section_View, Key_ViewDisplayRange, "");
            if (!String.IsNullOrEmpty(displayRangeIni))
            {
                try
                {
                    // The value is expected as "lo,hi"; for example "100,4000" gives Lo 100 and Hi
                    // 4000. A value with no comma throws on index 1, and a non-number throws in
                    // Parse; the empty catch then keeps the default 0 to 65535. Fields after the
                    // second are ignored.
                    string[] splitDisplayRange = displayRangeIni.Split(',');
                    int lo = Int32.Parse(splitDisplayRange[0]);
                    int hi = Int32.Parse(splitDisplayRange[1]);
                    // Both bounds are replaced together, and only after both have parsed.
                    displayRange = new VsRange(lo, hi);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonProperties"/> class.
        /// </summary>
        public CommonProperties()
        {
            // Only the stage and autofocus settings are built here. The capture settings, the
            // background-removal parameter and the background path stay null until Load or an
            // accepted Configure calls SetProperties, so CaptureProp returns null before then.
            _stageProperties = new StageProperties();
            _autoFocusProperties = new AutoFocusProperties();
        }

        /// <summary>
        /// タイリング設定クラス
        /// </summary>
        public TilingProperty TilingProperty
        {
            // The tiling settings object is created with the instance and never replaced, so a
            // caller holding it sees every later SetProperties update.
            get { return _tilingProperty; }
        }

        /// <summary>
        /// バックグランド除去設定
        /// </summary>
        public ParamBackRemove ParamBackRemove
        {
            set { _paramBackRemove = value; }
            get { return _paramBackRemove; }
        }

        /// <summary>
        /// view image display range 
        /// </summary>
        internal static VsRange DisplayRange
        {
            get { return displayRange; }
            set
            {
                // The ini file is written only when either bound differs, so setting the same
                // range again costs no file write. The stored text is "Lo,Hi", the same form the
                // static constructor parses back.
                if (displayRange.Hi != value.Hi || displayRange.Lo != value.Lo)
                {
                    displayRange = value;
                    Ini ini = new Ini(commonIniFilePath);
                    ini.SetValue(Section_View, Key_ViewDisplayRange, string.Format("{0},{1}", displayRange.Lo, displayRange.Hi));
                }
            }

        }

        /// <summary>
        /// バックグランド画像の使用設定
        /// </summary>
        public int UseBackGroundImage
        {
            set { _useBackGroundImage = value; }
            get { return _useBackGroundImage; }
        }

        /// <summary>
        /// バックグランド画像のパス
        /// </summary>
        public string BackGroundImagePath
        {
            get { return _strBackGroundImagePath; }
            set { _strBackGroundImagePath = value; }
        }

        /// <summary>
        /// キャプチャ設定クラス 
        /// </summary>
        public CaptureProperties CaptureProp
        {
            get { return _captureProperties; }
        }

        /// <summary>
        /// ステージ制御設定
        /// </summary>
        public StageProperties StageProp
        {
            get { return _stageProperties; }
        }

        /// <summary>
        /// オートフォーカス設定
        /// </summary>
        public AutoFocusProperties AutoFocusProp
        {
            get { return _autoFocusProperties; }
        }

        /// <summary>
        /// 計測画像の反転
        /// </summary>
        public bool D3ShapeInvert
        {
            // This value has no setter; it changes only through SetProperties.
            get { return _d3ShapeInvert; }
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        public void Load()
        {
            // The form is built with no disabled groups and never shown. Its values as constructed
            // are copied, and the using block disposes the form right after.
            using (FormCommonProperty form = new FormCommonProperty(null))
            {
                this.SetProperties(form);
            }
        }

        /// <summary>
        /// 設定(フォームから読み込み)
        /// </summary>
        private void SetProperties(FormCommonProperty formProp)
        {
            //エッジ情報取得
            if (formProp.PropMatching.EdgeTypeOption == 0)
            {
                // With the edge option off, image type 0 and threshold 3 are forced, whatever
                // threshold the form holds.
                _tilingProperty.ImageType = 0;
                _tilingProperty.EdgeThreshold = 3;
            }
            else
            {
                _tilingProperty.EdgeThreshold = formProp.PropMatching.EdgeThreshold;
                // Index 1 selects image type 1; index 0 and any other index give 0.
                if (formProp.PropMatching.EdgeTypeIndex == 0)
                    _tilingProperty.ImageType = 0;
                else if (formProp.PropMatching.EdgeTypeIndex == 1)
                    _tilingProperty.ImageType = 1;
                else
                    _tilingProperty.ImageType = 0;
            }

            //サムネイル画像サイズ
            if (formProp.PropMatching.SizeOption == 0)
                _tilingProperty.ThumbnailResolution = 100;
            else if (formProp.PropMatching.SizeIndex == 0)
                _tilingProperty.ThumbnailResolution = 100;
            else if (formProp.PropMatching.SizeIndex == 1)
                _tilingProperty.ThumbnailResolution = 140;
            else if (formProp.PropMatching.SizeIndex == 2)
                _tilingProperty.ThumbnailResolution = 180;

            //画像重なり範囲取得
            if (formProp.PropMatching.RangeOption == 0)
                _tilingProperty.OverlapSearchPercentage = 0.1;
            else
                _tilingProperty.OverlapSearchPercentage = (double)formProp.PropMatching.RangeValue / 100.0;

            //重なり検索方向
            if (formProp.PropMatching.HorizontalVerticalOnly == 0)
                _tilingProperty.HorizontalVerticalOnly = false;
            else
                _tilingProperty.HorizontalVerticalOnly = true;

            //テンプレートサイズ
            if (formProp.PropMatching.TemplateSizeIndex == 0)
                _tilingProperty.TemplateSize = 8;
            else if (formProp.PropMatching.TemplateSizeIndex == 1)
                _tilingProperty.TemplateSize = 16;
            else if (formProp.PropMatching.TemplateSizeIndex == 2)
                _tilingProperty.TemplateSize = 32;
            else if (formProp.PropMatching.TemplateSizeIndex == 3)
                _tilingProperty.TemplateSize = 64;
            else if (formProp.PropMatching.TemplateSizeIndex == 4)
                _tilingProperty.TemplateSize = 128;

            //検索サイズ
            if (formProp.PropMatching.SearchSizeIndex == 0)
                _tilingProperty.SearchSize = 4;
            else if (formProp.PropMatching.SearchSizeIndex == 1)
                _tilingProperty.SearchSize = 8;
            else if (formProp.PropMatching.SearchSizeIndex == 2)
                _tilingProperty.SearchSize = 16;
            else if (formProp.PropMatching.SearchSizeIndex == 3)
                _tilingProperty.SearchSize = 32;
            else if (formProp.PropMatching.SearchSizeIndex == 4)
                _tilingProperty.SearchSize = 64;
            else if (formProp.PropMatching.SearchSizeIndex == 5)
                _tilingProperty.SearchSize = 128;

            //マッチング精度
            _tilingProperty.MatchingQuality = formProp.PropMatching.QualityIndex;

            // グレースケール成分
            if (!formProp.PropMatching.GrayScaleComponentOption)
                _tilingProperty.GrayScaleComponent = GrayScaleComponent.None;
            else
            {
                // The switch covers indexes 0 to 3, and any other index leaves the previous
                // component in place. The tables above work the same way and keep the old value
                // for indexes they do not list: thumbnail 0, 1, 2 give 100, 140, 180; template 0
                // to 4 give 8 to 128; search 0 to 5 give 4 to 128. The overlap range turns a
                // percentage into a fraction, so 25 gives 0.25, and it is 0.1 when the range
                // option is off.
                switch (formProp.PropMatching.GrayScaleComponentIndex)
                {
                    case 0: _tilingProperty.GrayScaleComponent = GrayScaleComponent.Avg; break;
                    case 1: _tilingProperty.GrayScaleComponent = GrayScaleComponent.R; break;
                    case 2: _tilingProperty.GrayScaleComponent = GrayScaleComponent.G; break;
                    case 3: _tilingProperty.GrayScaleComponent = GrayScaleComponent.B; break;
                }
            }

            //タイリング条件取得
            _tilingProperty.MatchAfterGrid = formProp.PropMatching.MatchAfterGrid;
            _tilingProperty.MatchAfterScan = formProp.PropMatching.MatchAfterScan;
            _tilingProperty.TilingAfterScan = formProp.PropMatching.TilingAfterScan;
            _tilingProperty.PreviewTransparent = formProp.PropMatching.PreviewTransparent;
            _tilingProperty.MatchAfterOpenProject = formProp.PropMatching.MatchAfterOpenProject;

            //取り込み画像のシェーディング補正
            if (formProp.PropMatching.ShadingOption == 0)
                _tilingProperty.ShadingOption = false;
            else
                _tilingProperty.ShadingOption = true;

            //バックグランド画像を使用する
            _useBackGroundImage = formProp.UseBackGroundImage;

            //バックグランド画像取得
            _strBackGroundImagePath = formProp.BackGroundFilePath;

            //バックグランド削除用パラメータ
            _paramBackRemove = formProp.ParameterBackRemove;

            //キャプチャ設定情報取得
            _captureProperties = formProp.CaptureProp;

            //計測画像反転
            _d3ShapeInvert = formProp.D3ShapeInvert;
        }

        /// <summary>
        /// 設定画面を開く
        /// </summary>
        public void Configure(string strBackRemoveSrcFile, double backRemoveImageCalibration, string backRemoveImageCalibrationUnit)
        {
            // The form gets its disabled groups from the shared tiling configuration, whereas Load
            // passes null.
            using (FormCommonProperty form = new FormCommonProperty(TilingConfig.Instance.PropertyFormDisabledGroups))
            {
                //背景削除用バックグランドイメージ
                form.BackRemoveSrcFile = strBackRemoveSrcFile;

                // The calibration value and its unit go into the form together with the background
                // source file; this class does not keep them.
                form.BackRemoveImageCalibration = backRemoveImageCalibration;
                form.BackRemoveImageCalibrationUnit = backRemoveImageCalibrationUnit;

                ///**<summary>ステージ制御設定用クラス </summary>**/
                form.StageProp = _stageProperties;
                
                // On cancel, none of this object's fields are reassigned.
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The stage settings are taken back from the form and saved before
                    // SetProperties reads the rest. All of this happens inside the using block,
                    // while the form is not yet disposed.
                    _stageProperties = form.StageProp;

                    // 設定を保存する。
                    _stageProperties.SaveParameter();

                    this.SetProperties(form);
                }
            }
        }
        
        /// <summary>
        /// XD設定画面を表示
        /// </summary>
        /// <param name="_xdProps"></param>
        public void ConfigureXD(eTiling.XD.XdProperties _xdProps)
        {
           // The XD dialog is filled from the given XD properties. Its result updates only the
           // template size, search size, matching quality and preview transparency of the tiling
           // settings; no other field changes and nothing is saved here.
           using (eTiling.XD.XDPropertyForm propDlg = new eTiling.XD.XDPropertyForm())
            {
               propDlg.SetProperties(_xdProps);

               // The index tables are the same as in SetProperties, and an index outside them
               // leaves the previous size unchanged.
               if (propDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
               {
                   //テンプレートサイズ
                   if (propDlg.PropMatching.TemplateSizeIndex == 0)
                       _tilingProperty.TemplateSize = 8;
                   else if (propDlg.PropMatching.TemplateSizeIndex == 1)
                       _tilingProperty.TemplateSize = 16;
                   else if (propDlg.PropMatching.TemplateSizeIndex == 2)
                       _tilingProperty.TemplateSize = 32;
                   else if (propDlg.PropMatching.TemplateSizeIndex == 3)
                       _tilingProperty.TemplateSize = 64;
                   else if (propDlg.PropMatching.TemplateSizeIndex == 4)
                       _tilingProperty.TemplateSize = 128;

                   //検索サイズ
                   if (propDlg.PropMatching.SearchSizeIndex == 0)
                       _tilingProperty.SearchSize = 4;
                   else if (propDlg.PropMatching.SearchSizeIndex == 1)
                       _tilingProperty.SearchSize = 8;
                   else if (propDlg.PropMatching.SearchSizeIndex == 2)
                       _tilingProperty.SearchSize = 16;
                   else if (propDlg.PropMatching.SearchSizeIndex == 3)
                       _tilingProperty.SearchSize = 32;
                   else if (propDlg.PropMatching.SearchSizeIndex == 4)
                       _tilingProperty.SearchSize = 64;
                   else if (propDlg.PropMatching.SearchSizeIndex == 5)
                       _tilingProperty.SearchSize = 128;

                   // The quality index is stored as it is, the same way SetProperties does.
                   _tilingProperty.MatchingQuality = propDlg.PropMatching.QualityIndex;

                   _tilingProperty.PreviewTransparent = propDlg.PropMatching.PreviewTransparent;
               }
           }
        }
    }
}
