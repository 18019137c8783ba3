/*
 * Exposes a LazyList of items and a call that refreshes it.
 */
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.Util
{
	public interface ILazyListSimpleDataManager<TItem>
	{
		void Refresh();

		LazyList<TItem> Data { get; }
	}

}
