/*
 * Internal button codes with fixed values; 4 and 7 are skipped, so the numbering has gaps.
 */
namespace EP
{
    enum enumButtons
    {
        EDIT=0, NEW=1,COPY=2, DELETE=3,  SELECT=5,CANCEL=6, DESC=8
    }
}
