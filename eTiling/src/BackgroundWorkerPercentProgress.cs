/*
 * Splits one worker's progress into weighted parts that can themselves be split further. Each node
 * made by AddNewChild shares the owner worker, and its weight is recorded in the parent's children
 * table. When a child reports, it raises its private ProgressUpdate event, and the parent's
 * handler recomputes the parent's percentage as the weighted sum of all children. This repeats up
 * the tree until the root, which has no subscriber, passes the value to the owner's
 * ReportProgress.
 */
namespace eTiling
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 全体の一部分の進捗管理を行うことが出来るクラスです。
    /// <para>進捗管理を行う対象を <see cref="IBackgroundWorker"/> クラスで受け持つことを説明するクラスです。</para>
    /// </summary>
    internal class BackgroundWorkerPercentProgress
    {
        /// <summary>
        /// Subscribed only by the parent that created this node, so a child never reports to the
        /// owner directly.
        /// </summary>
        private event EventHandler ProgressUpdate;

        private int percentProgress;

        private readonly IBackgroundWorker owner;

        /// <summary>
        /// Maps each child to its weight in percent of this node; the weights are not checked to
        /// sum to 100.
        /// </summary>
        private readonly Dictionary<BackgroundWorkerPercentProgress, int> children = new Dictionary<BackgroundWorkerPercentProgress, int>();

        /// <summary>
        /// <see cref="BackgroundWorkerPercentProgress"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="owner">親となる <see cref="IBackgroundWorker"/> クラスのインスタンス</param>
        public BackgroundWorkerPercentProgress(IBackgroundWorker owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 親となる <see cref="IBackgroundWorker"/> クラスのインスタンスを取得します。
        /// </summary>
        public IBackgroundWorker Owner
        {
            get
            {
                return this.owner;
            }
        }

        /// <summary>
        /// <see cref="IBackgroundWorker.Canceled"/> を取得します。
        /// </summary>
        public bool Canceled
        {
            get
            {
                return this.owner.Canceled;
            }
        }

        /// <summary>
        /// 進捗状況を数値で示す値を取得します。
        /// </summary>
        public int PercentProgress
        {
            get
            {
                return this.percentProgress;
            }
        }

        /// <summary>
        /// 処理の進捗状況を外部に伝えます。
        /// </summary>
        /// <param name="percentProgress">進捗状況を数値で示す値。0～100を使うことを想定しています。</param>
        public void ReportProgress(int percentProgress)
        {
            this.percentProgress = percentProgress;
            // A child raises the event for its parent; only the root, with no subscriber, reaches
            // the owner.
            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this, EventArgs.Empty);
            }
            else
            {
                this.owner.ReportProgress(this.percentProgress);
            }
        }

        /// <summary>
        /// 全体の一部分の進捗管理対象のアイテムを追加します。
        /// </summary>
        /// <param name="percent">追加するアイテムに対して全体の進捗では占める割合</param>
        /// <returns>生成したアイテム</returns>
        public BackgroundWorkerPercentProgress AddNewChild(int percent)
        {
            // The child shares this node's owner, so its Canceled reflects the same worker.
            BackgroundWorkerPercentProgress result = new BackgroundWorkerPercentProgress(this.owner);
            result.ProgressUpdate += delegate
                                         {
                                             // Weighted sum divided by 100 with integer
                                             // truncation. For weights 30 and 70 at 50% and 20%, p
                                             // = 1500 + 1400 = 2900 and this node reports 29.
                                             int p = 0;
                                             foreach (var v in this.children.Keys)
                                             {
                                                 p += this.children[v] * v.PercentProgress;
                                             }
                                             ReportProgress(p / 100);
                                         };
            // Each child is a new object, so Add never meets a duplicate key.
            this.children.Add(result, percent);
            return result;
        }
    }
}
