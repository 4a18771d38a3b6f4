/*
 * Bit flags, so Rank | JobHint (value 5) holds two states in one value.
 */
using System;

namespace CalvaVan.HomeOverlay
{
    [Flags]
	public enum InventoryState
	{
		None = 0,
		Rank = 1,
		JobInfo = 2,
		JobHint = 4,
	}
}
