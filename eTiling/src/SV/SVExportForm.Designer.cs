using System;
using System.Collections.Generic;

namespace eTiling.SV
{
    internal class SVExportForm : FormExport
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
		private System.ComponentModel.IContainer components = null;

		public SVExportForm() { InitializeComponent(); }
		public SVExportForm(
			System.Collections.ArrayList images, Dictionary<string, Core.ImageProvider.IImageProvider> additionalProviders, MiraTo.Imaging.ScaleAppearance scaleAppear,
			string calibrationName, double sourceImageCalibration, string calibrationUnit)
			: this()
		{
			Initialize(images, additionalProviders, scaleAppear, calibrationName, sourceImageCalibration, calibrationUnit);
			comboDivide.SelectedIndex = 0;
			radioPixelSize.Checked = true;
			checkScale.Checked = false;
			radOutput2D.Checked = true;
			NotCorrect = true;
			radExcludeBGDisabled.Checked = true;
			chkTransferM3D.Checked = false;
		}

		protected override void Output2DFile(string filePath, Core.FileExport.ImageExportFormat format,
			System.Drawing.Rectangle clippingRect, bool outputCalibrationText)
		{
			base.Output2DFile(filePath, format, clippingRect, false); //2D画像画像をFormから出力
			char[] feacherName = new char[24], HeaderTextBuff = new char[1024], FooterText = new char[1000];
			char[] m_feacherName;
			m_feacherName = "Rise Image Futter".ToCharArray();
			Array.Copy(m_feacherName, feacherName,//実行シェルの特徴
				Math.Min(m_feacherName.Length, feacherName.Length));
			char[] m_temp = SVTilingConfig.Instance.D2FileFooterText.ToCharArray();
			Array.Copy(m_temp, FooterText, Math.Min(m_temp.Length, FooterText.Length));
			using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Append))
			using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs))
			{
				bw.Write(feacherName);//実行シェル特徴出力
				bw.Write(HeaderTextBuff);//ヘッダー出力
				bw.Write(FooterText);//フッター出力
				bw.Flush();
			}
		}
		#region Dispose
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true、破棄しない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.groupResolution.SuspendLayout();
			this.groupScale.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericOptionalSize)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonPreview
			// 
			this.buttonPreview.Location = new System.Drawing.Point(21, 243);
			// 
			// groupResolution
			// 
			this.groupResolution.Location = new System.Drawing.Point(5, 6);
			this.groupResolution.Size = new System.Drawing.Size(191, 93);
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(21, 283);
			// 
			// groupColor
			// 
			this.groupColor.Location = new System.Drawing.Point(5, 106);
			// 
			// groupScale
			// 
			this.groupScale.Location = new System.Drawing.Point(5, 367);
			this.groupScale.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(5, 167);
			// 
			// comboDivide
			// 
			this.comboDivide.Location = new System.Drawing.Point(14, 330);
			this.comboDivide.Visible = false;
			// 
			// buttonSendTo
			// 
			this.buttonSendTo.Visible = false;
			// 
			// chkTransferM3D
			// 
			this.chkTransferM3D.Visible = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Location = new System.Drawing.Point(5, 422);
			this.groupBox2.Visible = false;
			// 
			// chkBrend
			// 
			this.chkBrend.Location = new System.Drawing.Point(6, 223);
			// 
			// chkCorrect
			// 
			this.chkCorrect.Location = new System.Drawing.Point(6, 601);
			this.chkCorrect.Visible = false;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(4, 625);
			this.label10.Visible = false;
			// 
			// radExcludeBGEnabled
			// 
			this.radExcludeBGEnabled.Location = new System.Drawing.Point(112, 623);
			this.radExcludeBGEnabled.Visible = false;
			// 
			// radExcludeBGDisabled
			// 
			this.radExcludeBGDisabled.Location = new System.Drawing.Point(149, 623);
			this.radExcludeBGDisabled.Visible = false;
			// 
			// radioPixelSize
			// 
			this.radioPixelSize.Visible = false;
			// 
			// radioQuarter
			// 
			this.radioQuarter.Visible = false;
			// 
			// radioHalf
			// 
			this.radioHalf.Visible = false;
			// 
			// radioOptionalSize
			// 
			this.radioOptionalSize.Visible = false;
			// 
			// numericOptionalSize
			// 
			this.numericOptionalSize.Visible = false;
			// 
			// label9
			// 
			this.label9.Visible = false;
			// 
			// chkDrawBorderFixedValue
			// 
			this.chkDrawBorderFixedValue.Location = new System.Drawing.Point(6, 568);
			this.chkDrawBorderFixedValue.Visible = false;
			// 
			// chkFillOverlapFixedValue
			// 
			this.chkFillOverlapFixedValue.Location = new System.Drawing.Point(6, 535);
			this.chkFillOverlapFixedValue.Visible = false;
			// 
			// pnlDrawBorderFixedValue
			// 
			this.pnlDrawBorderFixedValue.Location = new System.Drawing.Point(6, 533);
			this.pnlDrawBorderFixedValue.Visible = false;
			// 
			// buttonCorrectSetting
			// 
			this.buttonCorrectSetting.Location = new System.Drawing.Point(142, 598);
			this.buttonCorrectSetting.Visible = false;
			// 
			// btnDisplayRange
			// 
			this.btnDisplayRange.Visible = false;
			// 
			// SVExportForm
			// 
			this.ClientSize = new System.Drawing.Size(864, 752);
			this.Name = "SVExportForm";
			this.groupResolution.ResumeLayout(false);
			this.groupResolution.PerformLayout();
			this.groupScale.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericOptionalSize)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
