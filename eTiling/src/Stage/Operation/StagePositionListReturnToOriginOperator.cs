/*
 * Contract for an operation that runs to completion with a progress reporter and returns one of
 * four outcomes: Success, Error, Timeout or Cancel.
 */
namespace eTiling.Stage.Operation {
  internal interface IReturnToOriginOperator {
    ReturnToOriginOperatorResult Execute( BackgroundWorkerPercentProgress progress );
  }


  internal enum ReturnToOriginOperatorResult {
    Success,
    Error,
    Timeout,
    Cancel,
  }
}
