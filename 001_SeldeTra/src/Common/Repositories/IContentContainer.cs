/*
 * Supplies every content item the container holds as one enumerable sequence.
 */
using System.Collections.Generic;
using GalnoRex.Content;

namespace Common.Repositories
{
	public interface IContentContainer
	{
		IEnumerable<IContentItemVO> GetAllContent();
	}
}
