/*
 * Reuses a recycled scroller cell whose identifier equals the item's Id string, or builds one with
 * the given factory and tags it with that Id, so later recycling can match it.
 */
using System;
using EnhancedUI.EnhancedScroller;
using GalnoRex.Content;

namespace CalvaVan.UI
{
    public static class ScrollerExtensions
    {
        public static EnhancedScrollerCellView GetRecycledOrNew(this EnhancedScroller scroller, IContentItem item, Func<EnhancedScrollerCellView> factory)
        {                        
            var itemId = item.Id.ToString();
            var currentCell = scroller.GetRecycledCellView(itemId);
                        
            if(currentCell == null)
            {
                currentCell = factory();
                currentCell.cellIdentifier = itemId;
            }

            return currentCell;
        }
    }
}
