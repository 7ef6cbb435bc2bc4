/*
 * Answers the program's license questions through one static IHaspChecker chosen in the static
 * constructor. Free makes most checks return true. The application license is granted by
 * eTilingCode or by any code in a list of WinROOF* codes, with the regular or cloud list chosen by
 * ApplicationInfo.WinROOFisCloud. Most option properties first accept certain application codes
 * and then fall back to an option code. Uninitialize disposes the checker.
 */
using System.IO;
using System.Windows.Forms;
using MiraTo.Profile;

namespace eTiling.ProtectCheck
{
  internal static class ProtectChecker
  {
    // アプリケーションタイプ
    private const byte eTilingCode = 0x21;      //  33

    // ＷｉｎＲＯＯＦ複合版ドングル対応
    private const byte WinROOFFree = 0x3E;
    private const byte WinROOFFull = 0x3F;
    private const byte WinROOF3D = 0x32;
    private const byte WinROOF = 0x30;
    private const byte WinROOFLight = 0x31;
    private const byte WinROOFMinimum = 0x33;
    // WinROOFのCloud版対応
    private const byte WinROOFFullCloud    = 0x6f;   // 111 複合版(FULL)
    private const byte WinROOF3DCloud      = 0x62;   //  98 3D
    private const byte WinROOFCloud        = 0x60;   //  96 ２次元標準版
    private const byte WinROOFLightCloud   = 0x61;   //  97 ２次元機能限定版
    private const byte WinROOFMinimumCloud = 0x63;   //  99 ２次元最小版

    // オプションタイプ
    private const int D2Measure           = 32;
    private const int LiveOption          = 30;       // ライブ表示
    private const int AutoStageOption     = 32;       // オートステージ
    private const int FocusOption         = 31;       // ２次元オートフォーカス
    private const int D3Option            = 35;       // ３Ｄ対応
    private const int MicroscopeOption    = 13;       // マイクロスコープ
    private const int KeyenceFileReadOption = 81;     // Keyenceファイル読み込み
    private const int OlympusFileReadOption = 82;     // Olympusファイル読み込み
    /// <summary>
    /// Set once in the static constructor and read only by HasWinROOFLicense.
    /// </summary>
    private static readonly bool isD2MeasureInstaInstalled;

    /// <summary>
    /// Once Free is called, any property that checks this returns true without asking the checker.
    /// HasMicroscopeOption and the two file-read options do not check it.
    /// </summary>
    private static bool isFree = false;
    /// <summary>
    /// Hasp使用判定（ここだけで使用）
    /// </summary>
    private static IHaspChecker haspChecker;

    static ProtectChecker()
    {
      isD2MeasureInstaInstalled = false;
      string[] installDirs = new string[] {
        @"C:\Program Files\WELLATEC\2D Measure\AppTitle.txt",
        @"C:\Program Files (x86)\HIROX\2D Measure\AppTitle.txt" };
      // Only the first listed file that exists is read. The flag is true only when that file's
      // first line equals the expected text exactly.
      foreach(var path in installDirs)
      {
        if(File.Exists(path))
        {
          using(var reader = new StreamReader(path))
          {
            isD2MeasureInstaInstalled = ( reader.ReadLine() == "2D Measure" );
          }
          break;
        }
      }

      // mode is 0, so no message box appears and case 0 runs.
      int mode = 0;
      if (mode != 0)
      {
        MessageBox.Show("テスト用 Hasp Free!!");
      }
      switch (mode)
      {
        case 0:
          // Tries the dongle only first, then the network only. If neither gives an application
          // license, it goes back to a dongle-only checker so that later calls always have a
          // checker. HasApplicationLicense reads haspChecker, so each probe uses the instance just
          // assigned. The static constructor runs on first use of any member, including Free, so
          // this probing always happens.
          haspChecker = new HaspChecker(true, false);
          if (!HasApplicationLicense)
          {
            haspChecker.Dispose();
            haspChecker = new HaspChecker(false, true);
            if (!HasApplicationLicense)
            {
              haspChecker.Dispose();
              haspChecker = new HaspChecker(true, false);
            }
          }
          break;
        case 1:
          haspChecker = new HaspNoChecker();
          break;
        case 2:
          haspChecker = new DebugHaspChecker();
          break;
      }
    }

