/*
 * Progress callback given a text; it must assign Cancel before returning.
 */
namespace EP
{
    public delegate void fnOnProgress(string sInfo, out bool Cancel);
}
