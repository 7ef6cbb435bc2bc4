/*
 * Wraps the native particle extraction of VSImaging.dll. ExtractParticleParameters keeps a packed
 * struct, filled with defaults, that is passed by ref to the native calls. ExtractParticle checks
 * that the image is binary, then either trims a rectangular ROI to the image or builds a mask for
 * other ROI shapes, and calls the native function. The native side calls back ExtractedParticle
 * once per particle, which wraps the data and forwards it to the handler kept in a field. The list
 * overload supplies a handler that collects each particle, and a separate overload looks up the
 * single particle at a point.
 */
using System;
using System.Collections.Generic;
using MiraTo.Win32;
using System.Runtime.InteropServices;
using MiraTo.D2Figure;
namespace MiraTo.Imaging.Particle
{
    /// <summary>
    /// 粒子抽出に必要な各種パラメータを定義します
    /// </summary>
    public class ExtractParticleParameters
    {
        /// <summary>
        /// Holds the native layout directly. Every property reads and writes this struct, and the
        /// Extract methods pass it by ref to native code, so its field order must match what the
        /// native side expects.
        /// </summary>
        internal JaldanixExtractParticleParameters parameter = new JaldanixExtractParticleParameters();
        /// <summary>
        /// ExtractParticleParametersクラスの新しいインスタンスを初期化します
        /// </summary>
        public ExtractParticleParameters()
        {
            // Defaults are 8-connectivity, label 255 examined, 128 assigned on extraction, 64
            // marking finished particles, and RestoreLabel set to true.
            parameter.Connection = JaldanixConnection.Jaldanix8Connect;
            parameter.BoxModeSetting = new BoxModeSetting().parameter;
            parameter.Label = 255;
            parameter.ExtractLabel = 128;
            parameter.ExtractedLabel = 64;
            parameter.RestoreLabel = true;
        }
        /// <summary>
        /// 粒子の連結条件を示す連結タイプを取得または設定します
        /// </summary>
        public JaldanixConnection Connection
        {
            get
            {
                return parameter.Connection;
            }
            set
            {
                parameter.Connection = value;
            }
        }
        /// <summary>
        /// バウンディングボックスの検出動作を定義するフィルタモードを取得または設定します
        /// </summary>
        public BoxModeSetting BoxModeSetting
        {
            get
            {
                // Each read builds a fresh BoxModeSetting from the stored value. The setter keeps
                // only value.parameter, so assigning null throws a NullReferenceException.
                return new BoxModeSetting(parameter.BoxModeSetting);
            }
            set
            {
                parameter.BoxModeSetting = value.parameter;
            }
        }
        /// <summary>
        /// 検査対象ラベルを取得または設定します
        /// </summary>
        public int Label
        {
            get
            {
                return parameter.Label;
            }
            set
            {
                parameter.Label = value;
            }
        }
        /// <summary>
        /// 粒子を抽出したあとに割り当てるラベルを取得または設定します
        /// </summary>
        public int ExtractLabel
        {
            get
            {
                return parameter.ExtractLabel;
            }
            set
            {
                parameter.ExtractLabel = value;
            }
        }
        /// <summary>
        /// 抽出完了を示すラベルを取得または設定します
        /// </summary>
        public int ExtractedLabel
        {
            get
            {
                return parameter.ExtractedLabel;
            }
            set
            {
                parameter.ExtractedLabel = value;
            }
        }
        /// <summary>
        /// 検出対象粒子のラベルを粒子抽出前のラベルに復帰するかどうかを示す値を取得または設定します
        /// </summary>
        public bool RestoreLabel
        {
            get
            {
                return parameter.RestoreLabel;
            }
            set
            {
                parameter.RestoreLabel = value;
            }
        }

        /// <summary>
        /// 粒子抽出に必要な各種パラメータを定義します
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixExtractParticleParameters
        {
            /// <summary>
            /// 粒子の連結条件を示す連結タイプ
            /// </summary>
            public JaldanixConnection Connection;
            /// <summary>
            /// バウンディングボックスの検出動作を定義するフィルタモード
            /// </summary>
            public BoxModeSetting.JaldanixBoxModeSetting BoxModeSetting;
            /// <summary>
            /// 検査対象ラベル
            /// </summary>
            public int Label;
            /// <summary>
            /// 粒子を抽出したあとに割り当てるラベル
            /// </summary>
            public int ExtractLabel;
            /// <summary>
            /// 抽出完了を示すラベル
            /// </summary>
            public int ExtractedLabel;
            /// <summary>
            /// 検出対象粒子のラベルを粒子抽出前のラベルに復帰するかどうかを示す値
            /// </summary>
            public bool RestoreLabel;
        }
    }

