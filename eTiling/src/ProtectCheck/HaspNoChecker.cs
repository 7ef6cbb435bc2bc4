/*
 * Reports every application type and option as licensed and holds nothing that needs releasing.
 */
namespace eTiling.ProtectCheck
{
  /// <summary>
  /// チェックなしHaspチェッカー
  /// </summary>
  class HaspNoChecker : IHaspChecker
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public HaspNoChecker()
    {
    }

    public void Dispose()
    {
    }

    public bool CheckHasp(int nAppType, int nPlatform)
    {
      return true;
    }

    public bool CheckOption(int nOption, int nPlatform)
    {
      return true;
    }
  }
}
