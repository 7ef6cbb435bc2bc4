/*
 * Wraps a HaspEx instance set up for the dongle, the network license or both. Each answer is
 * cached per application type and per option, so the device is asked at most once per code for the
 * lifetime of the instance. The three license file paths depend on the static flag set by
 * Initialize, which must be called before construction for the paths to use it. Exceptions from
 * initialization and from checks are swallowed, and a failed check counts as no license.
 */
using System.Collections.Generic;
using MiraTo;
using System.Windows.Forms;

namespace eTiling.ProtectCheck
{
  class HaspChecker : IHaspChecker
  {
    /// <summary>
    /// ＷｉｎＲＯＯＦ用ネットワークライセンスファイル名
    /// </summary>
    private const string WinROOFLicenseFile = "License_WinROOF.ini";
    /// <summary>
    /// ｅ－ＴｉｌｉｎｇブラシＵＩ用ネットワークライセンスファイル名
    /// </summary>
    private const string eTilingLicenseFile = "License_e-Tiling.ini";
    /// <summary>
    /// MIRILIOMeasurePlus用ネットワークライセンスファイル名
    /// </summary>   
    private const string MIRILIOMeasurePlusLicenseFile = "License_MIRILIOMeasurePlus.ini";

    // WinROOFのCloud版対応
    /// <summary>Cloud版判定</summary>   
    private static bool isWinROOFCloud = false;

    /// <summary>
    /// MiraTo.Hasp
    /// </summary>
    private HaspEx hasp;

    /// <summary>
    /// Caches false results too. Once a check fails, this instance keeps answering false for that
    /// code, even if a license becomes available later.
    /// </summary>
    private Dictionary<int, bool> appTypes = new Dictionary<int, bool>();
    private Dictionary<int, bool> options = new Dictionary<int, bool>();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="checkUsb">ドングルをチェックする</param>
    /// <param name="checkNet">LANライセンスをチェックする</param>
    public HaspChecker(bool checkUsb, bool checkNet)
    {
      // Hasp初期化
      this.hasp = new HaspEx();
      this.hasp.LicenseFile1 = WinROOFNetLicenseFilePath;
      this.hasp.LicenseFile2 = ETilingNetLicenseFilePath;
      this.hasp.LicenseFile3 = MIRILIOMeasurePlusNetLicenseFilePath;
      // When both flags are false, HaspType is not assigned and keeps the HaspEx default.
      if (checkUsb && checkNet)
      {
        this.hasp.HaspType = JaldanixHaspTypes.All;
      }
      else if (checkUsb)
      {
        this.hasp.HaspType = JaldanixHaspTypes.UsbOnly;
      }
      else if (checkNet)
      {
        this.hasp.HaspType = JaldanixHaspTypes.NetworkOnly;
      }
      this.hasp.Folder = Application.StartupPath;
      // ドングルのチェック
      try
      {
        // A failure here is ignored. Later checks still go to HaspEx and give false if they throw.
        hasp.Initialize();
      }
      catch
      {
      } // 初期化はできなくてもエラーを返さない
    }

    /// <summary>
    /// After this, hasp is null. A check for a code that is not cached then throws inside its try
    /// block, reports false and caches that false.
    /// </summary>
    public void Dispose()
    {
      if (this.hasp != null)
      {
        this.hasp.Dispose();
        this.hasp = null;
      }
    }

    /// <summary>
    /// ＷｉｎＲＯＯＦ用ネットワークライセンスファイルパス
    /// </summary>
    public static string WinROOFNetLicenseFilePath
    {
      get
      {
        // Picks the cloud lookup or the regular lookup of the same file name, based on the static
        // flag.
        if (isWinROOFCloud)
        {
          return HaspEx.GetNetLicenceFilePathForCloudVersion(WinROOFLicenseFile);
        }
        else
        {
          return HaspEx.GetNetLicenceFilePath(WinROOFLicenseFile);
        }
      }
    }
    /// <summary>
    /// ｅ－ＴｉｌｉｎｇブラシＵＩ用ネットワークライセンスファイルパス
    /// </summary>
    public static string ETilingNetLicenseFilePath
    {
      get
      {
        if (isWinROOFCloud)
        {
          return HaspEx.GetNetLicenceFilePathForCloudVersion(eTilingLicenseFile);
        }
        else
        {
          return HaspEx.GetNetLicenceFilePath(eTilingLicenseFile);
        }
      }
    }
    /// <summary>
    /// MIRILIOMeasurePlus用ネットワークライセンスファイルパス
    /// </summary>
    public static string MIRILIOMeasurePlusNetLicenseFilePath
    {
      get
      {
        if (isWinROOFCloud)
        {
          return HaspEx.GetNetLicenceFilePathForCloudVersion(MIRILIOMeasurePlusLicenseFile);
        }
        else
        {
          return HaspEx.GetNetLicenceFilePath(MIRILIOMeasurePlusLicenseFile);
        }
      }
    }


    // WinROOFのCloud版対応
    public static void Initialize(bool isWinROOFCloud)
    {
      // Affects only the license file paths of HaspChecker instances created after this call.
      HaspChecker.isWinROOFCloud = isWinROOFCloud;
    }

    public bool CheckHasp(int nAppType, int nPlatform)
    {
      bool returnValue;
      if (appTypes.TryGetValue(nAppType, out returnValue))
      {
        return returnValue;
      }

      try
      {
        // Only Result.OK counts as licensed.
        returnValue = hasp.IsEnableAppType(nAppType) == HaspEx.Result.OK;
      }
      catch
      {
        returnValue = false;
      }
      appTypes.Add(nAppType, returnValue);
      return returnValue;
    }

    public bool CheckOption(int nOption, int nPlatform)
    {
      bool returnValue;
      if (options.TryGetValue(nOption, out returnValue))
      {
        return returnValue;
      }

      try
      {
        // The boolean from HaspEx.Check is used as it is, and any exception counts as false.
        returnValue = hasp.Check(nOption);
      }
      catch
      {
        returnValue = false;
      }
      options.Add(nOption, returnValue);
      return returnValue;
    }
  }
}
