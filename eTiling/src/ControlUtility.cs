/*
 * Hides separator items in a context menu so that no visible separator starts the menu, follows
 * another visible separator, or ends it; items that are already hidden are skipped.
 */
using System.Windows.Forms;

namespace eTiling
{
    static class ControlUtility
    {
        public static void RemoveUnnecessarySplitter(ContextMenu menu)
        {
            MenuItem prevItem = null;
            foreach (MenuItem item in menu.MenuItems)
            {
                if (!item.Visible)
                    continue;

                // prevItem is the last visible item kept, so a separator with nothing before it,
                // or right after another separator, is hidden.
                if (IsSplitter(item) && (prevItem == null || IsSplitter(prevItem)))
                    item.Visible = false;
                else
                    prevItem = item;
            }
            // The loop cannot see a separator that ends the menu, so it is hidden here.
            if (prevItem != null && IsSplitter(prevItem))
                prevItem.Visible = false;
        }

        static bool IsSplitter(MenuItem item)
        {
            return item.Text == "-";
        }
    }
}
