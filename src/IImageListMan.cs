/*
 * Declares what a caller must supply: an image index for a performer or standard icon, library
 * item data and a creation type.
 */
using EPControl;

namespace EP
{
    public interface IImageListMan
    {
        int GetImageIndex(IPerformer p);
        bool UseDefaultIcon { get; }
        int StandardImage(enumProjectIcons ico);

        LibItemData GetLibItem();
        enumChildCreation CreationType{get;}
    }
}
