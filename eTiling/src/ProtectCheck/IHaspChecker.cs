/*
 * Contract for licence checks: two boolean tests, each taking an int code and a platform number,
 * on an object that is disposed when no longer needed.
 */
namespace eTiling.ProtectCheck {
  using System;


  /// <summary>
  /// IHaspChecker
  /// </summary>
  internal interface IHaspChecker : IDisposable {
    bool CheckHasp( int nAppType, int nPlatform );
    bool CheckOption( int nOption, int nPlatform );
  }
}
