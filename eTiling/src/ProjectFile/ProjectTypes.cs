/*
 * Two project kinds, Normal = 0 and Division = 1.
 */
namespace eTiling.ProjectFile {
  public enum ProjectTypes {
    Normal = 0,
    Division,
  }
}
