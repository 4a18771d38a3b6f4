/*
 * Bit flags for inventory overlay parts; Rank|JobHint combines to 5.
 */
using System;

namespace HomeOverlay
{
    [Flags]
    public enum InventoryState
    {
        None    = 0,
        Rank    = 1,
        JobInfo = 2,
        JobHint = 4,
    }
}
