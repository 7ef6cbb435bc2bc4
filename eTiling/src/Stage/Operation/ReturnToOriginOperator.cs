/*
 * Homes the stage with a single origin-move command, then polls whether the stage is still running
 * until it reports stopped. Polling waits props.WaitForWatchStage ms between checks and gives up
 * after 60 s. Every stage call goes through progress.Owner.Invoke.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace eTiling.Stage.Operation
{
    class ReturnToOriginOperator : IReturnToOriginOperator
    {
        const int Timeout = 60000;

        IStageController stage;
        StageProperties props;

        public ReturnToOriginOperator(IStageController stage, StageProperties props)
        {
            this.stage = stage;
            this.props = props;
        }

        public ReturnToOriginOperatorResult Execute(BackgroundWorkerPercentProgress progress)
        {
            {
                var ret = -1;
                progress.Owner.Invoke(new MethodInvoker(() =>
                {
                    ret = stage.SendMoveOriginPosition();
                }));
                // A return of zero or less means the move command was not accepted, so the method
                // stops before any polling.
                if (ret <= 0) return ReturnToOriginOperatorResult.Error;
            }
            
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            while (stopwatch.ElapsedMilliseconds < Timeout)
            {
                if (progress.Canceled)
                {
                    return ReturnToOriginOperatorResult.Cancel;
                }
                Thread.Sleep(props.WaitForWatchStage);

                var error = false;
                var ret = -1;
                progress.Owner.Invoke(new MethodInvoker(() =>
                {
                    // An exception thrown inside the invoked delegate is caught there and turned
                    // into a flag. The worker thread then returns Error instead of the exception
                    // escaping through Invoke.
                    try
                    {
                        ret = stage.SendIsStageRunningEx();
                    }
                    catch (Exception)
                    {
                        error = true;
                    }
                }));
                if (error)
                {
                    return ReturnToOriginOperatorResult.Error;
                }

                // Only a return of exactly 0 means the move is done. Any other value, negative
                // ones included, keeps the loop polling.
                if (ret == 0)
                {
                    progress.ReportProgress(100);
                    return ReturnToOriginOperatorResult.Success;
                }
            }
            return ReturnToOriginOperatorResult.Timeout;
        }
    }
}
