/*
 * Restores previously captured scan data into the map view, and handles the form's live, stage,
 * panel-layout and shutdown events. Restoring starts in ultraButtonRestoreScanData_Click, which
 * loads the auto-scan state into importAutoScanState, selects the saved calibration, rebuilds the
 * position list and checks disk space before calling OpenProject. OpenProject sets
 * _strProjectFolderPath and runs AsyncLoadProjectFile through a BackgroundWorkerET. That worker
 * first adds invisible placeholder thumbnails at their map positions, then copies each saved
 * thumbnail into the temp capture folder and swaps it in. Because the worker reads
 * importAutoScanState, ResizeScale, scanManager and _strProjectFolderPath, those must be set
 * before OpenProject runs; the worker also sets captureFileNameCreator.Prefix and
 * capturedCalibration.
 */
using System;
using System.Windows.Forms;
using MiraTo.Imaging;
using MiraTo.Camera;
using System.Drawing;
using eTiling.Microscope;
using eTiling.Logging;
using Win32API;
using System.Collections.Generic;
using System.Collections;
using eTiling.Stage.OperationDevice;
using System.IO;
using eTiling;
using eTiling.ProjectFile;
using eTiling.Imaging;
using eTiling.CaptureFileNames;
using System.Linq;
using System.Xml;

namespace eTiling.Stage
{
	public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow
	{
		#region メソッド

		/// <summary>
		/// プロジェクト情報をもとにMapViewPanelを作成
		/// </summary>
		/// <param name="strProjectFilePath"></param>
		/// <param name="imagePosList"></param>
		/// <param name="imageSizeList"></param>
		/// <param name="imageFileList"></param>
		private void LoadImagePositionList(string strProjectFilePath, ArrayList imagePosList, List<Size> imageSizeList, ArrayList imageFileList, string strExtension)
		{
			// Streams the XML once, keeping FilePath, OffsetX, OffsetY, SizeW and SizeH in locals
			// until an Image end tag, which appends one entry to each of the three lists; the
			// values are not reset between images, so an Image element lacking a field reuses the
			// previous image's value.
			XmlTextReader reader = new XmlTextReader(strProjectFilePath);
			// A null resolver keeps the reader from resolving external resources named in the
			// project XML.
			reader.XmlResolver = null;
			string strImageFilePath = string.Empty;
			string strDirectory = System.IO.Path.GetDirectoryName(strProjectFilePath);

			int iOffsetX = 0;
			int iOffsetY = 0;

			Size sz = new Size();

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (!reader.LocalName.Equals("Image"))
					{
						if (reader.LocalName.Equals("FilePath"))
						{
							strImageFilePath = reader.ReadString();
						}
						else if (reader.LocalName.Equals("OffsetX"))
						{
							 // Convert.ToInt32 throws on non-numeric text, and nothing here
							 // catches it, so the exception reaches the caller.
							 iOffsetX = System.Convert.ToInt32(reader.ReadString()); 
						}
						else if (reader.LocalName.Equals("OffsetY"))
						{
							 iOffsetY = System.Convert.ToInt32(reader.ReadString()); 
						}
						else if (reader.LocalName.Equals("SizeW"))
						{
							 sz.Width = System.Convert.ToInt32(reader.ReadString()); 
						}
						else if (reader.LocalName.Equals("SizeH"))
						{
							 sz.Height = System.Convert.ToInt32(reader.ReadString()); 
						}
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement)
				{
					if (reader.LocalName.Equals("Image"))
					{
						// 読み込んだXMLには拡張子情報が入っていないので、付加する
						string path = string.Empty;
						// The stored extension is replaced by strExtension, e.g. "tile01.png" with
						// "jpg" becomes "tile01.jpg"; the stored path must then contain a dot, or
						// Substring throws on the -1 position.
						if (strExtension != string.Empty)
						{
							int extensionPosition = strImageFilePath.LastIndexOf(".");
							string temp = strImageFilePath.Substring(0, extensionPosition);
							temp = temp + "." + strExtension; // ここで拡張子を付与する

							// A path with no backslash counts as relative and is joined to the
							// project file's folder, e.g. "tile01.jpg" next to "dir\scan.prj"
							// becomes "dir\tile01.jpg".
							if (strImageFilePath.IndexOf('\\') == -1)
							{
								path = strDirectory + "\\" + temp;
							}
							else
							{
								path = temp;
							}
						}
						else
						{
							if (strImageFilePath.IndexOf('\\') == -1)
							{
								path = strDirectory + "\\" + strImageFilePath;
							}
							else
							{
								path = strImageFilePath;
							}
						}


						// Images whose file is missing are skipped silently; the three lists are
						// appended together so their indices stay aligned.
						if (File.Exists(path))
						{
							imagePosList.Add(new Point(iOffsetX, iOffsetY));
							imageFileList.Add(path);
							imageSizeList.Add(sz);
						}
					}
				}
			}
			reader.Close();
		}

		#region UIイベントハンドラ
        /// <summary>
        /// DESCRIPTION: チェックボックス処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkUseXYOnly_CheckedChanged(object sender, EventArgs e)
        {
            // D2-only is available only while the XY-only option is off.
            chkD2Only.Enabled = !checkUseXYOnly.Checked;
        }

        /// <summary>
		/// DESCRIPTION: プレビュー時、背景取り込みイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ultraButtonSaveBackImage_Click(object sender, EventArgs e)
		{
			// Live view is stopped so the source image does not change during background setup;
			// the finally restarts live even if Setup throws.
			StopLive();
			try
			{
				BackgroundImageUtil.Setup( _liveImage.SrcImage, _vcamHelper, commonProps, this, false);
			}
			finally
			{
				StartLive();
			}
		}
		
