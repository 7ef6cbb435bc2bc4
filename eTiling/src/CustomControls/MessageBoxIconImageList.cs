/*
 * Sorts the message-box icon resources by icon kind and by the number in each property name. For a
 * requested magnification, it returns the image with that key or the nearest smaller one. A static
 * constructor fills four sorted lists once by reflection over the non-public static resource
 * properties, and the four public getters share one search over them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

namespace eTiling.CustomControls
{
    internal class MessageBoxIconImageList
    {
        /// <summary>
        /// Each list maps the number parsed from a property name to its image, kept in ascending
        /// key order, which the search relies on.
        /// </summary>
        private static readonly SortedList<int, Image> exclamationImageList = new SortedList<int, Image>();
        private static readonly SortedList<int, Image> errorImageList = new SortedList<int, Image>();
        private static readonly SortedList<int, Image> questionImageList = new SortedList<int, Image>();
        private static readonly SortedList<int, Image> informationImageList = new SortedList<int, Image>();

        static MessageBoxIconImageList()
        {
            foreach (var pi in typeof(Resources.MessageBoxIconImages).GetProperties(BindingFlags.Static | BindingFlags.NonPublic))
            {
                // Names whose second group is none of the four kinds below are skipped by the
                // switch, and a repeated number for the same kind overwrites the earlier image.
                Regex regex = new Regex(@"MsgIcon([0-9]+)_(.+)");
                Match match = regex.Match(pi.Name);
                if (match.Success)
                {
                    int magnification = int.Parse(match.Groups[1].Value);
                    switch (match.Groups[2].Value)
                    {
                        case "Exclamation":
                            exclamationImageList[magnification] = (Image)pi.GetValue(null);
                            break;
                        case "Error":
                            errorImageList[magnification] = (Image)pi.GetValue(null);
                            break;
                        case "Question":
                            questionImageList[magnification] = (Image)pi.GetValue(null);
                            break;
                        case "Information":
                            informationImageList[magnification] = (Image)pi.GetValue(null);
                            break;
                    }
                }
            }
        }

        public static Image GetExclamationImage(int magnification)
        {
            return SearchImage(exclamationImageList, magnification);
        }

        public static Image GetErrorImage(int magnification)
        {
            return SearchImage(errorImageList, magnification);
        }

        public static Image GetQuestionImage(int magnification)
        {
            return SearchImage(questionImageList, magnification);
        }

        public static Image GetInformationImage(int magnification)
        {
            return SearchImage(informationImageList, magnification);
        }

        /// <summary>
        /// Walks keys in ascending order. An exact key wins; otherwise it takes the largest key
        /// below the request, the smallest key if the request is below all keys, or the largest if
        /// above all. With keys 100, 150 and 200: 150 gives 150, 175 gives 150, 50 gives 100 and
        /// 300 gives 200.
        /// </summary>
        private static Image SearchImage(SortedList<int, Image> list, int magnification)
        {
            for (int i = 0; i < list.Keys.Count; i++)
            {
                int key = list.Keys[i];
                if (key == magnification)
                {
                    return list[key];
                }
                else if (key > magnification)
                {
                    return list[list.Keys[Math.Max(i - 1, 0)]];
                }
            }
            // Reached only when every key is below the request; on an empty list index -1 is out
            // of range and this throws.
            return list[list.Keys[list.Count - 1]];
        }
    }
}
