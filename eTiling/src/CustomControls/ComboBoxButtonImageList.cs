/*
 * Loads the combo box drop-down button images from the non-public static properties of the
 * ComboBoxButtonImages resources whose names start with Cmb, a number and an underscore. They go
 * into one sorted list keyed by that number. Each entry groups the Normal, Disabled, Hot and
 * Pressed images for one scale. GetImages returns the entry that best fits a magnification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

namespace eTiling.CustomControls
{
    /// <summary>
    /// コンボボックスボタン画像の設定を取得する静的クラスです。
    /// </summary>
    internal class ComboBoxButtonImageList
    {
        static readonly SortedList<int, ComboBoxButtonImageSet> images;

        static ComboBoxButtonImageList()
        {
            images = new SortedList<int, ComboBoxButtonImageSet>();

            // 画像設定をリストに登録します。
            var properties = typeof(Resources.ComboBoxButtonImages).GetProperties(BindingFlags.NonPublic | BindingFlags.Static);

            foreach (var info in properties)
            {
                var cc = new Regex(@"Cmb([0-9]+)_(.+)");
                var match = cc.Match(info.Name);
                if (match.Success)
                {
                    var magnification = int.Parse(match.Groups[1].Value);
                    ComboBoxButtonImageSet buttonImage;

                    // Names with the same number fill one shared set; an unknown state adds only
                    // the empty set, and a repeated state overwrites the earlier image.
                    if (!images.TryGetValue(magnification, out buttonImage))
                    {
                        buttonImage = new ComboBoxButtonImageSet();
                        images.Add(magnification, buttonImage);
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

        public static ComboBoxButtonImageSet GetImages(int magnification)
        {
            return SearchImages(images, magnification);
        }

        #endregion

        /// <summary>
        /// Walks the ascending keys: the exact key wins, else the key just below the request, else
        /// the smallest; beyond the largest key the largest is used. With keys 100 and 150, 175
        /// gives 150 and 80 gives 100. Throws on an empty list.
        /// </summary>
        private static ComboBoxButtonImageSet SearchImages(SortedList<int, ComboBoxButtonImageSet> list, int magnification)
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