		/// <summary>
		/// [取込み]ボタンのイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ultraButtonRestoreScanData_Click( object sender, EventArgs e )
		{
            // プロジェクトファイル選択ダイアログ表示
			string projectFilePath = null;
			// The using block disposes the dialog; a cancelled dialog leaves projectFilePath null
			// and the handler returns.
			using( OpenFileDialog ofd = FileDialogFactory.OpenProject )
			{
				if( ofd.ShowDialog() == DialogResult.OK )
				{
					projectFilePath = ofd.FileName;
				}
			}
			if( projectFilePath == null )
			{
				return;
			}

            bool bNotfoundRestoreData = true;
            FileInfo projectFileInfo = new FileInfo(projectFilePath);
			string dirName = projectFileInfo.Directory.FullName;
			string fileName = projectFileInfo.Name;
			string projectName = fileName;
			// The project name is cut at the first dot, so "scan.v2.prj" gives "scan".
			int extPos = fileName.IndexOf( "." );
			if( 0 <= extPos )
			{
				projectName = fileName.Substring( 0, extPos );
			}

			// 自動スキャンファイル存在チェック
			string autoScanFileName = Path.Combine( dirName, FormStageMain.AutoScanFileName );
			// Without the auto-scan file nothing is restored and the not-found message at the end
			// is shown.
			if( File.Exists( autoScanFileName ) )
			{
                // Stored in a field because AsyncLoadProjectFile later reads CaptureImageSize and
                // positions from it.
                importAutoScanState = new AutoScanState();
				try
				{
					importAutoScanState.Load( autoScanFileName );
                    // Copies the saved index digit setting so capture file names are built the
                    // same way as in the saved scan.
                    captureFileNameCreator.IndexDigit = importAutoScanState.CaptureIndexDigit;
				}
				catch
				{
					// [取込み]ボタンからは無視して、[プロジェクトを開く]で開けるようにする
                    ETMessageBox.Show(Resources.MessageResource.NotFoundRestoreData, TilingConfig.ApplicationTitle,
						MessageBoxButtons.OK, MessageBoxIcon.Error );
                    // The error is already shown here, so the handler returns without reaching the
                    // final not-found message.
                    return;
				}

                // 座標系マネージャを構築する。
                StageCalibrationManager calibManager = new StageCalibrationManager(Path.Combine(dirName, "CalibrationLists.xml"));
                calibManager.Load(Path.Combine(dirName, "StageCalibrationLists.xml"));
                calibManager.SelectCoordinates(importAutoScanState.CoordinatesName);
                calibManager.SelectCalibration(importAutoScanState.CalibrationName);
                this.calibManager.Select(calibManager.CurrentCoordinates, calibManager.CurrentCalibrationItem, projectName);
                //他コントロールからのイベントを抑止したいだけで処理を変えたい訳ではないので、イベント設定から抑止する。
                comboCoordinates.SelectedIndexChanged -= comboCoordinates_SelectedIndexChanged;
                cmbCalibration.SelectedIndexChanged -= cmbCalibration_SelectedIndexChanged;
                try
                {
                    UpdateCoordinatesCombo();
                    UpdateCalibrationCombo();
                }
                finally
                {
                    comboCoordinates.SelectedIndexChanged += comboCoordinates_SelectedIndexChanged;
                    cmbCalibration.SelectedIndexChanged += cmbCalibration_SelectedIndexChanged;
                }

				// スキャン時のPosition ListをMapViewPanelに構築する。
				// 同時にサムネイルファイルも読み込む
				string positionListFileName = Path.Combine( dirName, FormStageMain.PositionListNameForRestore );
				// If the position list file is missing, the not-found flag stays set and the error
				// is shown at the end.
				if( File.Exists( positionListFileName ) )
				{
					// Existing map images are removed only when LoadScanningManager returns true.
					if( LoadScanningManager( positionListFileName ) )
					{
						mapViewPanel.RemoveMapImageAll();
					}

					// サムネイルファイルを読み込む
					DirectoryInfo thumbFolderForRestore =
						new DirectoryInfo( Path.Combine( dirName, FormStageMain.ThumbnailFolderNameForRestore ) );
					if( thumbFolderForRestore.Exists )
					{
						// Sums only files whose names yield a thumbnail image number of zero or
						// more, the same files the loader later copies into the temp capture
						// folder.
						long totalSizeOfFilesToRestore = thumbFolderForRestore.GetFiles()
							.Where(f => CaptureFileNameCreator.GetImageNumberFromFileName(f.FullName, TempThumbImageFilePrefix) >= 0)
							.Sum(f => f.Length);
						try
						{
							DiskFreeSpaceChecker.Check( _strTempCaptureFolderPath, totalSizeOfFilesToRestore );
						}
                        catch (DiskFreeSpaceException ex)
						{
                            ETMessageBox.Show(this, ex.Message, Resources.MessageResource.Error,
								MessageBoxButtons.OK, MessageBoxIcon.Error );
							// On too little disk space the handler returns before any data is
							// loaded.
							return;
						}

						// The image grid is hidden before the loaded images are placed.
						mapViewPanel.VisibleImageGrid = false;

						// プロジェクトを開く処理に合流
						OpenProject( projectFilePath ); // ここで全部やる。
                        // The flag is cleared once OpenProject returns, whatever its outcome,
                        // because OpenProject shows its own error on failure.
                        bNotfoundRestoreData = false;

						// 一覧とボタンを[読込み]と同じく更新する
						SetPositionListColumnHeader();
						UpdatePositionList();
						SetLayoutDefault();
					}
				}
			}
            if (bNotfoundRestoreData == true)
			{
                //リストア関係のファイルが見つからなかったら、エラーダイアログを出して終了する
                ETMessageBox.Show(Resources.MessageResource.NotFoundRestoreData, TilingConfig.ApplicationTitle,
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// プロジェクトファイル(.prj)を開き、キャプチャしたデータをMapView上に配置する。
		/// インポートモード時には、プロジェクトファイルを開く≒データの取込み処理であるため、
		/// ファイルが存在しなかった場合にはエラー。
		/// </summary>
		/// <param name="strProjectFilePath">プロジェクトファイルパス</param>
		private void OpenProject( string strProjectFilePath )
		{
			// プロジェクトファイル読込みクラス構築
			ProjectFileReader projReader = new ProjectFileReader();
			// Set before the worker starts because AsyncLoadProjectFile looks for the thumbnail
			// restore folder under this path.
			_strProjectFolderPath = new FileInfo( strProjectFilePath ).DirectoryName;
			
			using( BackgroundWorkerET bw = new BackgroundWorkerET() )
			{
				bw.ProgressDialogMessageText = "Loading files";

				var args = new AsyncLoadProjectFileArgs
				{
					ProjectFilePath = strProjectFilePath,
					BackgroundWorker = bw
				};
				// Runs AsyncLoadProjectFile with the path and the worker itself, so the loader can
				// report progress, check cancellation and invoke onto the UI thread.
				bw.DoWork( AsyncLoadProjectFile, args, true, false, true, false );

				// Only a failed result logs the exception and shows a message; a cancelled load,
				// e.g. missing thumbnails or an unsupported format, ends silently.
				if( bw.Result == BackgroundWorkerResults.Failuer )
				{
                    if (bw.Error != null)
						TraceLog.WriteExceptionInfo( bw.Error );
                    ETMessageBox.Show( string.Format("{0}\n{1}", Resources.MessageResource.LoadImageFileFailed, strProjectFilePath),
							Resources.MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				}
				// Any result other than success resets the project folder and the file-name
				// prefix, which the worker set while loading.
				if ( bw.Result != BackgroundWorkerResults.Succeed )
				{
					_strProjectFolderPath = null;
					captureFileNameCreator.Prefix = null;
					return;
				}
			}

			// The capture count is taken from the map view, so it matches the number of images
			// actually added.
			_iCaptureCount = mapViewPanel.Count;

			ScanDataCompleted();
		}

		/// <summary>
		/// 別スレッドで動作して、プロジェクトファイルを開く処理。
		/// 
		/// プロジェクトファイルを開く処理は刻なのだが、おおまかに二つのフェーズに分かれる。
		/// ファイル名の取得とサイズ情報の取得(ここまではあっという間)
		/// それから、サムネイルファイルからの取得である。(待ち時間が長い処理はこちら)
		/// 一枚一枚がOKだったら、Panelに表示し処理を続ける。
		/// 最後の一枚がOKだったら、結果としてOKを送る。
		/// </summary>
		/// <param name="args"></param>
		private void AsyncLoadProjectFile( object args )
		{
			// Unpacks the arguments built by OpenProject.
			var specificArgs = (AsyncLoadProjectFileArgs)args;
			string strProjectFilePath = specificArgs.ProjectFilePath;
			BackgroundWorkerET bw = specificArgs.BackgroundWorker;
            
			TimeMeasurer.WriteComment("Preview=" + bw.PreviewOn);

			// プロジェクトファイル読込みクラス構築
			ProjectFileReader projReader = new ProjectFileReader();
			ProjectImageDataList ImageDataList = new ProjectImageDataList();
			try
			{
				// A project file that cannot be opened marks the worker failed before the map is
				// touched.
				projReader.Open( strProjectFilePath, null, false, ImageDataList );
			}
			catch( Exception ex )
			{
				bw.Failed( ex );
				return;
			}

			// 画像枚数を 0 クリア
			bw.Invoke((MethodInvoker)(() =>
			{
				_iCaptureCount = 0;
				mapViewPanel.Roi = System.Drawing.Rectangle.Empty;
				mapViewPanel.RemoveMapImageAll();
				mapViewPanel.ClearGrids();
				mapViewPanel.UpdateFrame();
			}));

			int imageCount = ImageDataList.Count;
			var info = projReader.ProjectInformation;
			captureFileNameCreator.Prefix = projReader.ProjectInformation.ProjectName;

            this.capturedCalibration = projReader.ProjectInformation.CalibrationX;
			// 最初の画像ファイルの画像サイズから縮尺を求める
			ProjectImageData pid = (ProjectImageData)ImageDataList[0];

			// 先に拡張子を見て対応しているかチェックする
			string filePath = pid.File;
			// Only the first image's extension is checked, compared in lower case; bmp, jpg, jpeg,
			// tif and tiff are accepted, and anything else cancels the load.
			string filePathExtension = Path.GetExtension(filePath).ToLower();
			IntPtr dibHandle = IntPtr.Zero;
			IntPtr imgData = IntPtr.Zero;
			try
			{
				if (filePathExtension == ".bmp" || filePathExtension == ".jpg" || filePathExtension == ".jpeg" || filePathExtension == ".tif" || filePathExtension == ".tiff")
				{
					dibHandle = TilingUtility.LoadBitmapHandle(filePath);
					if (dibHandle == IntPtr.Zero)
					{
						return;
					}
					imgData = TilingUtility.JaldanixDibToImageData(dibHandle);
				}
				else
				{
					// 未対応の形式ならすぐに終わる
					bw.Cancel();
					return;
				}

				// 最初に読み込んだ画像。
				DibProperty prop = new DibProperty(dibHandle);
				int width = prop.Width;
				int height = prop.Height;

				// A project entry without a positive size takes the pixel size of the first
				// image's bitmap.
				if (pid.Width <= 0 || pid.Height <= 0)
				{
					pid.Width = width;
					pid.Height = height;
				}

				// An empty capture size falls back to the first image's size, and the thumbnail
				// scale is derived from its width, e.g. 2048 pixels gives 320 / 2048 = 0.15625.
				if (importAutoScanState.CaptureImageSize.IsEmpty)
				{
					importAutoScanState.CaptureImageSize = new Size(width, height);
				}
				ResizeScale = CalcThumbnailResizeScale(importAutoScanState.CaptureImageSize.Width);
			}
			finally
			{
				// Both native buffers are freed here on every exit from the block above, including
				// the early returns.
				JaldanixCommon.JaldanixFreeImageDataHeader(imgData); // ImgDataの解除
				JaldanixCommon.JaldanixFreeDIB(dibHandle); //　dindowsで確保したメモリであるdibHandleの解除	
			}

			// 3D出力データのファイル名を作る。
			int extensionPosition = filePath.LastIndexOf(".");
			// A .tdv file beside the first image, e.g. "img0.bmp" to "img0.tdv", switches on 3D
			// export, after which every image must have its own .tdv or the load is cancelled.
			string exportFile3DData = filePath.Substring(0, extensionPosition) + ".tdv";

			bExport3DData = System.IO.File.Exists(exportFile3DData);
			try
			{
				// 取り込んだ情報から、打ち直した後の座標情報を取得する。
				StagePositionList[] positions = scanManager.GetPositionsToScan( importAutoScanState.CaptureImageSize );
				// The first image's size is the fallback for any later entry without a positive
				// size.
				int imageWidth = ImageDataList[0].Width;
				int imageHeight = ImageDataList[0].Height;
				for( int i = 0; i < ImageDataList.Count; i++ )
				{
					ProjectImageData image = (ProjectImageData)ImageDataList[i];
					if (image.Width <= 0 || image.Height <= 0)
					{
						image.Width = imageWidth;
						image.Height = imageHeight;
					}

					Rectangle roi = new Rectangle( 0, 0, image.Width, image.Height );
					// Version 1.0.0 files hold only stage positions, so the top-left is rebuilt
					// through the calibration; later versions add BaseImageOffset to the stored
					// offset, e.g. offset (100, 50) with base (-20, -10) gives (80, 40).
					if( info.Version == "1.0.0" )
					{
						// 1.0.0は、ステージ座標のみなので、貼付け位置を再構成する。
						Point pt = importAutoScanState.GetPosition( i ); // 正規データからキャプチャ時の絶対座標を取得し、
						Point topLeftOffset = CalculateImageTopLeft( calibManager.StagePosToImagePos( pt ), new Size( image.Width, image.Height ) );
						roi.Location = topLeftOffset; // インプットイメージの絶対座標を引いたものがトップレフト座標
					}
					else
					{
						// 1.1.0以降はファイル内にオフセットを持ち、BaseImageからのオフセットを算出しているので、計算上は、初期画像の実座標を引くことで
						// 取りうる値が1.0.0同様プロジェクトファイルの吐き出しと表示側で計算が噛み合うので上記のようなことをする必要がない
						Point orgPt = new Point(image.OffsetX, image.OffsetY);
						orgPt.Offset(info.BaseImageOffset);
						roi.Location = orgPt;
					}

					// A dummy bitmap sized to the thumbnail bounds stands in, kept invisible until
					// the real thumbnail is swapped in below.
					Rectangle thumbBounds = CalculateThumbImageBounds( roi );
					FileMapDIBDummy newDib = new FileMapDIBDummy( thumbBounds.Width, thumbBounds.Height );
					ImageFileData imageFile = new ImageFileData( image.File, new Size( image.Width, image.Height ) );
					ThumbDibImage newImage = new ThumbDibImage( newDib, thumbBounds.Location, i, imageFile );
					newImage.Visible = false;
					
					StagePositionList pos = positions[i];

					MapImage newMapImage = new MapImage( newImage, pos, roi );

					mapViewPanel.AddMapImage( newMapImage, false, calibManager.SynthesizedCoordinates );
					
				}
				// After all placeholders are added, the UI thread refreshes the frame, then either
				// refits the zoom or, when scroll bars are shown, centres the view on the first
				// image.
				bw.Invoke((MethodInvoker)(() =>
				{
					mapViewPanel.UpdateFrame();
					if (buttonZoomFit.Checked)
					{
						UpdateMagnification();
					}
					else if (0 < ImageDataList.Count && (mapViewPanel.HorizontalScrollBarVisible || mapViewPanel.VerticalScrollBarVisible))
					{
						ThumbDibImage di = mapViewPanel[0];
						Rectangle irect = mapViewPanel.ImagePosToScreenPos(di.Offset, di.Size);
						mapViewPanel.ScrollToCenter(irect);
					}
				}));

				// Called between the fast placement phase and the slow thumbnail phase.
				bw.ChangeProgressFormEnabled( true, true );

				// テンポラリサムネイルフォルダからサムネイルイメージをコピー
				DirectoryInfo restoreFolder = new DirectoryInfo( Path.Combine( _strProjectFolderPath, FormStageMain.ThumbnailFolderNameForRestore ) );
				// Without the restore folder there are no thumbnails, so the load is cancelled.
				if( !restoreFolder.Exists )
				{
					bw.Cancel();
					return;
				}

				// 取り出したproject情報から、サムネイルデータを取り出す。
				FileInfo[] pngFiles = new FileInfo[ImageDataList.Count];
				FileInfo[] files = restoreFolder.GetFiles();

				// ファイル存在チェック
				if (files.Length < imageCount)
				{
					bw.Cancel();
					return;
				}

				// Each file goes into the slot given by the number in its name; numbers below zero
				// or beyond the image count are ignored, and when two files share a number the
				// later one in enumeration replaces the earlier.
				foreach (FileInfo file in files)
				{
					int n = CaptureFileNameCreator.GetImageNumberFromFileName(file.FullName, FormStageMain.TempThumbImageFilePrefix);
					if ((n >= 0)&&(n < pngFiles.Length))
					{
						pngFiles[n] = file;
					}
				}

				bool bFirst = false;
                int beforePreviewImageIndex = 0;
				// Second phase: each thumbnail is copied and swapped in, with cancellation checked
				// at the start of each pass.
				for( int ii = 0; ii < ImageDataList.Count; ++ii )
				{
					// キャンセル時は処理を抜ける
					if( bw.Canceled )
					{
						return;
					}
					// 3D出力情報が必要な場合、TDVファイルの有無を確認しなければならない。
					if (bExport3DData == true)
					{
						string imageFilePath = ImageDataList[ii].File;
						int imageExtensionPosition = imageFilePath.LastIndexOf(".");
						string in3DDataPath = imageFilePath.Substring(0, imageExtensionPosition) + ".tdv";

						if (!System.IO.File.Exists(in3DDataPath))
						{
							bw.Cancel();
							return;
						}
					}

					// A gap in the numbered thumbnails cancels the load.
					FileInfo pngfile = (FileInfo)pngFiles[ii];
					if (pngfile == null)
					{
						bw.Cancel();
						return;
					}
					// The thumbnail is copied into the temp capture folder, overwriting any file
					// of the same name, and the copy is the one opened below.
					string fileName = System.IO.Path.Combine( _strTempCaptureFolderPath, pngfile.Name );
					try
					{
						pngfile.CopyTo( fileName, true );
					}
					catch( Exception ex )
					{
						bw.Failed( ex );
						return;
					}

					FileMapDIB fmDib = new FileMapDIB( fileName );

					// Map index ii matches image ii because the map was cleared and images were
					// added in list order.
					ThumbDibImage dib = mapViewPanel[ii];
					dib.ReplaceFMDib( fmDib );
					dib.Visible = true;

					// bFirst records whether preview was on in the previous pass; while preview
					// stays on only the new tile is repainted, and when it turns back on every
					// tile since the last previewed one is repainted, e.g. last previewed 3 and on
					// again at 7 repaints tiles 4 to 7.
					bool previewOn = bw.PreviewOn;
					if (previewOn)
					{
						if (bFirst)
						{
							Rectangle bounds = mapViewPanel.ImagePosToScreenPos(dib.Offset, dib.Size);
							bw.Invoke((MethodInvoker)(() =>
							{
								mapViewPanel.Invalidate(bounds);
								mapViewPanel.Update();
							}));
						}
						else
						{
							bw.Invoke((MethodInvoker)(() =>
							{
								Cursor.Current = Cursors.WaitCursor;
								try
								{
									Rectangle rect = Rectangle.Empty;
                                    // Preview中断に対応。最後にキャプチャしたデータから差分で更新する。
                                    for (int i = beforePreviewImageIndex + 1; i <= ii; i++)
                                    {
                                        Rectangle r = mapViewPanel.ImagePosToScreenPos(mapViewPanel[i].Bounds);
										rect = Rectangle.Union(rect, r);
									}
									mapViewPanel.Invalidate(rect);
									mapViewPanel.Update();
								}
								finally
								{
									Cursor.Current = Cursors.Default;
								}
							}));
						} 
                        beforePreviewImageIndex = ii;
					}
					bFirst = previewOn;

					// Progress is a percentage of images done, e.g. the fifth of ten images
					// reports 50.
					float progressRate = (float)(ii + 1) / (float)ImageDataList.Count;
					bw.ReportProgress( (int)( progressRate * 100 ) );
				}
				// When preview is off at the end, the tiles after the last previewed one are
				// repainted once, e.g. last previewed 3 of 10 repaints tiles 4 to 9.
				if (!bFirst)
				{
					bw.Invoke((MethodInvoker)(() =>
					{
						Cursor.Current = Cursors.WaitCursor;
						try
						{
							Rectangle rect = Rectangle.Empty;
                            // Preview中断に対応。最後にキャプチャしたデータから差分で更新する。
                            for (int i = beforePreviewImageIndex + 1; i < imageCount; i++)
							{
                                Rectangle r = mapViewPanel.ImagePosToScreenPos(mapViewPanel[i].Bounds);
								rect = Rectangle.Union(rect, r);
							}
							mapViewPanel.Invalidate(rect);
							mapViewPanel.Update();
						}
						finally
						{
							Cursor.Current = Cursors.Default;
						}
					}));
				}
				// Success is reported only after every thumbnail has been swapped in.
				bw.Succeed();
			}
			finally
			{
				// Any other result, whether cancelled, failed or an early return, clears the map
				// on the UI thread.
				if( bw.Result != BackgroundWorkerResults.Succeed )
				{
					bw.Invoke((MethodInvoker)(() =>
					{
						mapViewPanel.Clear();
						mapViewPanel.UpdateFrame();
					}));
				}
			}
		}

		/// <summary>
		/// CheckBox(Microscope操作画面表示)CheckedChangedイベントハンドラ
		///		Microscope操作画面の表示／非表示を行う
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkMicroscopeControl_CheckedChanged( object sender, EventArgs e )
		{
			// Shows or hides the microscope control form to match the check box.
			if( chkMicroscopeControl.Checked )
			{
				MicroscopeManager.ShowControlForm();
			}
			else
			{
				MicroscopeManager.HideControlForm();
			}
		}

		/// <summary>
		/// CheckBox(デモモード)CheckedChangedイベントハンドラ
		///		デモモード用設定：Trueの場合は実機を使用しない
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkDemoMode_CheckedChanged(object sender, EventArgs e)
		{
			if( checkDemoMode.Checked )
			{
				// Checked selects the CrawlerRelease demo mode; unchecked returns to no demo mode.
				commonProps.StageProp.DemoMode = DemoModes.CrawlerRelease;
			}
			else
			{
				commonProps.StageProp.DemoMode = DemoModes.None;
			}
		}

		/// <summary>
		/// DESCRIPTION: 開始メニューへ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ultraButtonStartMenu_Click(object sender, EventArgs e)
		{
            // Confirmation is asked only when images exist; cancelling leaves the map and the form
            // as they are.
            if (mapViewPanel.Count != 0)
			{
                DialogResult ret = ETMessageBox.Show(this, Resources.MessageResource.ClearAllImages, Resources.MessageResource.ClearCaption,
					 MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation );
				if( ret != DialogResult.OK )
				{
					return;
				}
				// 開始メニューへ戻るとき、マップ上のすべての画像を破棄する
                mapViewPanel.RemoveMapImageAll();
                _iCaptureCount = 0;
			}
			// The camera and microscope control are shut down before the start menu is shown and
			// this form is hidden.
			CameraQuit();
			MicroscopeManager.TerminateControl();
			_formStartMenu.ShowForm();
			this.Hide();
        }

		/// <summary>
		/// チェックボックス変更イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkLockScanDataPosition_CheckedChanged(object sender, EventArgs e)
		{
			SetMapViewPanelMouseMoveEnabled();
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			// Raises ExitRequest only when something is subscribed.
			if (ExitRequest != null)
				ExitRequest(this, EventArgs.Empty);
		}

		/// <summary>
		/// ステージパネルドラッグ時、ステージ移動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void stagePanel_MouseDown( object sender, MouseEventArgs e )
		{

			try
			{
				// 原点追加モードの場合と
				if( _bAddCoordinatesMode && _formAdd != null )
				{
					int status = _formAdd.AddModeStatus;
					string message = string.Empty;

					if( status == 1 )
					{
						message = "Step 1";
					}
					else if( status == 2 )
					{
						message = "Step 2";
					}
					else if( status == 3 )
					{
						message = "Step 3";
					}
					DialogResult buttonPress = ETMessageBox.Show(Resources.MessageResource.ConfirmPoint, message,
						 MessageBoxButtons.YesNo, MessageBoxIcon.Question );
					if( buttonPress == DialogResult.Yes )
					{
						_formAdd.NextStatus();
					}
				}
				else
				{
					// Click-to-move needs a selected coordinate system and a one-shot image to
					// measure the centre from.
					if( 0 <= comboCoordinates.SelectedIndex && _oneShotImage != null )
					{
						// D2解析後に取得したStageCtrlerで、位置を取りに行くとタイムアウトとなる。
						// ※D2解析後に所要時間が数分となるので、移動指示後10s経過しても位置が取れなくなる。
						// D2解析待ちができるようにTimerを一時停止する。
						_timerStagePos.Stop();
                        if (stageOperationDevice != null)
                        {
                            stageOperationDevice.Enable = false;
                        }
						
						try
						{
							// Converts the click into image pixels by removing the draw origin and
							// the rounded scroll offset, both divided by DrawScale.
							int x = (int)( ( e.X - stagePanel.DrawLeft ) / stagePanel.DrawScale - stagePanel.RoundOffScrollUnit( stagePanel.AutoScrollPosition.X ) / stagePanel.DrawScale );
							int y= (int)((e.Y - stagePanel.DrawTop) / stagePanel.DrawScale - stagePanel.RoundOffScrollUnit(stagePanel.AutoScrollPosition.Y) / stagePanel.DrawScale);

							int centerOffsetX = (int)(_oneShotImage.ImageWidth / 2.0);
							int centerOffsetY = (int)(_oneShotImage.ImageHeight / 2.0);

							// The move is the centre minus the click, e.g. a 640-pixel-wide image
							// clicked at x = 420 gives -(420 - 320) = -100.
							int relativePosX = -(x - centerOffsetX);
							int relativePosY = -(y - centerOffsetY);

							// Pixels become pulses by the calibration ratio, truncating toward
							// zero, e.g. -100 at 2.0 pixels per pulse gives -50; a Y ratio of 0
							// yields 0 pulses.
							int relativePulseX = (int)(relativePosX / (double)calibManager.PixelXPerPulseX);
							int relativePulseY = calibManager.PixelYPerPulseY == 0
								? 0
								: (int)(relativePosY / (double)calibManager.PixelYPerPulseY);

							#region ハードサイン
							// Sends a relative move, then polls, sleeping WaitForWatchStage
							// between checks, until the stage reports it is no longer running; the
							// handler blocks the UI thread meanwhile.
							_activeStageCtrler.SendMoveREL(relativePulseX, relativePulseY, 0);
							do
							{
								System.Threading.Thread.Sleep(commonProps.StageProp.WaitForWatchStage);
							} while (_activeStageCtrler.SendIsStageRunning() != 0);
							#endregion
						}
						finally
						{
							// ステージステータス情報取得を続ける
							_timerStagePos.Start();
                            // The finally restarts stage polling and the operation device even if
                            // the move throws; the exception itself is logged by the outer catch.
                            if (stageOperationDevice != null)
                            {
                                stageOperationDevice.Enable = true;
                            }
						}
					}
				}
			}
			catch( Exception ex )
			{
				TraceLog.WriteExceptionInfo( ex );
			}
		}

		/// <summary>
		/// マグニフィケーション更新
		/// </summary>
		private void UpdateMagnification()
		{
			// Recalculates the map zoom; UpdateMagnification is called with null, null and false.
			mapZoomController.UpdateMagnification(null, null, false);
		}

		/// <summary>
		/// 取り込んだサムネイルの画像を再計算する[予定]
		/// </summary>
		/// <param name="width"></param>
		/// <returns></returns>
		private static double CalcThumbnailResizeScale(int width)
		{
			double resizeScale;
			// Widths above 1024 scale to a 320-pixel-wide thumbnail, e.g. 1600 gives 0.2; narrower
			// images use the fixed scale.
			if (1024 < width)
			{
				resizeScale = 320.0 / width; 
			}
			else
			{
				resizeScale = ThumbImageResizeScale; // 0.3125
			}

			return resizeScale;
		}

		/// <summary>
		/// サムネイル画像のサイズを算出する
		/// </summary>
		/// <param name="srcImageSize"></param>
		/// <returns></returns>
		private Size CalculateThumbImageSize(Size srcImageSize)
		{
			// Rounds up, e.g. 1001 at 0.3125 gives 312.8125 and so 313, so a thumbnail side never
			// rounds down to zero.
			int width = (int)Math.Ceiling(srcImageSize.Width * ResizeScale);
			int height = (int)Math.Ceiling(srcImageSize.Height * ResizeScale);
			return new Size(width, height);
		}
		#endregion

		#region パネル
		/// <summary>
		/// 「操作パネル群③」パネルの垂直方向スクロールバー表示状態変化時に、SplitterDistanceを自動調整する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PnlOperationMain_VScrollBarVisibleChanged( object sender, AutoScrollPanelVScrollBarEventArgs e )
		{
			// The minimum width of the right panel is the default operation width plus the scroll
			// bar width while the scroll bar is visible.
			int panel2MinSize = operationPanelDefaultWidth;
			if ( pnlOperationMain.VScrollVisible ) panel2MinSize += pnlOperationMain.VScrollWidth;
			int splitterDistance =
				splitContainerVert.Width - splitContainerVert.SplitterWidth - e.AppropriateWidth;

			// Whether the target width is below the current minimum decides whether Panel2MinSize
			// changes before or after the splitter moves.
			if ( e.AppropriateWidth < splitContainerVert.Panel2MinSize )
			{
				splitContainerVert.Panel2MinSize = panel2MinSize;
				splitContainerVert.SplitterDistance = splitterDistance;
			}
			else
			{
				splitContainerVert.SplitterDistance = splitterDistance;
				splitContainerVert.Panel2MinSize = panel2MinSize;
			}
			// The resulting minimum is also stored as the panel's default size.
			splitContainerVert.DefaultPanelSize = splitContainerVert.Panel2MinSize;
		}

		
		/// <summary>
		/// ListViewの列幅自動調整をする
		/// </summary>
		/// <param name="list"></param>
		private void AutoAdjustListColumnWidth( ListView list )
		{
			foreach ( ColumnHeader column in list.Columns )
			{
				// A column width of -2 makes the ListView size each column to fit its header and
				// contents.
				column.Width = -2;
			}
		}
		#endregion

		#region ステージ制御パネル
		/// <summary>
		/// チェックボックス[Stage Control]の値を読み込み
		/// 制御系ウィジェットの有効状態更新
		/// </summary>
		private void ShowPnlControlStage()
        {
            // The visibility flag makes repeated calls do nothing.
            if (pnlControlStageVisible)
                return;

            // Shifts by the panel height plus its bottom margin.
            int pnlControlStageTotalHeight = pnlControlStage.Height + pnlControlStage.Margin.Bottom;

            // 内容を表示すると、ウインドウ形状が崩れて見えるのを回避するために、コントロールのアンカー位置を退避し、
            // アンカーを無にして、物理位置を調整して表示/非表示の切り替えを行って、最後にアンカー位置を元に戻す。
            ControlAnchorResetter anchorResetter = new ControlAnchorResetter(groupAddPosZ);
            // Anchors are cleared while the group box is resized, then restored; the height is
            // grown and shrunk by the same amount, so the lasting change is the larger
            // MinimumSize.
            anchorResetter.ResetAnchor();

            // 下に「ステージ制御」エリアを挿入できるように、パネルを少し下げる。
            panelAddPosZ.MinimumSize = new Size(panelAddPosZ.MinimumSize.Width, panelAddPosZ.MinimumSize.Height + pnlControlStageTotalHeight);

            // 下に「ステージ制御」エリアを挿入できるように、グループボックスを少し下げる。
            groupAddPosZ.Height += pnlControlStageTotalHeight;
            groupAddPosZ.MinimumSize = new Size(groupAddPosZ.MinimumSize.Width, groupAddPosZ.MinimumSize.Height + pnlControlStageTotalHeight);

            // 先にアンカー位置を元に戻す。
            anchorResetter.RestoreAnchor();

            // ひっくり返したコントロールのアンカー位置を元の状態に戻す。
            // 位置調整に伴うリフレッシュの影響を受けないように、元のサイズに戻しておく。
            groupAddPosZ.Height -= pnlControlStageTotalHeight;

            // ステージ位置制御パネルを表示
            pnlControlStage.Visible = true;
            pnlControlStageVisible = true;
        }

		/// <summary>
		/// チェックボックス[Stage Control]OFF時、制御系ウィジェットを無効にする
		/// </summary>
		private void HidePnlControlStage()
        {
            if (!pnlControlStageVisible)
                return;

            // Mirrors ShowPnlControlStage, shrinking both minimum sizes by the same panel height
            // plus margin.
            int pnlControlStageTotalHeight = pnlControlStage.Height + pnlControlStage.Margin.Bottom;

            // 内容を非表示にすると、ウインドウ形状が崩れて見えるのを回避するために、コントロールのアンカー位置を退避し、
            // アンカーを無にして、物理位置を調整して表示/非表示の切り替えを行って、最後にアンカー位置を元に戻す。
            ControlAnchorResetter anchorResetter = new ControlAnchorResetter(groupAddPosZ);
            anchorResetter.ResetAnchor();

            // 「ステージ制御」エリアの分、グループボックスをの拡大率を下方向に減じる。
            groupAddPosZ.MinimumSize = new Size(groupAddPosZ.MinimumSize.Width, groupAddPosZ.MinimumSize.Height - pnlControlStageTotalHeight);
            // The height change is undone after the anchors are restored, leaving only the smaller
            // minimum sizes.
            groupAddPosZ.Height -= pnlControlStageTotalHeight;

            // 「ステージ制御」エリアの分、パネルの縮小率を下方向に調整する。
            panelAddPosZ.MinimumSize = new Size(panelAddPosZ.MinimumSize.Width, panelAddPosZ.MinimumSize.Height - pnlControlStageTotalHeight);

            // 先にアンカー位置を元に戻す。
            anchorResetter.RestoreAnchor();

            // ひっくり返したコントロールのアンカー位置を元の状態に戻す。
            // 位置調整に伴うリフレッシュの影響を受けないように、元のサイズに戻しておく。
            groupAddPosZ.Height += pnlControlStageTotalHeight;

            // ステージ位置制御パネルを非表示
            pnlControlStage.Visible = false;
            pnlControlStageVisible = false;
        }
        #endregion

        private void FormStageMain_Activated(object sender, EventArgs e)
        {
            //スクリーンセーバーにより画面描画が行われないのを防止するため処理追加
            mapViewPanel.TransparentOverlap = commonProps.TilingProperty.PreviewTransparent;
        }

        private void FormStageMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The controllers are disposed and set to null, so a later check finds nothing left to
            // dispose.
            eTiling.Stage.OperationDevice.StageOperationDeviceManager.DisposeStageOperationDevice();
            if (_stageCtrler != null)
            {
                _stageCtrler.Dispose();
                _stageCtrler = null;
            }

            if (_stageCtrlerZ != null)
            {
                _stageCtrlerZ.Dispose();
                _stageCtrlerZ = null;
            }
        }

        /// <summary>
		/// およそ描画が優先されるよう、メッセージを処理する
		/// </summary>
		private void PeekPaintMessage()
		{
			// Each PeekMessage call, for any window of this thread, removes at most one message
			// from its range: paints first, then client and non-client left-button messages; each
			// one found is dispatched at once.
			USER32.MSG msg = new USER32.MSG();
			if( USER32.PeekMessage( ref msg,
				0,
				USER32.WM_PAINT,
				USER32.WM_PAINT,
				USER32.PeekMsgOption.PM_REMOVE ) )
			{
				USER32.DispatchMessage( ref msg );
			}
			if( USER32.PeekMessage( ref msg,
				0,
				USER32.WM_LBUTTONDOWN,
				USER32.WM_LBUTTONUP,
				USER32.PeekMsgOption.PM_REMOVE ) )
			{
				USER32.DispatchMessage( ref msg );
			}
			if( USER32.PeekMessage( ref msg,
				0,
				USER32.WM_NCLBUTTONDOWN,
				USER32.WM_NCLBUTTONUP,
				USER32.PeekMsgOption.PM_REMOVE ) )
			{
				USER32.DispatchMessage( ref msg );
			}
		}

        private void ultraButtonInputLive_Click(object sender, EventArgs e)
        {
            // liveOff records that the user chose live view before live is started.
            liveOff = false;
            StartLive();
        }

        private void ultraButtonInputFreeze_Click(object sender, EventArgs e)
        {
            // liveOff records that the user froze the image before live is stopped.
            liveOff = true;
            StopLive();
        }
		#endregion
	}
}
