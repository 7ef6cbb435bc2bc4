/*
 * Homes the stage one axis at a time by sending a per-axis command and polling a status reply,
 * then sets the stored position to zero. The constructor collects only the axes whose configured
 * index is zero or greater, in X, Y, Z order. The public Execute splits the progress bar into one
 * child per axis and runs the per-axis Execute for each in turn, stopping at the first result that
 * is not Success. The per-axis Execute sends the command and hands off to WatchStatus, which polls
 * until the axis reports done, the user cancels, or 60 s pass. Every stage call goes through
 * progress.Owner.Invoke, so the worker thread never calls the stage directly.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace eTiling.Stage.Operation
{
    class QTReturnToOriginByPushingForceOperator : IReturnToOriginOperator
    {
        /// <summary>
        /// Milliseconds to sleep between status polls in WatchStatus.
        /// </summary>
        const int StatusCheckInterval = 200;
        /// <summary>
        /// Milliseconds WatchStatus waits for one axis before it returns Timeout.
        /// </summary>
        const int Timeout = 60000;

        readonly IStageController stage;
        readonly short[] axes;

        public QTReturnToOriginByPushingForceOperator(IStageController stage, StageAxisSettings axisSettings, StageProperties props)
        {
            this.stage = stage;
            // An axis index below zero leaves that axis out, so axes can hold zero to three
            // entries.
            var axisList = new List<short>();
            if (axisSettings.AxisX >= 0)
            {
                axisList.Add(axisSettings.AxisX);
            }
            if (axisSettings.AxisY >= 0)
            {
                axisList.Add(axisSettings.AxisY);
            }
            if (axisSettings.AxisZ >= 0)
            {
                axisList.Add(axisSettings.AxisZ);
            }
            axes = axisList.ToArray();
        }

        public ReturnToOriginOperatorResult Execute(BackgroundWorkerPercentProgress progress)
        {
            // Sends the same "C:0000" command that the per-axis finally block sends, before any
            // axis is started.
            progress.Owner.Invoke(new MethodInvoker(() =>
            {
                stage.SendData("C:0000");
            }));

            var childProgressList = new List<BackgroundWorkerPercentProgress>();
            foreach (var axis in axes)
            {
                // Integer division gives each child an equal share, so with three axes each child
                // gets 33.
                childProgressList.Add(progress.AddNewChild(100 / axes.Length));
            }
            for (int i = 0; i < axes.Length; ++i)
            {
                var axis = axes[i];
                var childprogress = childProgressList[i];
                var result = Execute(axis, childprogress);
                if (result != ReturnToOriginOperatorResult.Success)
                {
                    return result;
                }
            }

            // Only runs after every axis succeeded. A return of zero or less from SetStagePosition
            // counts as an error.
            var ret = -1;
            progress.Owner.Invoke(new MethodInvoker(() =>
            {
                ret = stage.SetStagePosition(0, 0, 0);
            }));
            if (ret <= 0)
            {
                return ReturnToOriginOperatorResult.Error;
            }

            progress.ReportProgress(100);
            return ReturnToOriginOperatorResult.Success;
        }

        ReturnToOriginOperatorResult Execute(short axis, BackgroundWorkerPercentProgress progress)
        {
            try
            {
                // Builds a four-character code after "C:" with a 1 in the digit for this axis.
                // Axis 0 gives "C:0001", axis 1 gives "C:0010" and axis 2 gives "C:0100".
                var command = $"C:0{(axis == 2 ? 1 : 0)}{(axis == 1 ? 1 : 0)}{(axis == 0 ? 1 : 0)}";
                var ret = -1;
                progress.Owner.Invoke(new MethodInvoker(() =>
                {
                    ret = stage.SendData(command);
                }));
                if (ret <= 0)
                {
                    return ReturnToOriginOperatorResult.Error;
                }

                var result = WatchStatus(axis, progress);
                if (result == ReturnToOriginOperatorResult.Success)
                {
                    progress.ReportProgress(100);
                }
                return result;
            }
            finally
            {
                // Runs on every exit path, including errors, timeouts and cancels, so "C:0000" is
                // always sent after the axis attempt.
                progress.Owner.Invoke(new MethodInvoker(() =>
                {
                    stage.SendData("C:0000");
                }));
            }
        }

        ReturnToOriginOperatorResult WatchStatus(short axis, BackgroundWorkerPercentProgress progress)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // Cancel is checked before each sleep, so a cancel is noticed within about one
            // interval.
            while (stopwatch.ElapsedMilliseconds < Timeout)
            {
                if (progress.Canceled)
                {
                    return ReturnToOriginOperatorResult.Cancel;
                }
                System.Threading.Thread.Sleep(StatusCheckInterval);

                ReturnToOriginOperatorResult? result = null;
                progress.Owner.Invoke(new MethodInvoker(() =>
                {
                    // A failed "Y:" send ends the wait with Error. A failed receive, or a reply
                    // without the expected flag, leaves result null and the loop keeps polling.
                    if (stage.SendData("Y:") <= 0)
                    {
                        result = ReturnToOriginOperatorResult.Error;
                        return;
                    }
                    var data = "";
                    var receiveStatus = -1;
                    if (stage.ReceiveData(ref data, ref receiveStatus) > 0)
                    {
                        // The reply must be exactly four characters. Index 3 - axis mirrors the
                        // command layout, so axis 0 checks the last character and axis 2 checks
                        // the second.
                        if (data != null && data.Length == 4 && data[3 - axis] == '1')
                        {
                            result = ReturnToOriginOperatorResult.Success;
                            return;
                        }
                    }
                    result = null;
                }));
                if (result != null)
                {
                    return result.Value;
                }
            }
            return ReturnToOriginOperatorResult.Timeout;
        }
    }

}
