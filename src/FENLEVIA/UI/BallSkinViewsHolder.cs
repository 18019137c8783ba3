/*
 * Views holder for the ball skin grid that takes the BallSkinCell component from the parent of its
 * collected views, for BallScrollView to fill.
 */
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class BallSkinViewsHolder : CellViewsHolder
    {
        public BallSkinCell ballSkinCell = null;

        public override void CollectViews()
        {
            base.CollectViews();
            ballSkinCell = views.parent.GetComponent<BallSkinCell>();
        }
    }
}
