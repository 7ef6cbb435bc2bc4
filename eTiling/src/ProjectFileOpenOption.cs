/*
 * Holds one flag, BlankAdjustment, stored in a private backing field.
 */
namespace eTiling
{
    class ProjectFileOpenOption
    {
        private bool blankAdjustment;
        public bool BlankAdjustment
        {
            get { return blankAdjustment; }
            set { blankAdjustment = value; }
        }
    }
}
