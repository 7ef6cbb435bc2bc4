/*
 * Answers license questions from an ini file named $Hasp next to the executable instead of from a
 * device. When the file is missing, or its Hasp/All key is true, every check passes. Otherwise
 * CheckHasp and CheckOption read comma-separated lists from the file again on each call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MiraTo.Profile;

namespace eTiling.ProtectCheck
{
  /// <summary>
  /// デバッグ用Haspチェッカー
  /// </summary>
  internal class DebugHaspChecker : IHaspChecker
  {
    private readonly string haspFilePath;
    private readonly bool haspFileDisable;

    public DebugHaspChecker()
    {
      // iniファイルパス
      string sExePath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
      haspFilePath = Path.Combine(sExePath, @"$Hasp");
      if (File.Exists(haspFilePath))
      {
        // ファイルが存在したら設定を読み込んでおく
        bool disable = new Ini(haspFilePath).GetValue("Hasp", "All", false);
        haspFileDisable = disable;
      }
      else
      { // ファイルが無かったらチェックを無効化しておく
        haspFileDisable = true;
      }
    }

    public void Dispose()
    {
    }

    public bool CheckHasp(int nAppType, int nPlatform)
    {
      if (haspFileDisable)
      {
        return true;
      }

      // Codes are read as hexadecimal, so "21" matches 0x21. Entries that cannot be parsed are
      // skipped.
      string[] codes = new Ini(haspFilePath).GetValue("Hasp", "Code", "").Split(',');
      foreach (string code in codes)
      {
        int nCode = 0;
        try
        {
          nCode = Convert.ToInt32(code.Trim(), 16);
        }
        catch
        {
          continue;
        }
        if (nCode == nAppType)
        {
          return true;
        }
      }
      return false;
    }

    public bool CheckOption(int nOption, int nPlatform)
    {
      if (haspFileDisable)
      {
        return true;
      }

      // Options are compared as decimal text after trimming, unlike the hexadecimal codes above,
      // so " 30" matches 30.
      string[] options = new Ini(haspFilePath).GetValue("Hasp", "Option", "").Split(',');
      foreach (string option in options)
      {
        if (option.Trim() == nOption.ToString())
        {
          return true;
        }
      }
      return false;
    }
  }
}
