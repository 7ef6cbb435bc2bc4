/*
 * Lets the user choose how empty height values are filled when height data is turned into an
 * image: interpolated, the lowest value, or a manual value. The three radio buttons hold that
 * choice, and the Parameter getter reads them into a HeightImageDataCreateParameter. With a
 * profile, the constructor loads the last choice and manual value, and OnClosed writes them back
 * only when the dialog ends with OK. The manual text box's Validated handler keeps its text
 * parseable by falling back to the last good value.
 */
using System;
using System.Windows.Forms;
using MiraTo.Profile;
using eTiling.FileIO;

namespace eTiling
{
    /// <summary>
    /// 高さデータ画像化（読込み時）パラメータ指定フォーム。
    /// </summary>
    internal partial class FormHeightDataToImageParameter : Form
    {
        #region 定数

        /// <summary>
        /// Key names used inside the caller's profile section.
        /// </summary>
        private const string EmptyValueMethodKey = "EmptyValueMethod";
        private const string EmptyManualValueKey = "EmptyManualValue";

        #endregion

        /// <summary>キャプション（データ形式情報付加前）</summary>
        private string captionFormat;
        /// <summary>
        /// Last manual value that parsed. It starts at 0, so a bad first entry is shown as "0".
        /// </summary>
        private double manualValue;
        private Profile profile;
        private string profileSectionName;
                
        /// <summary>
        /// 標準コンストラクタ。
        /// </summary>
        public FormHeightDataToImageParameter()
        {
			InitializeComponent();

            // The designer caption is saved before FileTypeName overwrites Text, so it can be used
            // again as a format string.
            this.captionFormat = this.Text;
            this.FileTypeName = "CSV";//既定値。
            this.rdbEmptyValueInterpolated.Checked = true;
            // Called directly so that the label and text box enable states match the checked
            // button even if no CheckedChanged event fires.
            rdbEmptyValue_CheckedChanged(null, EventArgs.Empty);

            // アプリケーション 共通処理を追加------------
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);  //最後に設定->デザイナ反映
            //--------------------------------------
        }

        /// <summary>
        /// プロファイルを使用するコンストラクタ。
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileSectionName"></param>
        public FormHeightDataToImageParameter(Profile profile, string profileSectionName) :
            this()
        {
            this.profile = profile;
            this.profileSectionName = profileSectionName;

            // プロファイルから最終値を読み込む
            HeightDataEmptyValueMethod emptyValueMethod = (HeightDataEmptyValueMethod)this.profile.GetValue(this.profileSectionName, EmptyValueMethodKey, 0);
            // A stored integer outside the enum's named values falls into the setter's default
            // branch and selects the manual option.
            this.EmptyValueMethod = emptyValueMethod;
            double emptyManualValue = this.profile.GetValue(this.profileSectionName, EmptyManualValueKey, 0.0);
            // This sets only the text. The manualValue field changes on the next Validated event.
            this.EmptyManualValue = emptyManualValue;            
        }

        public string FileTypeName
        {
            set
            {
                // The value replaces the placeholder in the saved caption. For example, "CSV"
                // gives the default caption.
                this.Text = string.Format(this.captionFormat, value);
            }
        }

        public double LowLevel 
        { 
            set
            {
                // Shown for display only. Nothing in this class reads it back.
                this.lblEmptyLowestValue.Text = value.ToString();
            }
        }

        /// <summary>
        /// 画像生成パラメータへのアクセッサ。
        /// </summary>
        public HeightImageDataCreateParameter Parameter
        {
            get
            {
                HeightImageDataCreateParameter parameter = new HeightImageDataCreateParameter();
                parameter.EmptyValueMethod = this.EmptyValueMethod;
                // For the other methods the text box is not parsed, so leftover text there cannot
                // raise an error.
                if (parameter.EmptyValueMethod == HeightDataEmptyValueMethod.ManualValue)
                {//手動値方式が選択されている場合。
                    parameter.EmptyManualValue = this.EmptyManualValue;
                }

                return parameter;
            }
        }

        /// <summary>
        /// 未定義値処理方法・アクセッサ。
        /// </summary>
        private HeightDataEmptyValueMethod EmptyValueMethod
        {
            get
            {
                if (this.rdbEmptyValueManual.Checked)
                {
                    return HeightDataEmptyValueMethod.ManualValue;
                }
                else if (this.rdbEmptyValueLowest.Checked)
                {
                    return HeightDataEmptyValueMethod.LowestValue;
                }

                // Interpolated is the fallback whenever neither of the other two buttons is
                // checked.
                return HeightDataEmptyValueMethod.Interpolated;
            }

            set
            {
                switch (value)
                {
                    case HeightDataEmptyValueMethod.Interpolated:
                        this.rdbEmptyValueInterpolated.Checked = true;
                        break;

                    case HeightDataEmptyValueMethod.LowestValue:
                        this.rdbEmptyValueLowest.Checked = true;
                        break;

                    // Default shares the manual branch, so any unknown value checks the manual
                    // button.
                    default:
                    case HeightDataEmptyValueMethod.ManualValue:
                        this.rdbEmptyValueManual.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 未定義値処理用手動値・アクセッサ。
        /// </summary>
        private double EmptyManualValue
        {
            get
            {
                // double.Parse throws on unparseable text. The Validated handler normally rewrites
                // the text to a value that parses.
                return double.Parse(this.txtEmptyValueManual.Text);
            }

            set
            {
                this.txtEmptyValueManual.Text = value.ToString();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);            
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // プロファイルに最終値を書き込む
            if ((this.DialogResult == DialogResult.OK)
                && (this.profile != null))
            {
                // プロファイルに最終値を書き込む
                HeightImageDataCreateParameter parameter = this.Parameter;
                // The enum is stored as an int, which is how the constructor reads it back.
                this.profile.SetValue(this.profileSectionName, EmptyValueMethodKey, (int)parameter.EmptyValueMethod);
                // When the manual method is not chosen, this saves whatever manual value the new
                // parameter object carries by default.
                this.profile.SetValue(this.profileSectionName, EmptyManualValueKey, parameter.EmptyManualValue);
            }
        }

        private void rdbEmptyValue_CheckedChanged(object sender, EventArgs e)
        {
            // Each input is usable only while its own option is selected.
            this.lblEmptyLowestValue.Enabled = this.rdbEmptyValueLowest.Checked;
            this.txtEmptyValueManual.Enabled = this.rdbEmptyValueManual.Checked;
        }

        private void txtEmptyValueManual_Validated(object sender, EventArgs e)
        {
            double result;
            // If the text is "abc" and manualValue is 2.5, the value stays 2.5 and the text
            // becomes "2.5". If the text is "1.50", it parses to 1.5 and the text is reformatted
            // as "1.5".
            if (double.TryParse(txtEmptyValueManual.Text, out result))
            {
                this.manualValue = result;
            }

            string text = this.manualValue.ToString();
            if (this.txtEmptyValueManual.Text != text)
            {
                this.txtEmptyValueManual.Text = text;
            }
        }
    }
}
