/*
 * Folder categories with explicit values from zero to three, so stored integers keep their
 * meaning.
 */
namespace EP
{
    public enum enumFolderCategory
    {
        Application = 0, Microsoft = 1, Customer = 2, Mandatory = 3,
    }
}