    /// <summary>
    /// 指定した2値画像の含まれる粒子を抽出します
    /// </summary>
    public class ExtractParticle
    {
        /// <summary>
        /// Set by the private Extract before each native call and read by ExtractedParticle during
        /// it. Because of this, one instance should not run two extractions at the same time.
        /// </summary>
        private IExtractParticleHandler handler;
        /// <summary>
        /// Stays null until the private Extract runs, so Parameter returns null before the first
        /// ROI extraction and afterwards reflects the parameters of the last one.
        /// </summary>
        private ExtractParticleParameters parameter;

        /// <summary>
        /// JaldanixExtractParticle関数またはVsiExtractParticleOnRoi関数 を呼び出すことにより、目視画像の指定した範囲内から粒子が検出されるごとに呼ばれるコールバック関数のプロトタイプ定義です
        /// </summary>
        /// <param name="pRegion">検出した粒子の情報を格納したVsParticle構造体へのポインタ</param>
        /// <param name="pSrcImage">目視画像情報が格納されたVsImageData構造体へのポインタ</param>
        private delegate bool JaldanixExtractedParticleProc(IntPtr pRegion, IntPtr pSrcImage, IntPtr args);

        /// <summary>
        /// 指定した範囲内で検出した粒子数により繰り返し呼ばれるコールバック関数がユーザー側で実装されています
        /// </summary>
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixExtractParticle")]
        private static extern unsafe bool JaldanixExtractParticle(
            IntPtr pMaskImage,
            VsRect* pRoi,
            ref ExtractParticleParameters.JaldanixExtractParticleParameters parameters,
            JaldanixExtractedParticleProc proc,
            IntPtr pArgs);

        /// <summary>
        /// マスクRoiのある目視画像面に対して、指定した範囲内から指定値以上または指定値以下のラベル面を検出して粒子抽出を行います。
        /// 入力画像のbit0にISのラベルを格納したVsImageData構造体へのポインタと
        /// RoiをもつROI画像へのポインタを別々に指定することができます
        /// コールバック関数はVsiExtractParticleOnRoi関数を呼ぶことにより、
        /// 目視画像の指定した範囲内から粒子が検出される度に呼ばれます
        /// </summary>
        /// <param name="pMaskImage">入力画像のbit0にISのラベルをもつVsImageData構造体へのポインタ</param>
        /// <param name="pRoi">検査範囲を示すVsRect構造体へのポインタ</param>
        /// <param name="pRoiImage">Roiの領域をもつROI画像へのポインタ</param>
        /// <param name="parameters">粒子抽出に必要な各種パラメータを定義した構造体へのポインタ</param>
        /// <param name="proc">指定範囲内から粒子が検出される度に呼ばれるコールバック関数へのポインタ</param>
        /// <param name="pArgs">コールバック関数に渡す引数へのポインタ</param>
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixExtractParticleOnRoi")]
        private static extern unsafe bool JaldanixExtractParticleOnRoi(
            IntPtr pMaskImage,
            VsRect* pRoi,
            IntPtr pRoiImage,
            ref ExtractParticleParameters.JaldanixExtractParticleParameters parameters,
            JaldanixExtractedParticleProc proc,
            IntPtr pArgs);

        /// <summary>
        /// 指定した座標位置を包含する粒子のバウンディングボックス座標を取得します
        /// </summary>
        /// <param name="pMaskImage">入力画像のbit0にISのラベルをもつVsImageData構造体へのポインタ</param>
        /// <param name="pLocation">検査対象とする場所を示すVsPoint構造体へのポインタ</param>
        /// <param name="parameters">粒子抽出に必要な各種パラメータを定義した構造体へのポインタ</param>
        /// <param name="pParticle">指定した場所を包含する粒子情報を示すポインタを受け取るための変数へのポインタ</param>
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixGetParticle")]
        private static extern bool JaldanixGetParticle(
            IntPtr pMaskImage,
            ref VsPoint pLocation,
            ref ExtractParticleParameters.JaldanixExtractParticleParameters parameters,
            out Particle.JaldanixParticle pParticle);

        /// <summary>
        /// ExtractParticleクラスの新しいインスタンスを初期化します
        /// </summary>
        public ExtractParticle()
        {
        }

        /// <summary>
        /// パラメータを取得します
        /// </summary>
        public ExtractParticleParameters Parameter
        {
            get
            {
                return parameter;
            }
        }

