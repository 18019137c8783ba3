// Stand-in for frame8 Optimized ScrollView Adapter (GridAdapter, GridParams, CellViewsHolder, LazyList).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.Util
{
    // Named by the game's ILazyListSimpleDataManager; nothing builds one.
    public class LazyList<T>
    {
    }
}

namespace frame8.ScrollRectItemsAdapter.Util.GridView
{
    [Serializable]
    public class GridParams
    {
        public RectTransform content;
        public RectTransform cellPrefab;
    }

    public abstract class CellViewsHolder
    {
        public RectTransform root;
        public RectTransform views;

        public int ItemIndex { get; set; }

        // The cell prefab's first child holds its views.
        public virtual void CollectViews()
        {
            views = root.GetChild(0) as RectTransform;
        }
    }

    public abstract class GridAdapter<TParams, TCellVH> : MonoBehaviour where TParams : GridParams where TCellVH : CellViewsHolder, new()
    {
        public TParams _Params;
        protected int _CellsCount;
        private readonly List<TCellVH> cells = new List<TCellVH>();

        // One cell per item from the cell prefab under the content; every cell is then updated.
        public void Refresh()
        {
            while (cells.Count > _CellsCount)
            {
                Destroy(cells[cells.Count - 1].root.gameObject);
                cells.RemoveAt(cells.Count - 1);
            }
            while (cells.Count < _CellsCount)
            {
                var vh = new TCellVH { root = Instantiate(_Params.cellPrefab, _Params.content), ItemIndex = cells.Count };
                vh.root.gameObject.SetActive(true);
                vh.CollectViews();
                cells.Add(vh);
            }
            foreach (var vh in cells)
            {
                UpdateCellViewsHolder(vh);
            }
        }

        protected abstract void UpdateCellViewsHolder(TCellVH viewsHolder);
    }
}
