/*
 * Produces one native blend distance image per rectangle in imageBounds, handed out strictly in
 * index order through GetNextBlendDistanceImage or discarded through Skip. With maxProcessCount
 * above zero, Start queues up to that many thread-pool workers, and worker k builds indices k,
 * k+N, k+2N and so on, where N is the worker count. A worker produces one image, parks it in that
 * index's Dataset, and waits on its release event until the consumer takes the image before
 * building the next one. Terminate, which Dispose calls, wakes and joins the workers and frees any
 * images nobody took. With no workers, each image is built on the caller's thread when requested.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;

using MiraTo.Imaging;

namespace eTiling.Core
{
    internal class BlendDistanceImageCreator : IDisposable
    {
        /// <summary>
        /// Per-worker startup data: the first index the worker builds, the event that lets it build
        /// its next image, and the event it signals when its loop ends.
        /// </summary>
        private class CreateBlendDistanceImageArgs
        {
            public int ProcessNum;
            public ManualResetEvent ReleaseEvent;
            public ManualResetEvent FinishEvent;
        }

        /// <summary>
        /// One slot per image index, filled by a worker and emptied by the consumer; ReleaseEvent
        /// is assigned by the producing worker so the consumer knows which worker to wake after
        /// taking the image.
        /// </summary>
        private class Dataset : IDisposable
        {
            public IntPtr DistaceImage = IntPtr.Zero;
            public ManualResetEvent CompletedEvent = new ManualResetEvent(false);
            public ManualResetEvent ReleaseEvent;

            public void Dispose()
            {
                if (CompletedEvent != null)
                {
                    CompletedEvent.Close();
                    CompletedEvent = null;
                }
                // Frees the native image only if it was never handed out;
                // GetNextBlendDistanceImage zeroes the handle before disposing, so the caller
                // keeps ownership of images it received.
                if (DistaceImage != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(DistaceImage);
                    DistaceImage = IntPtr.Zero;
                }
            }
        }
        
        /// <summary>
        /// A maxProcessCount of zero or less makes Start create no workers, and every image is then
        /// built on demand in the calling thread.
        /// </summary>
        public BlendDistanceImageCreator(Rectangle[] imageBounds, int distanceMapDirection, int maxProcessCount)
        {
            this.imageBounds = imageBounds;
            this.distanceMapDirection = distanceMapDirection;
            this.maxProcessCount = maxProcessCount;
        }

        public void Dispose()
        {
            this.Terminate();
        }

        public void Start()
        {
            this.current = 0;
            if (this.maxProcessCount <= 0) return;

            this.datasetList = new Dataset[this.imageBounds.Length];
            for (var i = 0; i < this.datasetList.Length; i++)
            {
                var dataset = new Dataset();
                this.datasetList[i] = dataset;
            }

            // Never more workers than images: for example 8 allowed workers and 3 bounds give 3
            // workers, each building exactly one image.
            this.totalProcessCount = Math.Min(this.maxProcessCount, this.datasetList.Length);
            this.releaseEvents = new ManualResetEvent[this.totalProcessCount];
            this.threadFinishEvents = new ManualResetEvent[this.totalProcessCount];
            for (var i = 0; i < totalProcessCount; i++)
            {
                // Created signaled so each worker builds its first image at once without waiting
                // for the consumer.
                this.releaseEvents[i] = new ManualResetEvent(true);
                this.threadFinishEvents[i] = new ManualResetEvent(false);
            }

            for (var i = 0; i < totalProcessCount; i++)
            {
                var arg = new CreateBlendDistanceImageArgs();
                arg.ProcessNum = i;
                arg.ReleaseEvent = this.releaseEvents[i];
                arg.FinishEvent = this.threadFinishEvents[i];
                // The lambda ignores the pool's state object and passes the captured arg instead.
                ThreadPool.QueueUserWorkItem((object obj) => { CreateBlendDistanceImageLoop(arg); });
            }
        }

        public void Terminate()
        {
            // Nothing to tear down when no workers were started or teardown already ran;
            // totalProcessCount is reset to 0 at the end for the same reason.
            if (this.totalProcessCount <= 0)
                return;

            if (this.isTerminated) return;
            this.isTerminated = true;

            // Workers blocked on their release event need a wake-up to see isTerminated and leave
            // their loops.
            foreach (var even in this.releaseEvents)
            {
                even.Set();
            }

            // Waiting for every worker to finish before freeing datasets keeps a worker from
            // writing into a slot that is being disposed.
            foreach (var even in this.threadFinishEvents)
            {
                even.WaitOne();
                even.Close();
            }
            this.threadFinishEvents = null;

            foreach (var even in this.releaseEvents)
            {
                even.Close();
            }
            this.releaseEvents = null;

            foreach (var set in this.datasetList)
            {
                if (set == null)
                    continue;
                if (set.DistaceImage != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(set.DistaceImage);
                    set.DistaceImage = IntPtr.Zero;
                }
                // Setting CompletedEvent before disposing the slot releases anything still waiting
                // on it.
                set.CompletedEvent.Set();
                set.Dispose();
            }
            this.datasetList = null;

            this.totalProcessCount = 0;
        }

        public IntPtr GetNextBlendDistanceImage()
        {
            // Synchronous mode builds the image for the current index directly, with no Dataset
            // involved.
            if (this.totalProcessCount <= 0)
            {
                var image2 = this.CreateBlendDistanceImage(this.current);
                this.current++;
                return image2;
            }
            var i = this.current;
            // The using block disposes the slot once it has been consumed; the slot is also
            // cleared from datasetList, so each index can be taken only once.
            using (var dataset = this.datasetList[i])
            {
                try
                {
                    // Blocks until the worker assigned to this index has stored its image.
                    dataset.CompletedEvent.WaitOne();
                    this.current++;
                    var image = dataset.DistaceImage;
                    // Zeroing the handle moves ownership to the caller and keeps Dataset.Dispose
                    // from freeing the returned image.
                    dataset.DistaceImage = IntPtr.Zero;
                    return image;
                }
                finally
                {
                    // Waking the producing worker in finally lets it move on to its next index
                    // even if the wait above throws.
                    dataset.ReleaseEvent.Set();
                    this.datasetList[i] = null;
                }
            }
        }

        /// <summary>
        /// 不要な結果を破棄します
        /// </summary>
        public void Skip()
        {
            // In synchronous mode no image exists yet, so advancing the index is enough; the
            // skipped image is never built.
            if (this.totalProcessCount <= 0)
            {
                this.current++;
                return;
            }
            var image = IntPtr.Zero;
            try
            {
                image = this.GetNextBlendDistanceImage();
            }
            finally
            {
                // In threaded mode the skipped image has already been computed, so it is taken in
                // order and freed at once.
                JaldanixCommon.JaldanixFreeImageData(image);
            }
        }
        
        private Rectangle[] imageBounds;
        private int distanceMapDirection;
        private Dataset[] datasetList;
        private int maxProcessCount;
        private int totalProcessCount;
        private int current;
        private ManualResetEvent[] releaseEvents;
        private ManualResetEvent[] threadFinishEvents;
        private bool isTerminated;

        private void CreateBlendDistanceImageLoop(object args)
        {
            var arg = (CreateBlendDistanceImageArgs)args;
            var processNum = arg.ProcessNum;
            var releaseEvent = arg.ReleaseEvent;
            var finishEvent = arg.FinishEvent;

            // The flag is checked again after the wait because Terminate sets the release event
            // only to wake the worker.
            while (!this.isTerminated)
            {
                releaseEvent.WaitOne();
                if (this.isTerminated)
                {
                    break;
                }

                // Resetting makes the next wait block until GetNextBlendDistanceImage takes this
                // image, so each worker is at most one image ahead of the consumer.
                releaseEvent.Reset();

                var distanceImage = this.CreateBlendDistanceImage(processNum);
                var dataset = this.datasetList[processNum];
                dataset.DistaceImage = distanceImage;
                dataset.ReleaseEvent = releaseEvent;
                dataset.CompletedEvent.Set();

                // Strided assignment: with 3 workers and 7 images, worker 1 builds 1, 4 and then
                // 7, and since 7 is past the last index it stops.
                processNum += this.totalProcessCount;
                if (processNum >= this.datasetList.Length)
                {
                    break;
                }
            }

            finishEvent.Set();
        }

        /// <summary>
        /// Collects the overlap of bounds[num] with every earlier rectangle, in local coordinates,
        /// and passes these as a native JaldanixRect array to JaldanixCreateBlendDistanceImage
        /// together with the rectangle's size and distanceMapDirection.
        /// </summary>
        private IntPtr CreateBlendDistanceImage(int num)
        {
            var image = IntPtr.Zero;

            var bounds = this.imageBounds[num];
            var rectList = new List<JaldanixRect>();
            // Only rectangles with lower indices count, so index 0 always gets an empty overlap
            // list.
            for (var i = 0; i < num; i++)
            {
                var otherBounds = this.imageBounds[i];
                var intersection = Rectangle.Intersect(bounds, otherBounds);
                if (!intersection.IsEmpty)
                {
                    // Converts the overlap to the current image's own coordinates: bounds
                    // (80,0,100,100) and an earlier (0,0,100,100) overlap at (80,0,20,100), which
                    // becomes (0,0,20,100).
                    intersection.Offset(-bounds.Left, -bounds.Top);
                    var rect = new JaldanixRect();
                    rect.X = intersection.X;
                    rect.Y = intersection.Y;
                    rect.Width = (uint)intersection.Width;
                    rect.Height = (uint)intersection.Height;
                    rectList.Add(rect);
                }
            }

            // Unmanaged buffer sized for the collected rectangles; it is freed in finally after
            // the native call returns.
            var mptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(JaldanixRect)) * rectList.Count);
            try
            {
                unsafe
                {
                    var ptr = (JaldanixRect*)mptr.ToPointer();
                    for (var i = 0; i < rectList.Count; i++)
                    {
                        ptr[i] = rectList[i];
                    }
                }

                image = JaldanixProcessing.JaldanixCreateBlendDistanceImage(bounds.Width, bounds.Height, mptr, rectList.Count, this.distanceMapDirection);
            }
            finally
            {
                if (mptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(mptr);
                }
            }

            return image;
        }
    }
}
