/*
 * Holds one option read when a project is opened, the BlankAdjustment flag, which starts as false.
 */
namespace eTiling.ProjectFile
{
  internal class ProjectFileOpenOption
  {
    private bool blankAdjustment;

    /// <summary>画像間の間隔を調整するかどうか（古いバージョンで保存された場合に間隔があいて表示されるため）</summary>		
    public bool BlankAdjustment
    {
      get { return blankAdjustment; }
      set { blankAdjustment = value; }
    }
  }
}
