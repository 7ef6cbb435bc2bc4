/*
 * Answers licence questions for the rest of the program by asking the hardware-key library,
 * through the nested HaspChecker, about application type numbers and option numbers. The static
 * constructor runs once before first use and sets isD2MeasureInstaInstalled from the first line of
 * the first title file that exists; this flag gates one of the WinROOF licence paths. After
 * FreeHasp is called, every property except HasMicroscopeOption returns true, and nothing clears
 * that flag again. Each property read calls the key checks again, so results are not cached.
 */
#region "use"
using System.IO;
using MiraTo.Imaging;
#endregion

namespace eTiling {
    internal static class ApplicationHasp {
        #region "private static readonly"
        private static readonly bool isD2MeasureInstaInstalled = false;
        #endregion

        #region "s'tor"
        static ApplicationHasp() {
            // Only the first path that exists is read. The break stops the loop even when that
            // file's first line does not match, so the second path is then never tried.
            var path = new string[] { @"C:\Program Files\WELLATEC\2D Measure\AppTitle.txt", @"C:\Program Files (x86)\HIROX\2D Measure\AppTitle.txt" };

            foreach (var p in path) {
                if (File.Exists(p)) {
                    using (var sr = new StreamReader(p)) {
                        var readTile = sr.ReadLine();
                        // ReadLine returns null for an empty file, which compares unequal and
                        // leaves the flag false.
                        isD2MeasureInstaInstalled = readTile == "2D Measure";
                    }
                    break;
                }
            }
        }
        #endregion

        #region "private static member"
        private static bool isFree;
        #endregion

        #region "public static readonly property"
        public static bool HasApplicationLicense {
            get {
                // FreeHasp's flag is checked before any key call, so granting everything costs no
                // library call.
                if (isFree) {
                    return true;
                }

                return HaspChecker.CheckHasp((int)AppTypeNo.MIRATO, 0);
            }
        }

        public static bool HasWinROOFLicense {
            get {
                if (isFree) {
                    return true;
                }

                // The types are tried in order and the first success returns, so the order changes
                // how many calls are made but not the result.
                if (HaspChecker.CheckHasp((int)AppTypeNo.WINROOF, 0)) {
                    return true;
                }

                if (HaspChecker.CheckHasp((int)AppTypeNo.WINROOF3D, 0)) {
                    return true;
                }

                if (HaspChecker.CheckHasp((int)AppTypeNo.WINROOF3DPRE, 0)) {
                    return true;
                }

                // This key type counts only when the title file matched too.
                if (HaspChecker.CheckHasp((int)AppTypeNo.INSPECTION_IS3_NIKON, 0) && isD2MeasureInstaInstalled) {
                    return true;
                }

                return false;
            }
        }

        public static bool HasLiveOption {
            get {
                if (isFree) {
                    return true;
                }

                return HaspChecker.CheckOption((int)OptionNo.LIVE, 0);
            }
        }

        public static bool HasFocusOption {
            get {
                if (isFree) {
                    return true;
                }

                return HaspChecker.CheckOption((int)OptionNo.FOCUS, 0);
            }
        }

        public static bool HasAutoOption {
            get {
                if (isFree) {
                    return true;
                }

                return HaspChecker.CheckOption((int)OptionNo.INSPECTION_IS3_NIKON, 0);
            }
        }

        public static bool Has3DOption {
            get {
                if (isFree) {
                    return true;
                }

                // Non-product builds deny the 3D option even if a key would allow it, but isFree,
                // checked first, still overrides that.
                if (ApplicationProductLevel.IsNonProduct) {
                    return false;
                }

                if (HaspChecker.CheckHasp((int)AppTypeNo.WINROOF3DPRE, 0)) {
                    return true;
                }

                return HaspChecker.CheckOption((int)OptionNo.EXTERIOR, 0);
            }
        }

        /// <summary>
        /// There is no isFree check here, so FreeHasp does not grant this option.
        /// </summary>
        public static bool HasMicroscopeOption {
            get {
                return HaspChecker.CheckOption((int)OptionNo.MEASURE_FUNCTION, 0);
            }
        }
        #endregion

        /// <summary>
        /// There is no counterpart that clears the flag, so the grant lasts for the rest of the
        /// process.
        /// </summary>
        public static void FreeHasp() {
            isFree = true;
        }

        #region " hasp api wrapper "
        private static class HaspChecker {
            /// <summary>
            /// Application checks treat a return of 0 as success, while option checks treat a
            /// return of 1 as success. Every caller shown passes 0 as the platform.
            /// </summary>
            public static bool CheckHasp(int nAppType, int nPlatform) {
                return JaldanixCommon.chk_hasp(nAppType, nPlatform) == 0;
            }
            public static bool CheckOption(int nOption, int nPlatform) {
                return JaldanixCommon.chk_option(nOption, nPlatform) == 1;
            }
        }
        #endregion
    }
}