    public static bool HasApplicationLicense
    {
      get
      {
        if (HasWinROOFLicense) return true;
        if (HasETilingLicense) return true;
        return false;
      }
    }

    private static bool HasETilingLicense
    {
      get
      {
        if (isFree) return true;
        return haspChecker.CheckHasp(eTilingCode, 0);
      }
    }

    public static bool HasWinROOFLicense
    {
      get
      {
        if (isFree) return true;

        int[] appTypes;

        // This flag picks the code list. It is separate from HaspChecker.Initialize, which only
        // changes license file paths.
        if (!ApplicationInfo.WinROOFisCloud)
        {
          appTypes = new int[] { WinROOFFree, WinROOFFull, WinROOF3D, WinROOF, WinROOFLight, WinROOFMinimum };
        }
        else
        {
          appTypes = new int[] { WinROOFFullCloud, WinROOF3DCloud, WinROOFCloud, WinROOFLightCloud, WinROOFMinimumCloud };
        }

        // Stops at the first code the checker accepts. HaspChecker caches each result.
        foreach (int appType in appTypes)
        {
          if (haspChecker.CheckHasp(appType, 0)) return true;
        }

        // Application code 32 counts only when the install check in the static constructor
        // succeeded.
        if(haspChecker.CheckHasp(32, 0) && isD2MeasureInstaInstalled)
        {
          return true;
        }

        return false;
      }
    }
    /// <summary>ライブ使用許可</summary>
    public static bool HasLiveOption
    {
      get
      {
        if (isFree) return true;
        return haspChecker.CheckOption(LiveOption, 0);
      }
    }
    /// <summary>オートフォーカス使用許可</summary>
    public static bool HasFocusOption
    {
      get
      {
        if (isFree) return true;
        return haspChecker.CheckOption(FocusOption, 0);
      }
    }

    /// <summary>オート関連機能使用許可</summary>
    public static bool HasAutoOption
    {
      get
      {
        if (isFree) return true;

        // WinROOFのオートライセンスならオートは使える
        int[] appTypes;

        if (!ApplicationInfo.WinROOFisCloud)
        {
          // Only these codes grant the auto features. Without one of them, the AutoStageOption
          // option decides.
          appTypes = new int[] { WinROOFFree, WinROOFFull };
        }
        else
        {
          appTypes = new int[] { WinROOFFullCloud };
        }

        foreach (int appType in appTypes)
        {
          if (haspChecker.CheckHasp(appType, 0)) return true;
        }

        return haspChecker.CheckOption(AutoStageOption, 0);
      }
    }

    /// <summary>３Ｄ使用許可</summary>
    public static bool Has3DOption
    {
      get
      {
        if (isFree) return true;

        // Non-product builds get no 3D here, unless Free was called, because isFree is checked
        // first.
        if (ApplicationProductLevel.IsNonProduct)
        {
            return false;
        }
        int[] appTypes;

        if (!ApplicationInfo.WinROOFisCloud)
        {
          appTypes = new int[] { WinROOFFree, WinROOFFull, WinROOF3D };
        }
        else
        {
          appTypes = new int[] { WinROOFFullCloud, WinROOF3DCloud };
        }

        // WinROOFの3Dのライセンスなら3Dは使える
        foreach (int appType in appTypes)
        {
          if (haspChecker.CheckHasp(appType, 0)) return true;
        }

        return haspChecker.CheckOption(D3Option, 0);
      }
    }

    public static bool HasMicroscopeOption
    {
      get
      {
        return haspChecker.CheckOption(MicroscopeOption, 0);
      }
    }

    public static bool HasKeyenceFileReadOption
    {
      get
      {
        return haspChecker.CheckOption(KeyenceFileReadOption, 0);
      }
    }
    public static bool HasOlympusFileReadOption
    {
      get
      {
        return haspChecker.CheckOption(OlympusFileReadOption, 0);
      }
    }
    
    public static void Uninitialize()
    {
      // Nothing creates the checker again, because the static constructor does not run twice.
      // Afterwards, any property that reaches haspChecker throws a NullReferenceException, unless
      // isFree returns true first.
      if (haspChecker != null)
      {
        haspChecker.Dispose();
        haspChecker = null;
      }
    }

    public static void Free()
    {
      // There is no way to set isFree back to false.
      isFree = true;
    }
  }
}
