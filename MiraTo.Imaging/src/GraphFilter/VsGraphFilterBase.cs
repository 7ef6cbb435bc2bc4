/*
 * Abstract base that pairs one IVsFilter with optional parameters and an Enable flag that starts
 * true. The filter and parameters are fixed at construction and exposed read-only. Subclasses
 * supply Do, which turns a source image and an ROI into a filtered image.
 */
using MiraTo.Imaging;
using MiraTo.Imaging.Filter;
namespace MiraTo.Imaging.GraphFilter
{
    /// <summary>
    /// グラフフィルタの抽象基底クラスを定義します
    /// </summary>
    public abstract class VsGraphFilterBase : IVsGraphFilter
    {
        bool enable = true;
        /// <summary>
        /// フィルタの有効・無効を切り替えます
        /// </summary>
        public bool Enable
        {
            get
            {
                return this.enable;
            }
            set
            {
                this.enable = value;
            }
        }

        IVsFilter filter;
        /// <summary>
        /// Stays null when the single-argument constructor is used, so FilterParameters can return
        /// null.
        /// </summary>
        IVsFilterParameters parameter;

        /// <summary>
        /// VsGraphFilterクラスの新しいインスタンスを初期化します
        /// </summary>
        protected VsGraphFilterBase(IVsFilter f, IVsFilterParameters p)
        {
            this.filter = f;
            this.parameter = p;

        }

        /// <summary>
        /// VsGraphFilterクラスの新しいインスタンスを初期化します
        /// </summary>
        protected VsGraphFilterBase(IVsFilter f)
            : this(f, null)
        { }

        /// <summary>
        /// フィルタのパラメータを取得します
        /// </summary>
        public IVsFilterParameters FilterParameters
        {
            get
            {
                return this.parameter;
            }
        }
        /// <summary>
        /// フィルタオブジェクトを取得します
        /// </summary>
        public IVsFilter Filter
        {
            get
            {
                return this.filter;
            }
        }

        /// <summary>
        /// Each subclass returns the filtered result image. GrayscaleGraphFilter, for example,
        /// returns the image it got from its filter rather than the source.
        /// </summary>
        public abstract IJaldanixImage Do(IJaldanixImage image, IRoi roi);
    }
}