        /// <summary>
        /// マスクRoiのある目視画像面に対して、指定した矩形から指定値以上または指定値以下のラベル面を検出して粒子抽出を行います。
        /// 引数に指定した2値画像のROIが優先して使用されます
        /// </summary>
        /// <param name="pBinImage">2値化された目視画像が格納されたMaskImage</param>
        /// <param name="roi">検査範囲を示すRoi。ここの優先度は<c>pBinImage</c>に設定されているRoiを超えた場合、引数に指定した<c>Roi</c>が優先されます</param>
        /// <param name="parameter">粒子抽出に必要な各種パラメータ</param>
        /// <param name="handler">コールバック関数が定義されたハンドラクラス</param>
        public void Extract(MaskImage pBinImage, IRoi roi, ExtractParticleParameters parameter, IExtractParticleHandler handler)
        {
            // Converts the MaskImage to a native image-data pointer and delegates to the private
            // Extract, which rejects non-binary images.
            IntPtr imageData = ImageDataUtil.GetJaldanixImageData(pBinImage);
            this.Extract(imageData, roi, parameter, handler);
        }

        /// <summary>
        /// pBinImage引数で指定した2値画像から指定した座標位置を包含する粒子のバウンディングボックス座標を取得します
        /// </summary>
        /// <param name="pBinImage">2値化された目視画像が格納されたMaskImage</param>
        /// <param name="location">検査対象とする場所を示す座標情報</param>
        /// <param name="parameter">粒子抽出に必要な各種パラメータ</param>
        /// <returns>粒子情報</returns>
        public Particle Extract(MaskImage pBinImage, D2Point location, ExtractParticleParameters parameter)
        {
            Particle.JaldanixParticle particle;

            IntPtr imageData = ImageDataUtil.GetJaldanixImageData(pBinImage);
            VsPoint p = location.VsPoint;
            // JaldanixGetParticle fills particle with the particle covering the point, and a false
            // result becomes a JaldanixException with VsErrParticle. Unlike the ROI overloads,
            // this path neither checks the pixel format nor sets the parameter and handler fields.
            bool r = JaldanixGetParticle(imageData, ref p, ref parameter.parameter, out particle);
            if (!r)
            {
                throw new JaldanixException(JaldanixException.Errors.VsErrParticle);
            }

            return new Particle(particle);
        }

        /// <summary>
        /// 指定した2値画像から粒子を抽出しリストを返します
        /// </summary>
        /// <param name="pBinImage">2値化された目視画像が格納されたMaskImage</param>
        /// <param name="roi">検査範囲を示す矩形座標。nullの場合,全範囲で行います</param>
        /// <param name="parameter">粒子抽出に必要な各種パラメータ</param>
        /// <returns>取得した粒子情報のリスト</returns>
        public List<Particle> Extract(
            MaskImage pBinImage,
            IRoi roi,
            ExtractParticleParameters parameter)
        {
            // The collecting handler adds each reported particle to this list in callback order
            // and returns true. The list is returned once the call finishes and is empty when no
            // particle is reported.
            List<Particle> list = new List<Particle>();
            ExtractParticleHandler h = new ExtractParticleHandler(list);
            this.Extract(pBinImage, roi, parameter, h);
            return list;
        }

        private class ExtractParticleHandler : IExtractParticleHandler
        {
            private List<Particle> list;

            public ExtractParticleHandler(List<Particle> lst)
            {
                this.list = lst;
            }
            #region IExtractParticleHandler メンバ

            public bool Extracted(
                ExtractParticle sender,
                Particle particle,
                JaldanixImageData maskImage)
            {
                // Returning true becomes ExtractedParticle's return value to the native caller.
                list.Add(particle);
                return true;
            }

            #endregion
        }

