/*
 * Three page-load sources with implicit values from zero, so LoadingBuffer is the default.
 */
namespace EP
{
    public enum enumLoadPageSource
    {
              LoadingBuffer,PageRing, NewLoading
    }
}
