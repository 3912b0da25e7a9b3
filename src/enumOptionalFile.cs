/*
 * Flag set of optional files; Internet and Delta together give 3.
 */
using System;

namespace EP
{
    [Flags]
    public enum enumOptionalFile
    {
        None = 0,
        Internet = 1,
        Delta = 2
    }
}