        /// <summary>
        /// 指定した画像データの検査範囲内から粒子を抽出し、粒子が検出されるごとにハンドラを呼び出します
        /// </summary>
        /// <param name="pImageData">2値画像の情報が格納されたVsImageData構造体へのポインタ</param>
        /// <param name="roi">検査範囲を示すRoi。nullの場合,全範囲で行います</param>
        /// <param name="parameter">粒子抽出に必要な各種パラメータ</param>
        /// <param name="h">コールバック関数が定義されたハンドラクラス</param>
        private unsafe void Extract(
            IntPtr pImageData, IRoi roi,
            ExtractParticleParameters parameter, IExtractParticleHandler h)
        {
            // Reads the native header so the pixel format and the image size can be checked before
            // the pointer goes to native code.
            ImageData imageData = ImageDataUtil.PtrToStruct(pImageData);

            //2値画像のみ
            if (imageData.PixelFormat != JaldanixPixelFormat.JaldanixBinary)
            {
                throw new JaldanixException(JaldanixException.Errors.VsErrUnsupportedBits);
            }

            // Stored so ExtractedParticle can reach the handler while the native call is running.
            this.parameter = parameter;
            this.handler = h;

            // A null roi leaves rect null, so the native call gets no rectangle and the whole
            // image is searched.
            VsRect* rect = null;
            VsRect rc = new VsRect();
            
            if(roi != null)
            {
                // rc is a local, so its address can be taken without pinning, and rect points to
                // it for the rest of the method.
                rc = roi.GetOuterRectangle(imageData.Width, imageData.Height).VsRect;
                rect = &rc;
            }

            //RectangleRoi
            if (roi == null || roi is RectangleRoi)
            {
                if (rect != null)
                {
                    // Clamps the rectangle into the image. For a 100x80 image with X=-10, Y=5,
                    // Width=50, Height=100: Width becomes 50+(-10)=40 and Height stays 100. X
                    // becomes 0 and Y stays 5. Bottom, from Y 5 and Height 100, is past 80, so
                    // Height becomes 80-5=75, giving 0,5,40,75. A negative offset shrinks the size
                    // before the origin moves to 0, so the far edge stays where it was.
                    rect->Width += Math.Min(rect->X, 0);
                    rect->Height += Math.Min(rect->Y, 0);
                    rect->X = Math.Max(rect->X, 0);
                    rect->Y = Math.Max(rect->Y, 0);
                    // Keeps the origin on a real pixel, at most Width-1 or Height-1. That way the
                    // later Width - X and Height - Y are at least 1.
                    rect->X = Math.Min(rect->X, imageData.Width - 1);
                    rect->Y = Math.Min(rect->Y, imageData.Height - 1);
                    if (rect->Right >= imageData.Width)
                    {
                        rect->Width = imageData.Width - rect->X;
                    }
                    if (rect->Bottom >= imageData.Height)
                    {
                        rect->Height = imageData.Height - rect->Y;
                    }
                }

                // Rectangle or whole-image path. The callback delegate is created here and passed
                // directly, and a false return becomes a JaldanixException with VsErrParticle.
                bool r = JaldanixExtractParticle(
                                    pImageData,
                                    rect,
                                    ref parameter.parameter,
                                    new JaldanixExtractedParticleProc(this.ExtractedParticle),
                                    IntPtr.Zero);
                if (!r)
                {
                    throw new JaldanixException(JaldanixException.Errors.VsErrParticle);
                }
               
            }
            //マスク画像
            else
            {
                // Other ROI shapes are turned into a mask image the size of the source. rect, the
                // unclamped outer rectangle of the ROI, is passed alongside the mask.
                MaskImage mask = roi.GetMask(imageData.Width, imageData.Height);

                bool r = JaldanixExtractParticleOnRoi(
                                    pImageData,
                                    rect,
                                    mask.ImageDataPointer,
                                    ref parameter.parameter,
                                    new JaldanixExtractedParticleProc(this.ExtractedParticle),
                                    IntPtr.Zero);
                if (!r)
                {
                    throw new JaldanixException(JaldanixException.Errors.VsErrParticle);
                }
            }
            
        }

        /// <summary>
        /// 内部関数 JaldanixExtractParticle・JaldanixExtractParticleOnRoiを呼ぶことにより、
        /// 目視画像の指定した範囲内から粒子が検出されるごとに呼ばれるコールバック関数です
        /// </summary>
        /// <param name="pRegion">検出した粒子の情報を格納したVsParticle構造体へのポインタ</param>
        /// <param name="pSrcImage">目視画像情報が格納されたVsImageData構造体へのポインタ</param>
        private bool ExtractedParticle(
            IntPtr pRegion,
            IntPtr pSrcImage,
            IntPtr args)
        {

            // With no handler the callback still returns true to the native caller.
            bool cont = true;
            if (this.handler != null)
            {
                // Wraps the native particle and source image for the handler. The handler's return
                // value becomes this method's return to the native caller.
                Particle p = new Particle(pRegion);
                
                JaldanixImageData mask = new JaldanixImageData(pSrcImage,false);
                cont = this.handler.Extracted(
                    this,
                    p,
                    mask);
            }
            return cont;
        }
    }   
}
