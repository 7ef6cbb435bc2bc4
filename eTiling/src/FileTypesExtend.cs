/*
 * Tells whether a FileTypes value belongs to the VK group by matching it against five listed
 * members; every other value yields false.
 */
namespace eTiling
{
    public static class FileTypesExtend
    {
        /// <summary>
        /// VK系か
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsVk(this FileTypes value)
        {
            // The listed members fall through to one shared return true.
            switch (value)
            {
                case FileTypes.VK48:
                case FileTypes.VK64:
                case FileTypes.VK672:
                case FileTypes.VK128:
                case FileTypes.VK346:
                    {
                        return true;
                    }
            }

            return false;
        }
    }
}
