/*
 * Decides per content item whether it passes, returning true or false.
 */
using GalnoRex.Content;

namespace Common.Content
{
	public interface IContentItemFilter
	{
		bool Filter(IContentItemVO item);
	}
}
