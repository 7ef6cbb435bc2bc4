/*
 * Turns a VK6 or VK7 file into one image file on disk. ReadZipFileBlock skips a custom header to
 * reach the embedded zip bytes. Load writes those bytes into a fresh numbered work directory and
 * unzips them. It then either copies out the "Vk4File" entry or, for VK7 only, rebuilds a 24-bit
 * bitmap from the "SpectralThicknessData" entry, and deletes the work directory in every case.
 * Per-instance state is read and written under objLock, while the static name counters have their
 * own locks so that parallel instances pick distinct names; ExtractedFile and ExtractedFileIsVk4
 * are only filled in once Load has succeeded.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using MiraTo.Imaging;
using eTiling.Imaging;

namespace eTiling.FileIO
{
    /// <summary>
    /// VK6ファイルデータ
    /// Vk6FileData
    /// </summary>
    internal class Vk6FileData
    {
        // メンバ変数
        #region All members of Vk6FileData

        // 展開を行うディレクトリ
        private readonly string extractedFileDir;

        // 作業ディレクトリ
        private string workDir;

        // ロード済みフラグ 
        private bool isLoad;

        // 画像を復元したファイル名
        private string extractedFile;

        // 読み込み画像ファイルがVk4形式かどうか
        private bool extractedFileIsVk4;

        // ロックオブジェクト
        private object objLock = new object();

        #endregion

        // 定数
        #region All constants of Vk6FileData

        // Vk6ファイルの拡張子名
        // The file exetnation name of Vk6.
        public static readonly string[] FileExtentions = new string[] {
            ".vk6", // VK6"
            ".vk7"  // VK7
        };

        // ファイルタイプ
        public static readonly FileTypes[] FileTypes = new FileTypes[] {
                eTiling.FileTypes.Vk6,
                eTiling.FileTypes.Vk7
            };

        // Vk6ファイルに埋め込まれているテクスチャーを表示する場合
        // 画像タイプ配列
        // 【補足】
        // Vk6ファイルには複数のテクスチャーが埋め込まれていますが、
        // e-Tilingでは３つのみ表示対象としています。
        // ・保存モード：カラーのカラー画像。
        // ・保存モード：スキャンモード
        // ・保存モード：任意ヘッドのカラー画像。
        // 次の配列は、e-Tilingが採用する読み込み優先順位を表します。
        // e-Tilingが管理する順に並べています。
        private static readonly VkImageType[] Vk6TextureImageTypes =
            new VkImageType[] {
                VkImageType.ColorImage,
                VkImageType.ColorPeakImage,
                VkImageType.BrightnessImage
            };

        /// <summary>
        /// Same three types as the VK6 array, but with the peak color image ahead of the plain
        /// color image; the constructor picks one of the two arrays by file extension.
        /// </summary>
        private static readonly VkImageType[] Vk7TextureImageTypes =
            new VkImageType[] {
                VkImageType.ColorPeakImage,
                VkImageType.ColorImage,
                VkImageType.BrightnessImage
            };

        // 作業ディレクトリ増分変数
        private static int nextWorkDirNum = 1;

        // 作業ディレクトリ同期オブジェクト
        private static object objWorkDirLock = new object();

        // 展開ファイル増分変数
        private static int nextExpectedFileNum = 1;

        // 展開ファイル同期オブジェクト
        private static object objExpectedFileLock = new object();

        #endregion

        // コンストラクタ
        #region Constructor of Vk6FileData

        /// <summary>
        /// インスタンスを生成
        /// </summary>
        /// <param name="srcFile">VK6ファイルの保存先
        /// The file of VK6.</param>
        /// <param name="extractedFileDir">VK6ファイルを展開後の保存場所
        /// The archive directory of VK6 file when try to extract.</param>
        public Vk6FileData(string srcFile, string extractedFileDir, string workDir)
        {
            // Construction only records paths and does no file access; nothing is extracted until
            // Load is called.
            SrcFile = srcFile;
            this.extractedFileDir = extractedFileDir;

            // 読み込みファイルによって読み込み優先順を変更
            switch (FileUtility.GetFileType(Path.GetExtension(srcFile)))
            {
                case eTiling.FileTypes.Vk6:
                    TextureImageTypes = Vk6TextureImageTypes;
                    break;
                case eTiling.FileTypes.Vk7:
                    TextureImageTypes = Vk7TextureImageTypes;
                    break;
                // Any extension other than VK6 or VK7 leaves TextureImageTypes null, which its
                // documentation treats as "extract no textures".
                default:
                    break;
            }
        }

        #endregion

        // プロパティ
        #region All properties of Vk6FileData

        /// <summary>
        /// VK6ファイルまでのパス
        /// </summary>
        public string SrcFile { get; }

        /// <summary>
        /// Vk4形式の画像を展開したのかどうかを取得する
        /// </summary>
        public bool ExtractedFileIsVk4
        {
            get
            {
                // Taking objLock here makes a reader wait while Load is running, so it sees either
                // the state before extraction or the finished result, never a half-set one.
                lock (objLock)
                {
                    return extractedFileIsVk4;
                }
            }
        }

        // VK6ファイルを展開したファイルまでのパス
        public string ExtractedFile
        {
            get
            {
                // Stays null until Load has reached the copy or bitmap save step.
                lock (objLock)
                {
                    return extractedFile;
                }
            }
        }

        // 展開ファイル作成済み
        public bool IsLoad
        {
            get
            {
                // Becomes true only at the end of a successful Load, so callers can use it to
                // decide whether Load still has to run.
                lock (objLock)
                {
                    return isLoad;
                }
            }
        }

        /// <summary>
        /// Vk6ファイルに埋め込まれているテクスチャーの
        /// 画像タイプ配列。
        /// null（参照なし）の場合、
        /// Vk6ファイルからテクスチャーを抽出しない。
        /// </summary>
        public VkImageType[] TextureImageTypes { get; }

        #endregion

        // メソッド
        #region Static Method of Vk6FileData

        public static bool IsVk6File(string fileExt)
        {
            // string[].Contains uses default string equality, which is ordinal and case-sensitive,
            // so ".VK6" is not matched.
            return FileExtentions.Contains(fileExt);
        }

        /// <summary>
        /// Same test, keyed by the enum value instead of the extension text.
        /// </summary>
        public static bool IsVk6File(FileTypes fileType)
        {
            return FileTypes.Contains(fileType);
        }

        #endregion

        // メソッド
        #region All methods of Vk6FileData

        /// <summary>
        /// VK6ファイルを展開して、
        /// 展開データを保存する。
        /// </summary>
        public void Load()
        {
            // The whole extraction runs under objLock, so concurrent Load calls on one instance
            // run one after another. The second caller finds isLoad already true and returns at
            // once.
            lock (objLock)
            {
                if (isLoad)
                {
                    return;
                }

                // Any exception propagates to the caller after the finally block has removed the
                // work directory. Because isLoad is still false, a later Load call retries from
                // scratch in a new work directory.
                try
                {
                    // 作業用ディレクトリを作成
                    workDir = CreateWorkDir(extractedFileDir);

                    // VK6(VK7)ファイルはzipファイルの独自拡張子なので、
                    // アーカイブ更新時に標準のzipファイルに変更
                    string flatZipFile = Path.Combine(workDir, "vk6.zip");
                    // zipファイルとして作成
                    byte[] zipData = ReadZipFileBlock(SrcFile);
                    // A null result means the length field could not be read, or the declared
                    // header length points past the end of the file.
                    if (zipData == null)
                    {
                        throw new InvalidDataException();
                    }

                    // The work directory was just created by CreateWorkDir, so FileMode.Create
                    // starts from an empty target.
                    using (FileStream zip = new FileStream(flatZipFile,
                                FileMode.Create, FileAccess.Write,
                                FileShare.None))
                    {
                        zip.Write(
                            zipData, 0, zipData.Length);
                    }

                    // ZIP圧縮ファイルを展開
                    if (!JaldanixCommon.JaldanixUnzip(flatZipFile, workDir))
                    {
                        throw new InvalidDataException();
                    }

                    // 画像ファイル取り出し
                    var expectedExtractedVk4File = Path.Combine(workDir, "Vk4File");
                    // A "Vk4File" entry takes precedence for both VK6 and VK7 files; thickness
                    // data is only consulted when that entry is absent.
                    if (File.Exists(expectedExtractedVk4File))
                    {
                        // Vk4ファイルを作成した場合

                        // 展開画像名
                        extractedFile = CreateExpectedFileName(
                                extractedFileDir,
                                Path.GetFileNameWithoutExtension(SrcFile),
                                ".vk4");
                        // The destination name comes from CreateExpectedFileName, which returns
                        // only a path that does not exist yet. The overwrite flag covers a file
                        // that appears in between.
                        File.Copy(
                            expectedExtractedVk4File, extractedFile, true);

                        // フラグ
                        extractedFileIsVk4 = true;
                    }
                    else
                    {
                        // The type is derived from the source extension again, so a VK6 file
                        // without a "Vk4File" entry falls through to the exception below.
                        FileTypes fileType
                            = FileUtility.GetFileType(Path.GetExtension(SrcFile));
                        if (fileType == eTiling.FileTypes.Vk7)
                        {
                            Bitmap bmp = null;
                            // The bitmap is needed only long enough to write the BMP file, so it
                            // is disposed in finally whether or not the save succeeds.
                            try
                            {
                                // スペクトル厚さデータからカラー画像を作成
                                bmp = LoadThicknessData(workDir);
                                if (bmp == null)
                                {
                                    throw new InvalidDataException();
                                }

                                extractedFile = CreateExpectedFileName(
                                        extractedFileDir,
                                        Path.GetFileNameWithoutExtension(SrcFile),
                                        ".bmp");
                                bmp.Save(extractedFile, ImageFormat.Bmp);
                                extractedFileIsVk4 = false;
                            }
                            finally
                            {
                                bmp?.Dispose();
                            }
                        }
                        else
                        {
                            throw new InvalidDataException();
                        }
                    }

                    // Set last, so any failure above leaves the instance marked as not loaded.
                    isLoad = true;
                }
                finally
                {
                    // 後始末
                    // 作業用ディレクトリを完全削除
                    if (!string.IsNullOrEmpty(workDir) && Directory.Exists(workDir))
                    {
                        // Failure to delete is ignored, so the work directory can remain; Release
                        // tries to delete it again.
                        try
                        {
                            DeleteFolder(workDir);
                        }
                        catch
                        {
                            // 削除に失敗した場合は何もしない
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the extracted file and any remaining work directory, swallowing any deletion
        /// errors. ExtractedFile takes objLock again inside this lock, which works because Monitor
        /// locks are re-entrant for the same thread.
        /// </summary>
        public void Release()
        {
            lock (objLock)
            {
                // 展開ファイルを削除する
                if (!string.IsNullOrEmpty(ExtractedFile)
                && File.Exists(ExtractedFile))
                {
                    try
                    {
                        File.Delete(ExtractedFile);
                    }
                    catch
                    {
                        // 削除に失敗した場合は何もしない
                    }
                }

                // 作業用ディレクトリを完全削除
                if (!string.IsNullOrEmpty(workDir) && Directory.Exists(workDir))
                {
                    try
                    {
                        DeleteFolder(workDir);
                    }
                    catch
                    {
                        // 削除に失敗した場合は何もしない
                    }
                }
            }
        }

        #endregion

        // メソッド
        #region Static method of Vk6FileData

        //ディレクトリを含むファイルを削除できるメソッド
        private static void DeleteFolder(string path)
        {
            // Recurses depth-first into every subdirectory before deleting the directory itself
            // together with its remaining files.
            DirectoryInfo directory = new DirectoryInfo(path);

            foreach (DirectoryInfo dir in directory.GetDirectories())
            {
                DeleteFolder(dir.FullName);
            }

            //サブフォルダの中からファイルがあたらなくなったら、
            //そのディレクトリを削除する
            directory.Delete(true);
        }

        /// <summary>
        /// Expects 3 leading bytes, then a 4-byte unsigned length N, then N bytes to skip, and
        /// treats everything after that as the zip archive. Example: with N = 100 the zip starts at
        /// offset 107, so a 1107-byte file yields a 1000-byte array.
        /// </summary>
        private static byte[] ReadZipFileBlock(string filePath)
        {
            byte[] zipData = null;

            // VK6(VK7)ファイルはzipファイルの独自拡張子なので、
            // zipファイルの部分のみ切り出しを行う
            using (FileStream file = new FileStream(
                    filePath, FileMode.Open, FileAccess.Read))
            {
                // 独自ヘッダの offset 3 に
                // サイズが ローエンディアンで格納されている
                file.Seek(0x03, SeekOrigin.Begin);

                byte[] zipLength = new byte[4]; /* uint 4バイト */
                // A file shorter than 7 bytes cannot hold the length field, so null is returned.
                if (file.Read(zipLength, 0, zipLength.Length)
                    < zipLength.Length)
                {
                    return zipData;
                }

                // BitConverter reads the bytes in the machine's byte order, which matches the
                // little-endian layout on little-endian hosts. Widening to long keeps the
                // additions below from overflowing.
                long zipDataLength = BitConverter.ToUInt32(zipLength, 0);
                long fileSize = file.Length;
                long zipOffset = zipDataLength + 4 + 3;    /* uint 4バイト + オフセット 3バイト */
                // When zipOffset equals the file size, the check passes and a zero-length array is
                // returned rather than null.
                if (zipOffset > fileSize)
                {
                    return zipData;
                }

                // 読み込んだサイズ分を読み飛ばし、
                // 残りのデータを zipファイルとして読み込む
                file.Seek(zipOffset, SeekOrigin.Begin);

                zipData = new byte[fileSize - zipOffset];
                if (file.Read(zipData, 0, zipData.Length) < zipData.Length)
                {
                    return zipData;
                }
            }

            return zipData;
        }

        /// <summary>
        /// Tries numbered subdirectories of roolDir starting at the shared counter and skips names
        /// that already exist. Example: with the counter at 5 and "5" and "6" present, "7" is
        /// created and the counter ends at 8.
        /// </summary>
        private static string CreateWorkDir(string roolDir)
        {
            lock (objWorkDirLock)
            {
                string workDir;

                do
                {
                    workDir = Path.Combine(roolDir,
                            nextWorkDirNum.ToString());

                    // The counter wraps from int.MaxValue back to 0 instead of overflowing into
                    // negative numbers.
                    if (nextWorkDirNum == int.MaxValue)
                    {
                        nextWorkDirNum = 0;
                    }
                    else
                    {
                        nextWorkDirNum++;
                    }
                } while (Directory.Exists(workDir));

                Directory.CreateDirectory(workDir);
                return workDir;
            }
        }

        /// <summary>
        /// Builds names of the form "{n}_{name}{ext}"; for example n = 3, "sample", ".vk4" gives
        /// "3_sample.vk4". It only returns a path that does not exist yet and does not create the
        /// file; advancing the counter under the lock is what keeps concurrent callers in this
        /// process from getting the same number.
        /// </summary>
        private static string CreateExpectedFileName(
            string dir, string srcFileName, string expectedFileExt)
        {
            lock (objExpectedFileLock)
            {
                string expectedFileName;
                string expectedFile;

                do
                {
                    expectedFileName
                        = string.Format("{0}_{1}{2}",
                                nextExpectedFileNum,
                                srcFileName,
                                expectedFileExt);
                    expectedFile = Path.Combine(dir, expectedFileName);

                    if (nextExpectedFileNum == int.MaxValue)
                    {
                        nextExpectedFileNum = 0;
                    }
                    else
                    {
                        nextExpectedFileNum++;
                    }
                } while (File.Exists(expectedFile));

                return expectedFile;
            }
        }

        /// <summary>
        /// Reads the "SpectralThicknessData" XML and needs ColorImage/Size (height, width),
        /// ColorImage/ImageDataFormat/BytesPerPixel equal to 3, and a Base64 ColorImage/Array. If
        /// any of these is missing, null is returned, which Load turns into InvalidDataException.
        /// </summary>
        private static Bitmap LoadThicknessData(string dir)
        {
            string filePath = Path.Combine(dir, "SpectralThicknessData");
            if (!File.Exists(filePath))
            {
                return null;
            }

            Bitmap bmp = null;
            try
            {
                var docPath = new DotNetXmlDeserializer(filePath);

                DotNetXmlDeserializer ColorImage = docPath.GetProperty("ColorImage");
                if (ColorImage == null) return null;

                int height = 0, width = 0;

                DotNetXmlDeserializer Size = ColorImage.GetProperty("Size");
                if (Size == null) return null;

                if (!Size.GetMemberValue("height", ref height)) return null;

                if (!Size.GetMemberValue("width", ref width)) return null;

                int bytesPerPixel = 0;

                DotNetXmlDeserializer ImageDataFormat = ColorImage.GetProperty("ImageDataFormat");
                if (ImageDataFormat == null) return null;

                DotNetXmlDeserializer BytesPerPixel = ImageDataFormat.GetProperty("BytesPerPixel");
                if (BytesPerPixel == null) return null;

                if (!BytesPerPixel.GetValue(ref bytesPerPixel)) return null;

                // 3バイトのイメージじゃない場合。
                if (bytesPerPixel != 3)　return null;

                // Base64 byte array
                DotNetXmlDeserializer Array = ColorImage.GetProperty("Array");
                if (Array == null) return null;

                // An empty Base64 payload counts as missing data.
                var strbyte = Array.GetValue();
                if (string.IsNullOrEmpty(strbyte)) return null;

                //　BASE64文字列をデコード
                byte[] image = Convert.FromBase64String(strbyte);

                // 縦／横 とbit深度からイメージファイルの
                // 1行のバイト数を求める。
                // Bitmapファイルは4バイトのバウンダリなので
                // 4バイトバウンダリに合わせます。
                int bytesBitmapPerLine = (((width * bytesPerPixel * 8) + 31) / 32) * 4;

                // The decoded buffer may hold rows padded to 4 bytes or tightly packed rows.
                // Example: width 5 gives 15 data bytes per row, padded to 16; with height 2 the
                // accepted lengths are 32 (padded) or 30 (packed), and any other length returns
                // null.
                int bytesDecodedPerLine = 0;
                // The padded size is checked first. When width × 3 is already a multiple of 4,
                // both sizes are equal and the two branches give the same row length.
                if (bytesBitmapPerLine * height != image.Length)
                {
                    if (width * height * bytesPerPixel == image.Length)
                    {
                        // アラインしていないデータ
                        bytesDecodedPerLine = width * bytesPerPixel;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // アラインしているデータ(ビットマップイメージと同じ状態)
                    bytesDecodedPerLine = bytesBitmapPerLine;
                }

                // Bitmapを作成
                bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);

                // Bitmapコピー
                BitmapData bmpData = null;
                try
                {
                    // For Format24bppRgb, Stride is the 4-byte-aligned row size, so each source
                    // row is copied to the start of its own bitmap row.
                    bmpData = bmp.LockBits(new Rectangle(0, 0, width, height),
                        ImageLockMode.ReadWrite, bmp.PixelFormat);
                    int stride = bmpData.Stride;
                    IntPtr Scan0 = bmpData.Scan0;

                    // Copies bytesDecodedPerLine bytes per row. For packed input, the padding
                    // bytes at the end of each bitmap row are not written.
                    for (int y = 0; y < height; y++)
                    {
                        // BGR データ
                        Marshal.Copy(image,
                            (bytesDecodedPerLine * y), (Scan0 + (stride * y)), bytesDecodedPerLine);
                    }
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // Unlocks only if LockBits succeeded; calling UnlockBits without a lock would
                    // throw.
                    if (bmpData != null)
                    {
                        bmp.UnlockBits(bmpData);
                    }
                }

                // Ownership of the bitmap passes to the caller, which must dispose it; Load does
                // this in its finally block.
                return bmp;
            }
            catch
            {
                // まだBitmapが取得していない場合はCloseする（Disposeする）
                bmp?.Dispose();
                // Also catches XML reading errors and malformed Base64, returning null after
                // disposing any bitmap created so far.
                return null;
            }
        }

        #endregion
    }
}
