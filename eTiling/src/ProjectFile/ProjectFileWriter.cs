/*
 * Writes a project as an indented UTF-8 XML file at ProjectInformation.ProjectPath and, unless
 * asked for the XML only, puts the image files into the same folder. WriteProjectFile checks the
 * path and name, joins the index list, finds the size range of all images, and then writes the
 * ProjectInformation element. That element holds the scale settings, an optional size range and an
 * optional clipping. An ImageLists element follows it. When the images are not modified, the
 * source files are copied next to the project. When they are modified, each image's pixel data is
 * saved as a .bmp next to the project, and the XML names point to those .bmp files. Both file
 * paths run on a BackgroundWorkerET that reports progress and can be cancelled, and a cancel keeps
 * the two modified flags set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using MiraTo.Imaging;
using MiraTo;

using eTiling.Resources;
using eTiling.FileIO;

namespace eTiling.ProjectFile
{
  class ProjectFileWriter
  {
    private ImageCollection _images;
    private ProjectInformation _projectInformation;
    private bool _bVisibleScale;
    private ScaleAppearance _scaleAppear;
    private FileTypes _fileType;

    /// <summary>
    /// Stores the arguments without reading them, so nothing is read until WriteProjectFile runs.
    /// fileType is used by GetSrcFilePath to find the source file of each image.
    /// </summary>
    public ProjectFileWriter(ImageCollection images, ProjectInformation projectInformation, bool bVisibleAppearance, ScaleAppearance scaleAppearance, FileTypes fileType)
    {
      this._images = images;
      this._projectInformation = projectInformation;
      this._bVisibleScale = bVisibleAppearance;
      this._scaleAppear = scaleAppearance;
      this._fileType = fileType;
    }

    /// <summary>
    /// Returns silently without writing when the path or name is empty, or the path has no
    /// path separator. Pass bProjectFileOnly to write only the XML and skip copying or converting
    /// images.
    /// </summary>
    public void WriteProjectFile(bool bProjectFileOnly)
    {
      // ファイルパスとプロジェクト名が入っているか
      string strProjectFilePath = _projectInformation.ProjectPath;
      if (strProjectFilePath == string.Empty)
      {
        return;
      }
      string strProjectName = _projectInformation.ProjectName;
      if (strProjectName == string.Empty)
      {
        return;
      }
      // プロジェクトフォルダパスの取得
      int index = _projectInformation.ProjectPath.LastIndexOfAny(new[] { '\\', '/' });
      if (index < 0)
      {
        return;
      }
      // The folder path has no trailing separator, so dir\proj.xml gives dir. Images are later
      // written to this folder, a backslash and the file name.
      string strProjectFolderPath = _projectInformation.ProjectPath.Substring(0, index);

      StringBuilder indexListBuilder = new StringBuilder();
      // Joins the entries with commas, so 3, 7 and 9 give "3,7,9". The guard keeps an empty list
      // as an empty string, because Remove would otherwise get index -1. The foreach casts each
      // ArrayList entry to string, so an entry that is not a string throws.
      if (0 < _projectInformation.IndexList.Count)
      {
        foreach (string itemIndex in _projectInformation.IndexList)
        {
          indexListBuilder.Append(itemIndex);
          indexListBuilder.Append(",");
        }
        indexListBuilder.Remove(indexListBuilder.Length - 1, 1);
      }

      // These start values let the first image set all four limits. With no images they stay at
      // int.MinValue and int.MaxValue, so allSameSized is false.
      int maxWidth = int.MinValue;
      int maxHeight = int.MinValue;
      int minWidth = int.MaxValue;
      int minHeight = int.MaxValue;
      foreach (ThumbDibImage image in _images)
      {
        ImageFileData ifData = image.ImageFileData;
        maxWidth = Math.Max(maxWidth, ifData.SrcImageSize.Width);
        maxHeight = Math.Max(maxHeight, ifData.SrcImageSize.Height);
        minWidth = Math.Min(minWidth, ifData.SrcImageSize.Width);
        minHeight = Math.Min(minHeight, ifData.SrcImageSize.Height);
      }

      // The range uses ImageFileData.SrcImageSize, but the per-image Size elements written later
      // use image.Width and image.Height.
      bool allSameSized = maxWidth == minWidth && maxHeight == minHeight;

      XmlTextWriter writer = null;
      // Only UnauthorizedAccessException is wrapped again, with the path and a localized message.
      // Any other failure to open the file is thrown unchanged.
      try
      {
        writer = new XmlTextWriter(strProjectFilePath, System.Text.Encoding.UTF8);
      }
      catch (UnauthorizedAccessException ex)
      {
        throw new Exception(strProjectFilePath + "\n"
          + MessageResource.UnauthorizedAccessError, ex);
      }
      writer.Formatting = Formatting.Indented;
      writer.WriteStartDocument();
      writer.WriteStartElement("Project");

      // プロジェクト情報の保存
      writer.WriteStartElement("ProjectInformation");
      writer.WriteElementString("ProjectName", strProjectName);
      // ファイルフォーマットバージョン
      string version = _projectInformation.Version;
      // A 1.0.0 project with images of different sizes is written as 1.1.0, so that the size
      // elements can be written. Any other version string is written as it is and gets no size
      // elements. This only changes the output, not the Version property.
      if (version == "1.0.0" && !allSameSized)
      {
        version = "1.1.0";
      }
      writer.WriteElementString("FormatVersion", version);
      // プロジェクトタイプ
      writer.WriteElementString("ProjectType", _projectInformation.ProjectType.ToString());
      // 画像枚数
      writer.WriteElementString("ImageNum", _images.Count.ToString());
      // 位置校正値
      writer.WriteElementString("CalibrationX", _projectInformation.CalibrationX.ToString());
      writer.WriteElementString("CalibrationY", _projectInformation.CalibrationY.ToString());
      // アレンジタイプ、行列数
      writer.WriteElementString("ArrangementType", _projectInformation.ArrangementType);
      writer.WriteElementString("Row", _projectInformation.Row.ToString());
      writer.WriteElementString("Col", _projectInformation.Col.ToString());
      // インデックスリスト
      writer.WriteElementString("IndexList", indexListBuilder.ToString());
      // Scale - Start
      writer.WriteStartElement("ScaleAppearance");
      // Visible is "1" when the visibility flag passed to the constructor is true, and "0"
      // otherwise.
      writer.WriteAttributeString("Visible", !_bVisibleScale ? "0" : "1");
      writer.WriteElementString("ScaleLength", _scaleAppear.ScaleLength.ToString());
      WriteColorElement(writer, "ScaleColor", _scaleAppear.ScaleColor);
      WriteColorElement(writer, "ScaleFontColor", _scaleAppear.ScaleFontColor);
      writer.WriteElementString("ScalePositionIndexX", _scaleAppear.ScalePositionIndexX.ToString());
      writer.WriteElementString("ScalePositionIndexY", _scaleAppear.ScalePositionIndexY.ToString());
      writer.WriteElementString("ScaleUnit", _scaleAppear.ScaleUnit);
      WriteFontElement(writer, "ScaleFont", _scaleAppear.ScaleFont);
      writer.WriteElementString("ScaleWidth", _scaleAppear.ScaleWidth.ToString());
      writer.WriteElementString("ScaleTypeIndex", _scaleAppear.ScaleTypeIndex.ToString());
      WritePointElement(writer, "ScaleOffset", _scaleAppear.ScaleOffset);
      WritePointElement(writer, "ScaleTextOffset", _scaleAppear.ScaleTextOffset);
      writer.WriteElementString("ScaleSubLine", _scaleAppear.ScaleSubLine.ToString());
      writer.WriteEndElement();
      // Scale - End

      if (version == "1.1.0")
      {
        // Written for any 1.1.0 output, even when all sizes are equal. With no images, the values
        // are int.MinValue and int.MaxValue.
        writer.WriteStartElement("MaxImageSize");
        writer.WriteAttributeString("W", maxWidth.ToString());
        writer.WriteAttributeString("H", maxHeight.ToString());
        writer.WriteEndElement();
        writer.WriteStartElement("MinImageSize");
        writer.WriteAttributeString("W", minWidth.ToString());
        writer.WriteAttributeString("H", minHeight.ToString());
        writer.WriteEndElement();
      }

      var clipping = this._projectInformation.Clipping;
      // Clipping is a nullable Rectangle, and the element is left out when it is not set.
      if (clipping != null)
      {
        var rc = clipping.Value;
        writer.WriteStartElement("Clipping");
        writer.WriteAttributeString("X", rc.X.ToString());
        writer.WriteAttributeString("Y", rc.Y.ToString());
        writer.WriteAttributeString("W", rc.Width.ToString());
        writer.WriteAttributeString("H", rc.Height.ToString());
        writer.WriteEndElement();
      }

      // Closes ProjectInformation, so ImageLists is written next to it, directly under Project.
      writer.WriteEndElement();

      // Set inside the worker lambda when the user cancels, and read after the writer is closed.
      bool bCanceled = false;
      if (!bProjectFileOnly)
      {
        // Unmodified images keep their names and their files are copied. Modified images are named
        // and saved as .bmp.
        if (!_projectInformation.ModifiedImage)
        {
          writer.WriteStartElement("ImageLists");
          for (int i = 0; i < _images.Count; ++i)
          {
            ThumbDibImage image = _images[i];
            string sImageFile = GetSrcFilePath(image);
            int len = sImageFile.Length;
            // Keeps only the file name, because images are stored in the project folder. With no
            // path separator, fl is -1 and the whole path is kept.
            int fl = sImageFile.LastIndexOfAny(new[] { '\\', '/' }, len - 1);
            string strFileName = sImageFile.Substring(fl + 1, sImageFile.Length - fl - 1);

            writer.WriteStartElement("Image");
            writer.WriteElementString("FilePath", strFileName);
            writer.WriteElementString("OffsetX", image.Offset.X.ToString());
            writer.WriteElementString("OffsetY", image.Offset.Y.ToString());
            // A per-image Size element is written only when the version is 1.1.0 and the image
            // sizes differ.
            if (version == "1.1.0" && !allSameSized)
            {
              writer.WriteStartElement("Size");
              writer.WriteAttributeString("W", image.Width.ToString());
              writer.WriteAttributeString("H", image.Height.ToString());
              writer.WriteEndElement();
            }
            writer.WriteEndElement();
          }
          writer.WriteEndElement();

          //画像保存
          BackgroundWorkerET bgw = new BackgroundWorkerET();
          bgw.ProgressDialogMessageText = "Save project datas";
          using (var _ = bgw)
          {
            bgw.DoWork(
            args =>
            {
              for (int i = 0; i < _images.Count; ++i)
              {
                // Progress is i / (Count - 1) times 100, so 5 images report 0, 25, 50, 75 and 100.
                // Progress is reported before the cancel check.
                bgw.ReportProgress((int)(((float)i / (float)(_images.Count - 1)) * 100f));
                if (bgw.Canceled)
                {
                  bCanceled = true;
                  break;
                }
                ThumbDibImage image = _images[i];
                string sImageFile = GetSrcFilePath(image);
                int len = sImageFile.Length;
                int fl = sImageFile.LastIndexOfAny(new[] { '\\', '/' }, len - 1);
                string strFileName = sImageFile.Substring(fl + 1, sImageFile.Length - fl - 1);
                // An existing file with the same name is overwritten. Two sources with the same
                // file name in different folders therefore end up as one file.
                System.IO.File.Copy(sImageFile, strProjectFolderPath + "\\" + strFileName, true);
              }
            }, null, true);
          }
        }
        else // 変換されたファイルをProjectファイルの隣に保存
        {
          writer.WriteStartElement("ImageLists");
          for (int i = 0; i < _images.Count; ++i)
          {
            ThumbDibImage image = _images[i];
            string sImageFile = GetSrcFilePath(image);
            int len = sImageFile.Length;
            int fl = sImageFile.LastIndexOfAny(new[] { '\\', '/' }, len - 1);
            string strFileName = sImageFile.Substring(fl + 1, sImageFile.Length - fl - 1);
            // Swaps the extension for bmp, so img.tif becomes img.bmp. With no dot, dot is -1 and
            // the name becomes just "bmp".
            int dot = strFileName.LastIndexOf('.');
            strFileName = strFileName.Substring(0, dot + 1) + "bmp";

            writer.WriteStartElement("Image");
            writer.WriteElementString("FilePath", strFileName);
            writer.WriteElementString("OffsetX", image.Offset.X.ToString());
            writer.WriteElementString("OffsetY", image.Offset.Y.ToString());
            if (version == "1.1.0" && !allSameSized)
            {
              writer.WriteStartElement("Size");
              writer.WriteAttributeString("W", image.Width.ToString());
              writer.WriteAttributeString("H", image.Height.ToString());
              writer.WriteEndElement();
            }
            writer.WriteEndElement();
          }
          writer.WriteEndElement();

          BackgroundWorkerET bgw = new BackgroundWorkerET();
          bgw.ProgressDialogMessageText = "Save project datas";
          using (var _ = bgw)
          {
            bgw.DoWork(
            args =>
            {
              for (int i = 0; i < _images.Count; ++i)
              {
                bgw.ReportProgress((int)(((float)i / (float)(_images.Count - 1)) * 100f));
                if (bgw.Canceled)
                {
                  bCanceled = true;
                  break;
                }
                ThumbDibImage image = _images[i];
                // GetImageData hands out pixel data that must go back through ReleaseImageData.
                // The finally block returns it even when saving throws.
                IntPtr imageData = image.GetImageData();
                try
                {
                  string strImageFile = GetSrcFilePath(image);
                  int len = strImageFile.Length;
                  int fl = strImageFile.LastIndexOfAny(new[] { '\\', '/' }, len - 1);
                  string strFileName = strImageFile.Substring(fl + 1, strImageFile.Length - fl - 1);
                  int dot = strFileName.LastIndexOf('.');
                  strFileName = strFileName.Substring(0, dot + 1) + "bmp";

                  // The file name is built the same way as in the XML list above, so each entry
                  // points to the .bmp written here.
                  JaldanixCommon.JaldanixSaveImageDataToBmp(imageData, strProjectFolderPath + "\\" + strFileName);
                }
                finally
                {
                  image.ReleaseImageData(imageData);
                }
              }
            }, null, true);
          }
        }
      }
      else
      {
        // An XML-only save writes the original file names without the bmp rename, even when
        // ModifiedImage is set, and writes no image files.
        writer.WriteStartElement("ImageLists");
        for (int i = 0; i < _images.Count; ++i)
        {
          ThumbDibImage image = _images[i];
          string sImageFile = GetSrcFilePath(image);
          int len = sImageFile.Length;
          int fl = sImageFile.LastIndexOfAny(new[] { '\\', '/' }, len - 1);
          string strFileName = sImageFile.Substring(fl + 1, sImageFile.Length - fl - 1);
          writer.WriteStartElement("Image");
          writer.WriteElementString("FilePath", strFileName);
          writer.WriteElementString("OffsetX", image.Offset.X.ToString());
          writer.WriteElementString("OffsetY", image.Offset.Y.ToString());
          if (version == "1.1.0" && !allSameSized)
          {
            writer.WriteStartElement("Size");
            writer.WriteAttributeString("W", image.Width.ToString());
            writer.WriteAttributeString("H", image.Height.ToString());
            writer.WriteEndElement();
          }
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }

      // The modified flags are cleared only after the file is closed successfully. Any exception
      // earlier leaves them set, and a cancelled image save leaves them set too.
      writer.WriteEndElement();
      writer.WriteEndDocument();
      writer.Close();

      if (!bCanceled)
      {
        _projectInformation.ModifiedImage = false;
        _projectInformation.ModifiedLocation = false;
      }
    }

    /// <summary>
    /// Writes R, G and B as decimal attributes. Alpha is not stored.
    /// </summary>
    private void WriteColorElement(XmlTextWriter writer, string elmName, Color color)
    {
      writer.WriteStartElement(elmName);
      writer.WriteAttributeString("R", color.R.ToString());
      writer.WriteAttributeString("G", color.G.ToString());
      writer.WriteAttributeString("B", color.B.ToString());
      writer.WriteEndElement();
    }

    /// <summary>
    /// Stores only the font name and size, with the size formatted in the current culture. Style
    /// and unit are not written.
    /// </summary>
    private void WriteFontElement(XmlTextWriter writer, string elmName, Font font)
    {
      writer.WriteStartElement(elmName);
      writer.WriteAttributeString("Name", font.Name);
      writer.WriteAttributeString("Size", font.Size.ToString());
      writer.WriteEndElement();
    }

    private void WritePointElement(XmlTextWriter writer, string elmName, Point pt)
    {
      writer.WriteStartElement(elmName);
      writer.WriteAttributeString("X", pt.X.ToString());
      writer.WriteAttributeString("Y", pt.Y.ToString());
      writer.WriteEndElement();
    }

    /// <summary>
    /// Every image-list branch gets its file path from here, resolved by ImageFileIOUtil with the
    /// writer's file type.
    /// </summary>
    private string GetSrcFilePath(ThumbDibImage image)
    {
      return ImageFileIOUtil.GetSourceFilePath(image.SourceFilePath, _fileType);
    }
  }
}
