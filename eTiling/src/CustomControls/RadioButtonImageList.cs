/*
 * Groups the radio button resource images by checked state and by the number in each property name
 * into sets of four visual states. For a requested magnification, it returns the set with that key
 * or the nearest smaller one. The static constructor reads the non-public static resource
 * properties once by reflection, filling the checked list in one pass and the unchecked list in a
 * second pass over the same array.
 */
using eTiling.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

namespace eTiling.CustomControls
{
    /// <summary>
    /// Holds one image per button state; a member stays null when no resource property of that
    /// state exists for the number.
    /// </summary>
    internal class RadioButtonImageSet
    {
        public Image Normal { get; set; }
        public Image Disabled { get; set; }
        public Image Hot { get; set; }
        public Image Pressed { get; set; }
    }

    internal class RadioButtonImageList
    {
        /// <summary>
        /// Keyed by the parsed number in ascending order; the search below depends on that
        /// ordering.
        /// </summary>
        private static readonly SortedList<int, RadioButtonImageSet> checkedList = new SortedList<int, RadioButtonImageSet>();
        private static readonly SortedList<int, RadioButtonImageSet> unchekedList = new SortedList<int, RadioButtonImageSet>();

        static RadioButtonImageList()
        {
            var pis = typeof(RadioButtonImages).GetProperties(BindingFlags.Static | BindingFlags.NonPublic);
            foreach (var pi in pis)
            {
                Regex regex = new Regex(@"Rdb([0-9]+)_Checked(.+)");
                Match match = regex.Match(pi.Name);
                if (match.Success)
                {
                    int magnification = int.Parse(match.Groups[1].Value);
                    RadioButtonImageSet imageSet;
                    // A set is created the first time a number is seen and reused for the other
                    // states, so properties with the same number land in one set.
                    if (!checkedList.TryGetValue(magnification, out imageSet))
                    {
                        imageSet = new RadioButtonImageSet();
                        checkedList.Add(magnification, imageSet);
                    }
                    // A suffix other than these four still creates the set but leaves it
                    // unchanged.
                    switch (match.Groups[2].Value)
                    {
                        case "Normal": imageSet.Normal = (Image)pi.GetValue(null); break;
                        case "Disabled": imageSet.Disabled = (Image)pi.GetValue(null); break;
                        case "Hot": imageSet.Hot = (Image)pi.GetValue(null); break;
                        case "Pressed": imageSet.Pressed = (Image)pi.GetValue(null); break;
                    }
                }
            }
            foreach (var pi in pis)
            {
                Regex regex = new Regex(@"Rdb([0-9]+)_Unchecked(.+)");
                Match match = regex.Match(pi.Name);
                if (match.Success)
                {
                    int magnification = int.Parse(match.Groups[1].Value);
                    RadioButtonImageSet imageSet;
                    if (!unchekedList.TryGetValue(magnification, out imageSet))
                    {
                        imageSet = new RadioButtonImageSet();
                        unchekedList.Add(magnification, imageSet);
                    }
                    switch (match.Groups[2].Value)
                    {
                        case "Normal": imageSet.Normal = (Image)pi.GetValue(null); break;
                        case "Disabled": imageSet.Disabled = (Image)pi.GetValue(null); break;
                        case "Hot": imageSet.Hot = (Image)pi.GetValue(null); break;
                        case "Pressed": imageSet.Pressed = (Image)pi.GetValue(null); break;
                    }
                }
            }
        }

        public static RadioButtonImageSet GetCheckedImages(int magnification)
        {
            return SearchImages(checkedList, magnification);
        }

        public static RadioButtonImageSet GetUncheckedImages(int magnification)
        {
            return SearchImages(unchekedList, magnification);
        }

        /// <summary>
        /// An exact key wins; otherwise it takes the next smaller key, or the smallest or largest
        /// key when the request lies outside them all. With keys 100 and 200, requests of 125 or
        /// 199 give 100, 50 gives 100 and 250 gives 200.
        /// </summary>
        private static RadioButtonImageSet SearchImages(SortedList<int, RadioButtonImageSet> list, int magnification)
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
            // Reached only when all keys are below the request; an empty list throws here on index
            // -1.
            return list[list.Keys[list.Count - 1]];
        }
    }
}
