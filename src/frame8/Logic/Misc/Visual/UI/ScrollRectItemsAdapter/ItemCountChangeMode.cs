/*
 * Tells whether a change in item count resets, inserts or removes items.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    public enum ItemCountChangeMode
    {
        RESET,
        INSERT,
        REMOVE
    }
}
