/*
 * Builds two lookup tables of check box images, one for the checked state and one for the
 * unchecked state, by scanning the non-public static properties of the CheckBoxImages resources.
 * Each table is sorted by the number in each property name. Each entry groups the Normal,
 * Disabled, Hot and Pressed images for one scale. Both Get methods pick the entry that best fits a
 * requested magnification through one shared nearest-lower search.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

namespace eTiling.CustomControls
{
    /// <summary>
    /// チェックボックスの画像設定を取得する静的クラスです。
    /// </summary>
    internal class CheckBoxImageList
    {
        /// <summary>
        /// Keyed by the number parsed from names like Chk100_CheckedNormal, and sorted ascending so
        /// SearchImages can walk the keys in order.
        /// </summary>
        static readonly SortedList<int, CheckBoxImageSet> checkedList;
        static readonly SortedList<int, CheckBoxImageSet> unchekedList;

        static CheckBoxImageList()
        {
            checkedList = new SortedList<int, CheckBoxImageSet>();
            unchekedList = new SortedList<int, CheckBoxImageSet>();

            // 画像設定をリストに登録します。
            foreach (var info in typeof(Resources.CheckBoxImages).GetProperties(BindingFlags.NonPublic | BindingFlags.Static))
            {
                // チェック用画像
                var cc = new Regex(@"Chk([0-9]+)_Checked(.+)");
                // The match is not anchored, and the pattern needs _Checked straight after the
                // digits, so unchecked names never land in this list.
                var match = cc.Match(info.Name);
                if (match.Success)
                {
                    var magnification = int.Parse(match.Groups[1].Value);

                    // Properties with the same number share one set; a state suffix other than the
                    // four below leaves that slot null, and a repeated state overwrites the
                    // earlier image.
                    if (!checkedList.TryGetValue(magnification, out CheckBoxImageSet buttonImage))
                    {
                        buttonImage = new CheckBoxImageSet();
                        checkedList.Add(magnification, buttonImage);
                    }

                    switch (match.Groups[2].Value)
                    {
                        case "Normal": buttonImage.Normal = (Image)info.GetValue(null); break;
                        case "Disabled": buttonImage.Disabled = (Image)info.GetValue(null); break;
                        case "Hot": buttonImage.Hot = (Image)info.GetValue(null); break;
                        case "Pressed": buttonImage.Pressed = (Image)info.GetValue(null); break;
                    }
                }
            }

            foreach (var info in typeof(Resources.CheckBoxImages).GetProperties(BindingFlags.NonPublic | BindingFlags.Static))
            {
                // アンチェック用画像
                var cc = new Regex(@"Chk([0-9]+)_Unchecked(.+)");
                var match = cc.Match(info.Name);
                if (match.Success)
                {
                    var magnification = int.Parse(match.Groups[1].Value);

                    if (!unchekedList.TryGetValue(magnification, out CheckBoxImageSet buttonImage))
                    {
                        buttonImage = new CheckBoxImageSet();
                        unchekedList.Add(magnification, buttonImage);
                    }

                    switch (match.Groups[2].Value)
                    {
                        case "Normal": buttonImage.Normal = (Image)info.GetValue(null); break;
                        case "Disabled": buttonImage.Disabled = (Image)info.GetValue(null); break;
                        case "Hot": buttonImage.Hot = (Image)info.GetValue(null); break;
                        case "Pressed": buttonImage.Pressed = (Image)info.GetValue(null); break;
                    }
                }
            }
        }

        #region API

        public static CheckBoxImageSet GetCheckedImages(int magnification)
        {
            return SearchImages(checkedList, magnification);
        }

        public static CheckBoxImageSet GetUncheckedImages(int magnification)
        {
            return SearchImages(unchekedList, magnification);
        }

        #endregion

        /// <summary>
        /// Returns the exact key if present, else the largest key below the request, else the
        /// smallest key; above all keys it returns the largest. With keys 100, 150 and 200: 125
        /// gives 100, 50 gives 100, and 300 gives 200. An empty list throws at the last line.
        /// </summary>
        private static CheckBoxImageSet SearchImages(SortedList<int, CheckBoxImageSet> list,int magnification)
        {
            for (var i = 0; i < list.Keys.Count; i++)
            {
                var key = list.Keys[i];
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
