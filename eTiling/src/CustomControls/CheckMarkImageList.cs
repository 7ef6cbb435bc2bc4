/*
 * Collects the check mark images from the non-public static properties of the CheckMarkImages
 * resources. It keeps only names ending in the Normal state, keyed by the number in the name.
 * GetImage returns the image for a magnification using the same nearest-lower search as the other
 * image lists.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

namespace eTiling.CustomControls
{
    /// <summary>
    /// チェックマーク画像の設定を取得する静的クラスです。
    /// </summary>
    internal class CheckMarkImageList
    {
        static readonly SortedList<int, Image> checkMarkList;

        static CheckMarkImageList()
        {
            checkMarkList = new SortedList<int, Image>();

            // チェック用画像
            var properties = typeof(Resources.CheckMarkImages).GetProperties(BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var info in properties)
            {
                var cc = new Regex(@"CheckMark([0-9]+)_(.+)");
                var match = cc.Match(info.Name);
                if (match.Success)
                {
                    var magnification = int.Parse(match.Groups[1].Value);
                    var state = match.Groups[2].Value;

                    if (state == "Normal")
                    {
                        // Add throws if two names parse to the same number, for example
                        // CheckMark100_Normal and CheckMark0100_Normal.
                        checkMarkList.Add(magnification, (Image)info.GetValue(null));
                    }
                }
            }
        }

        #region API

        public static Image GetImage(int magnification)
        {
            return SearchImages(checkMarkList, magnification);
        }

        #endregion

        /// <summary>
        /// Uses the exact key, else the largest key below, else the smallest key; past the end it
        /// uses the largest. With keys 100 and 200, a request of 150 gives 100.
        /// </summary>
        private static Image SearchImages(SortedList<int, Image> list, int magnification)
        {
            for (int i = 0; i < list.Keys.Count; i++)
            {
                int key = list.Keys[i];
                if (key == magnification)
                {
                    return list[key];
                }
                if (key > magnification)
                {
                    return list[list.Keys[System.Math.Max(i - 1, 0)]];
                }
            }
            return list[list.Keys[list.Count - 1]];
        }
    }
}
